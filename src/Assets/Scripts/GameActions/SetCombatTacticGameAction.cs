using UnityEngine;

/// <summary>
/// Component to set the current AI combat tactic.
/// It's done for the designers who don't have
/// programming knowledge.
/// </summary>
[RequireComponent(typeof(GameAction))]
[AddComponentMenu("GameActions/CustomAction/SetCombatTatic")]
public class SetCombatTacticGameAction : MonoBehaviour
{
    [SerializeField]
    private AIManager.TacticEnum combatTactic;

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
        // The tactic is set on the AIManager singleton, so it affects the current combat tactic
        // globally. Done follows immediately.
        AIManager.Instance.SetCurrentCombatTactic(combatTactic);
        gameAction.Done();
    }
}
