using UnityEngine;

/// <summary>
/// Component to set if whe PlayingAnumation is on CameraController
/// It's done for the designers who don't have
/// programming knowledge.
/// </summary>
[RequireComponent(typeof(GameAction))]
[AddComponentMenu("GameActions/CustomAction/SetCameraAnimationModeGameAction")]
public class SetCameraAnimationModeGameAction : MonoBehaviour
{
    [SerializeField]
    private bool to;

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
        // This applies the configured value. Turning the mode off again takes another action with
        // the opposite value.
        CameraController.Instance.SetPlayingAnimationModeTo(to);
        gameAction.Done();
    }
}
