/*
 * On activation, passes the configured game state to the world map manager's SetNext and reports
 * the action done immediately, so nothing in the sequence waits on the world map.
 */
using UnityEngine;

/// <summary>
/// Component that sets the next world map point.
/// </summary>
[RequireComponent(typeof(GameAction))]
[AddComponentMenu("GameActions/CustomAction/SetLockTarget")]
public class SetNextWorldMapPointGameAction : MonoBehaviour
{
    [SerializeField]
    private GameState.STATE nextState;

    private GameAction gameAction;

    private void Awake()
    {
        gameAction = GetComponent<GameAction>();
    }

    private void Start()
    {
        gameAction.OnActivate += ObjectOnActivated;
    }

    private void ObjectOnActivated(GameAction obj)
    {
        WorldMapManager.Instance.SetNext(nextState);
        gameAction.Done();
    }

}
