/*
 * Each time the GameAction activates, it copies the inspector value to the configured character's
 * setting for detecting enemies during a cinematic, then completes immediately.
 */
using UnityEngine;

[AddComponentMenu("GameActions/CustomAction/CanDetectEnemyOnCinematicCharacter")]
[RequireComponent(typeof(GameAction))]
public class CanDetectEnemyOnCinematicGameAction : MonoBehaviour
{
    [SerializeField]
    private CharacterComponent characterComponent = default;
    [SerializeField]
    private bool canDetectEnemyOnCinematic;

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
        characterComponent.CanDetectEnemyOnCinematic = canDetectEnemyOnCinematic;
        gameAction.Done();
    }
}
