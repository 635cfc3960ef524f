/*
 * On activation, hands the four inspector settings to TimeScaleManager.StartAlternateTimeScale and
 * then completes its GameAction in the same call.
 */
using UnityEngine;

/// <summary>
/// Start slow motion
/// </summary>
[AddComponentMenu("GameActions/CustomAction/SlowMotion")]
[RequireComponent(typeof(GameAction))]
public class SlowMotionGameAction : MonoBehaviour
{
    [SerializeField]
    private float duration;

    [SerializeField]
    private float alternateTimeScale;

    [SerializeField]
    private bool immediate;

    [SerializeField]
    private bool transitionFromAlternateImmediate;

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
        TimeScaleManager.Instance.StartAlternateTimeScale(duration, alternateTimeScale, immediate, transitionFromAlternateImmediate);
        // Done is called immediately rather than after duration has passed. Following steps start
        // at once, and timing the slow motion is left to TimeScaleManager.
        gameAction.Done();
    }
}
