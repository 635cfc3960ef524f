/*
 * Waits for its GameAction to be activated, then asks the world map manager to make the configured
 * map state available and reports the action done in the same call, so nothing waits on the world
 * map.
 */
using UnityEngine;

/// <summary>
/// Component that makes a world map point available.
/// </summary>
[RequireComponent(typeof(GameAction))]
[AddComponentMenu("GameActions/CustomAction/MakeAvailableWorldMapPoint")]
public class MakeAvailableWorldMapPointGameAction : MonoBehaviour
{
    [SerializeField]
    private GameState.STATE state;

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
        WorldMapManager.Instance.MakeAvailableMapPointState(state);
        gameAction.Done();
    }

}
