/*
 * On activation, it copies the inspector flag to the enemy's CanDodgeOverParry setting and
 * completes at once. The value stays as set until something else writes it.
 */
using UnityEngine;

[AddComponentMenu("GameActions/CustomAction/CanDodgeOverParry")]
[RequireComponent(typeof(GameAction))]
public class CanDodgeOverParryGameAction : MonoBehaviour
{
    [SerializeField]
    private bool canDodgeOverParry;
    [SerializeField]
    private EnemyComponent enemyComponent = default;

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
        enemyComponent.CanDodgeOverParry = canDodgeOverParry;
        gameAction.Done();
    }
}
