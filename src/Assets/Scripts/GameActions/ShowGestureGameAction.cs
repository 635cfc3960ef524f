/*
 * Shows a tutorial gesture at a target transform when its GameAction activates. The action either
 * finishes at once or, with waitGestureFinish set, stays open until the tutorial manager raises
 * OnGestureFinished.
 */
using UnityEngine;

/// <summary>
/// Component to show a tutorial gesture.
/// It's done for the designers who don't have
/// programming knowledge.
/// </summary>
[RequireComponent(typeof(GameAction))]
[AddComponentMenu("GameActions/CustomAction/ShowGesture")]
public class ShowGestureGameAction : MonoBehaviour
{
    [SerializeField]
    private TutorialManager.GesturesEnum gestureType;

    [SerializeField]
    private bool waitGestureFinish;

    [SerializeField]
    private Transform targetTransform;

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
        TutorialManager.Instance.ShowGesture(gestureType,targetTransform);
        if (waitGestureFinish)
            TutorialManager.Instance.OnGestureFinished += OnGestureFinished;
        else
            gameAction.Done();
    }
    private void OnGestureFinished()
    {
        // Unsubscribing first keeps a later gesture's finish event from calling Done on this
        // action again.
        TutorialManager.Instance.OnGestureFinished -= OnGestureFinished;
        gameAction.Done();
    }
}
