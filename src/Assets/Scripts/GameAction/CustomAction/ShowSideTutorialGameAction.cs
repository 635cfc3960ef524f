/*
 * When its GameAction is activated, asks TutorialManager to show the side tutorial named by
 * tutorialID, passes canSkip along, and marks the action done straight away.
 */
using UnityEngine;

/// <summary>
/// Show side tutorial
/// </summary>
[RequireComponent(typeof(GameAction))]
[AddComponentMenu("GameActions/CustomAction/ShowSideTutorials")]
public class ShowSideTutorialGameAction : MonoBehaviour
{
    [SerializeField]
    private TutorialManager.TutorialID tutorialID;
    [SerializeField]
    private bool canSkip;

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
        TutorialManager.Instance.ShowSideTutorial(tutorialID,canSkip);
        // Done follows the request at once, so this action does not wait for the tutorial to be
        // read or skipped.
        gameAction.Done();
    }
}
