/*
 * Turns one character hostile toward another on activation. It marks the hostility, resets AI
 * attack timing for enemies and points the tap receiver at the character instead of a smart
 * object. It then makes the other character lock onto it and completes.
 */
using UnityEngine;

[RequireComponent(typeof(GameAction))]
[AddComponentMenu("GameActions/CustomAction/BecomeEnemyGameAction")]
public class BecomeEnemyGameAction : MonoBehaviour
{
    [SerializeField]
    private CharacterComponent characterThatWillBecomeEnemy = default;
    [SerializeField]
    private CharacterComponent characterToAddAsHostile = default;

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
        characterThatWillBecomeEnemy.SetHostile(characterToAddAsHostile, true);
        // AI attack timing is reset only for EnemyComponent instances; other characters skip this
        // step.
        var enemy = characterThatWillBecomeEnemy as EnemyComponent;
        if (enemy != null)
        {
            AIManager.Instance.ResetAttackTiming(enemy);
        }

        TapReceiver tapReceiver = characterThatWillBecomeEnemy.GetComponentInChildren<TapReceiver>();
        if (tapReceiver != null)
        {
            tapReceiver.CharacterComponentOwner = characterThatWillBecomeEnemy;
            // Clearing the smart object leaves the tap receiver pointing at the character alone.
            tapReceiver.SmartObject = null;
        }

        characterToAddAsHostile.SetLockTarget(characterThatWillBecomeEnemy);

        gameAction.Done();
    }
}
