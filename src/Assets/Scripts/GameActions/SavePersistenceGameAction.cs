/*
 * Requests a save of the persistent game state when its GameAction activates, marking the action
 * done first and then calling the persistence manager; OnDestroy removes the activation handler if
 * the GameAction is still present.
 */
using UnityEngine;

/// <summary>
/// Component class to request a game save as a game action.
/// </summary>
[RequireComponent(typeof(GameAction))]
[AddComponentMenu("GameActions/CustomAction/SavePersistence")]
public class SavePersistenceGameAction : MonoBehaviour
{
    private GameAction gameAction;

    private void Awake()
    {
        gameAction = GetComponent<GameAction>();
    }

    private void Start()
    {
        gameAction.OnActivate += ObjectOnActivated;
    }

    private void OnDestroy()
    {
        if (gameAction != null)
        {
            gameAction.OnActivate -= ObjectOnActivated;
        }
    }

    private void ObjectOnActivated(GameAction obj)
    {
        gameAction.Done();
        PersistenceManager.Instance.SaveStateData();
    }
}
