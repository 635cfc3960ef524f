/*
 * Adds or removes one NavMesh area bit in a target agent's area mask when its GameAction
 * activates, then reports the action done. The area's name is turned into a single-bit mask once
 * in Awake. The mask is then applied on every activation, and the operation is chosen by the
 * serialized ActionType.
 */
using UnityEngine;
using UnityEngine.AI;

[AddComponentMenu("GameActions/CustomAction/AddAndRemoveAreaMask")]
[RequireComponent(typeof(GameAction))]
public class AddAndRemoveAreaMaskGameAction : MonoBehaviour
{
    private enum ActionType
    {
        Remove,
        Add
    }

    [SerializeField]
    private NavMeshAgent target;
    [SerializeField]
    private string areaName;
    [SerializeField]
    private ActionType action;
    private int binaryAreaMask;
    private GameAction gameAction;

    private void Awake()
    {
        gameAction = GetComponent<GameAction>();
        // An area index of 3 gives 1 << 3 = 8, the bit for that area.
        binaryAreaMask = 1 << NavMesh.GetAreaFromName(areaName);
    }

    private void Start()
    {
        gameAction.OnActivate += ObjectOnActivated;
    }

    private void ObjectOnActivated(GameAction obj)
    {
        switch(action)
        {
            case ActionType.Remove:
                // The bit is subtracted only when it is set. For example, with mask 13 and bit 4,
                // 13 & 4 = 4, so the mask becomes 9; subtracting a clear bit would borrow from and
                // change other bits.
                if((target.areaMask & binaryAreaMask) > 0)
                    target.areaMask -= binaryAreaMask;
                break;

            case ActionType.Add:
                // The bit is added only when it is clear, so repeated Add calls leave the mask as
                // it is instead of carrying into a higher bit.
                if((target.areaMask & binaryAreaMask) == 0)
                    target.areaMask += binaryAreaMask;
                break;
        }
        gameAction.Done();
    }
}
