using UnityEngine;

/// <summary>
/// Component to advance to the next side tutorial step.
/// It's done for the designers who don't have
/// programming knowledge.
/// </summary>
[RequireComponent(typeof(GameAction))]
[AddComponentMenu("GameActions/CustomAction/ShowNextSideTutorialStep")]
public class ShowNextSideTutorialStepGameAction : MonoBehaviour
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

    private void ObjectOnActivated(GameAction obj)
    {
        // This advances the side tutorial as if its next button were clicked, then completes at
        // once.
        TutorialManager.Instance.OnSideTutorialNextButtonClick();
        gameAction.Done();
    }
}
