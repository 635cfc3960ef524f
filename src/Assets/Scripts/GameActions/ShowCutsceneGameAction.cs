using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Component to load a cutscene scene by name.
/// </summary>
[RequireComponent(typeof(GameAction))]
[AddComponentMenu("GameActions/CustomAction/ShowCutscene")]
public class ShowCutsceneGameAction : MonoBehaviour
{
    [SerializeField]
    private string cutsceneName;

    [SerializeField]
    private int spawnPositionIndex;

    private GameAction gameAction;

    /// <summary>
    /// Save can be turned off, but it is required to turn it on for the saving item.
    /// Be carefull, by defult it is on when not used. If you need to save the game,
    /// be sure that this is set on off and the other specific item is on.
    /// </summary>
    [SerializeField]
    private bool saveGame = true;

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
        // The order is Done, then the optional save, then the load. The save therefore runs before
        // this scene is replaced, because LoadScene in the default single mode unloads the current
        // scenes.
        gameAction.Done();
        if (saveGame)
            PersistenceManager.Instance.SaveStateData();
        SceneManager.LoadScene(cutsceneName);
    }
}
