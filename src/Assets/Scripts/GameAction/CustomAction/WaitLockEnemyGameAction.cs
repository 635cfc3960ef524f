/*
 * Keeps its GameAction open until the player taps one specific character. Activation subscribes to
 * TouchMoveListener.OnEnemyTapped and turns on CanLockEnemyInCinematicPropertie. The matching tap
 * completes the action, turns the flag back off and unsubscribes.
 */
using UnityEngine;

/// <summary>
/// Wait until player lock a specific character
/// </summary>
[RequireComponent(typeof(GameAction))]
[AddComponentMenu("GameActions/CustomAction/WaitLockEnemy")]
public class WaitLockEnemyGameAction : MonoBehaviour
{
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
        TouchMoveListener.Instance.OnEnemyTapped += OnEnemyTapped;
        TouchMoveListener.Instance.CanLockEnemyInCinematicPropertie = true;
    }

    private void OnEnemyTapped(CharacterComponent enemyTappedCharacterComponent)
    {
        // Taps on any other character are ignored and leave the subscription in place, so the wait
        // goes on.
        if (enemyTappedCharacterComponent == this.characterComponent)
        {
            gameAction.Done();
            TouchMoveListener.Instance.CanLockEnemyInCinematicPropertie = false;
            TouchMoveListener.Instance.OnEnemyTapped -= OnEnemyTapped;
        }
    }
}
