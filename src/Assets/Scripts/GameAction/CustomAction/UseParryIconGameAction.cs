/*
 * On activation, sets UseUiParryIcon on the chosen characterComponent to the inspector value
 * useUiParryIcon and completes its GameAction in the same call.
 */
using UnityEngine;

/// <summary>
/// Use parry icon or not
/// </summary>
[AddComponentMenu("GameActions/CustomAction/UseParryIcon")]
[RequireComponent(typeof(GameAction))]
public class UseParryIconGameAction : MonoBehaviour
{
    [SerializeField]
    private bool useUiParryIcon;

    [SerializeField]
    private CharacterComponent characterComponent;

    private GameAction gameAction;

    private void Awake()
    {
        this.gameAction = this.GetComponent<GameAction>();
    }

    private void Start()
    {
        this.gameAction.OnActivate += ObjectOnActivated;
    }

    private void ObjectOnActivated(GameAction obj)
    {
        // Assigns the value rather than toggling it, so running the action twice leaves the same
        // result.
        characterComponent.UseUiParryIcon = useUiParryIcon;
        gameAction.Done();
    }
}
