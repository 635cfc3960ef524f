/*
 * On activation, records a spawn position index for the chosen game state with the spawn manager
 * and reports the action done.
 */
using UnityEngine;

/// <summary>
/// Component to set a new save position by illiad position.
/// </summary>
[RequireComponent(typeof(GameAction))]
public class SetSpawnPositionGameAction : MonoBehaviour
{
    [Tooltip("The game state the illiad position relates to.")]
    [SerializeField]
    private GameState.STATE gameState;

    [SerializeField]
    private int positionindex;

    [SerializeField]
    private bool silentSave;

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
        SpawnManager.Instance.SetSpawnPositionIndex(gameState, positionindex);
        // With silentSave set, the spawn position is also saved through SilentSaveSpawnPosition,
        // which runs only after the index has been set.
        if (silentSave)
            SpawnManager.Instance.SilentSaveSpawnPosition();

        gameAction.Done();
    }
}
