/*
 * Runs a tutorial gesture in which a hand texture sweeps from its start position to
 * handEndPosition while a trail texture fills in step, then fades the container out after a short
 * pause. ShowGesture fades the container in, and the fade-in callback calls PlayGesture, which
 * only raises the moveHand flag. Update then drives the sweep, the pause and the close. The target
 * passed to ShowGesture is not used.
 */
using UnityEngine;

public class SwipeGestureComponent : TutorialGesture
{
    [SerializeField]
    private UITexture hand;

    [SerializeField]
    private Transform handEndPosition;

    [SerializeField]
    private float handMovementDuration;

    [SerializeField]
    private UITexture handTrail;

    [SerializeField]
    private float fadeDuration = 1.0f;
    [SerializeField]
    private float delayToFadeOut = 0.5f;

    private UIWidget container;
    private float containerStartAlpha;

    private Vector3 handStartPosition;

    private bool moveHand;
    private float moveHandTime;
    private bool delay;
    private float delayTime;
    private bool destroyOnFadeOut;

    protected override void Awake()
    {
        base.Awake();

        container = GetComponent<UIWidget>();
    }

    /// <summary>
    /// The start values are read here rather than in Awake, so they reflect the scene after Awake
    /// has run. The hand position is a world position.
    /// </summary>
    private void Start()
    {
        containerStartAlpha = container.alpha;
        handStartPosition = hand.transform.position;
    }

    public override void ShowGesture(Transform target)
    {
        FadeWidget(container, containerStartAlpha, 1, fadeDuration, OnFadeInFinish);
        IsOnScreen = true;
    }

    public override void PlayGesture()
    {
        moveHand = true;
    }

    public override void CloseGesture(bool destroy)
    {
        if (IsOnFadeOut == false && IsOnScreen == true)
        {
            FadeWidget(container, 1, containerStartAlpha, fadeDuration, OnFadeOutFinish);
            IsOnFadeOut = true;
        }

        destroyOnFadeOut = destroy;

        if (IsOnScreen == false)
        {
            if (destroy == true)
                Destroy(this.gameObject);
        }
    }

    public override void ResetGesture()
    {
        // Only the fade is stopped, because the sweep and the pause are driven by flags in Update
        // rather than by base-class jobs.
        hand.transform.position = handStartPosition;
        handTrail.fillAmount = 0f;
        container.alpha = 0;
        StopFadeWidget(container);
    }

    protected override void Update()
    {
        base.Update();

        if (moveHand == true)
        {
            // The fraction moveHandTime / handMovementDuration drives both the hand and the trail.
            // With a duration of 0.5, after 0.25 seconds the fraction is 0.5, so the hand is
            // halfway and the trail half filled. Vector3.Lerp clamps the fraction, so an
            // overshooting last frame puts the hand exactly at the end.
            moveHandTime += Time.deltaTime;
            hand.transform.position = Vector3.Lerp(handStartPosition, handEndPosition.position, moveHandTime / handMovementDuration);
            handTrail.fillAmount = moveHandTime / handMovementDuration;

            // On arrival the sweep hands over to the pause. moveHandTime is zeroed so the next
            // PlayGesture starts from the beginning.
            if (moveHandTime >= handMovementDuration)
            {
                moveHandTime = 0f;
                moveHand = false;
                delay = true;
            }
        }

        if (delay == true)
        {
            delayTime += Time.deltaTime;
            if (delayTime >= delayToFadeOut)
            {
                delay = false;
                delayTime = 0;

                // False keeps the object for reuse. OnFinishedPlay fires when the fade-out starts,
                // not when it completes.
                CloseGesture(false);
            
                if (OnFinishedPlay != null)
                    OnFinishedPlay();
            }
        }
    }

    private void OnFadeInFinish()
    {
        PlayGesture();
    }

    private void OnFadeOutFinish()
    {
        // The flags are cleared before the listener runs, so a listener that checks them or calls
        // CloseGesture sees the gesture as off screen.
        IsOnScreen = false;
        IsOnFadeOut = false;

        if (OutsideOnFadeOutFinished != null)
            OutsideOnFadeOutFinished();

        if (destroyOnFadeOut == true)
            Destroy(this.gameObject);
    }
}
