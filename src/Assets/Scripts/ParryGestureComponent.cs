/*
 * Runs a tutorial gesture in which a hand texture travels to a followed target, shrinks and grows
 * back while a sprite switches to its success image, then fades out after a pause. ShowGesture
 * gives handMoveInEndPosition the target and starts a container fade-in plus a speed-based hand
 * move. Each finished animation's callback starts the next step: the move ends in PlayGesture, the
 * scale-down swaps the sprite and scales back up, and the scale-up arms the Update delay. When
 * delayToFadeOut elapses, CloseGesture(false) fades the container, slides the hand out and raises
 * OnFinishedPlay. ResetGesture restores the start values captured in Awake and stops the hand and
 * container animations.
 */
using UnityEngine;

public class ParryGestureComponent : TutorialGesture
{
    [SerializeField]
    private UISprite parrySprite;

    [SerializeField]
    private string parrySucessSpriteName;

    [SerializeField]
    private UITexture handTexture;

    [SerializeField]
    private Vector2 handEndSize;

    [SerializeField]
    private float handMovementSpeed;

    [SerializeField]
    private UIFollowTarget handMoveInEndPosition;

    [SerializeField]
    private Transform handMoveOutEndPosition;

    [SerializeField]
    private float handAnimationDuration;

    [SerializeField]
    private float fadeDuration = 1.0f;
    [SerializeField]
    private float delayToFadeOut = 1.0f;

    private UIWidget container;
    private float containerStartAlpha;
    private string parryStartSpriteName;

    private Vector2 handStartSize;
    private bool delay;
    private float delayTime;
    private bool destroyOnFadeOut;
    private Vector3 handStartPosition;

    /// <summary>
    /// base.Awake must run first because it creates the animation lists that every Fade, Scale and
    /// Move call below uses. The captured alpha, size, position and sprite name are what
    /// ResetGesture and the fade-out return to.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        container = GetComponent<UIWidget>();
        containerStartAlpha = container.alpha;

        handStartSize = this.handTexture.localSize;
        handStartPosition = this.handTexture.transform.localPosition;
        parryStartSpriteName = this.parrySprite.spriteName;
    }

    public override void ShowGesture(Transform target)
    {
        // The hand heads for handMoveInEndPosition's transform, so that object is given the target
        // before the move starts. The move reads that transform's world position on each frame.
        handMoveInEndPosition.SetTarget(target);
        IsOnScreen = true;

        // The fade goes from the alpha captured in Awake up to 1, and the fade-out in CloseGesture
        // goes back to the same start alpha.
        FadeWidget(container, containerStartAlpha, 1f, fadeDuration, null);
        // This move has no duration and ends only when the hand reaches the end transform.
        // OnMoveHandFinish then calls PlayGesture.
        MoveTransformToTransform(handTexture.transform, handMoveInEndPosition.transform, handMovementSpeed, OnMoveHandFinish);
    }

    public override void PlayGesture()
    {
        // This is the first half of the press, shrinking from the Awake size to handEndSize.
        // OnHandScaleDownFinish then swaps the sprite and scales back up.
        ScaleWidget(handTexture, handStartSize, handEndSize, handAnimationDuration, OnHandScaleDownFinish);
    }

    public override void CloseGesture(bool destroy)
    {
        // This keeps a second fade-out from starting while one runs, and skips the fade for a
        // gesture that was never shown.
        if (IsOnFadeOut == false && IsOnScreen == true)
        {
            FadeWidget(container, 1f, containerStartAlpha, fadeDuration, OnFadeOutFinish);
            // The hand slides from its current local position to the out position over the same
            // duration as the fade.
            MoveTransform(handTexture.transform, handTexture.transform.localPosition, handMoveOutEndPosition.transform.localPosition, fadeDuration, null);
            IsOnFadeOut = true;
        }

        // The flag is stored even when no fade starts, so OnFadeOutFinish uses the latest request.
        destroyOnFadeOut = destroy;

        // A gesture that is not on screen has nothing to fade, so a destroy request takes effect
        // at once.
        if (IsOnScreen == false)
        {
            if (destroy == true)
                Destroy(this.gameObject);
        }
    }

    public override void ResetGesture()
    {
        delayTime = 0f;
        delay = false;
        this.parrySprite.spriteName = parryStartSpriteName;
        handTexture.transform.localPosition = handStartPosition;
        handTexture.SetDimensions((int)handStartSize.x, (int)handStartSize.y);
        container.alpha = 0;
        // Stopping these three jobs keeps a callback from an earlier run from resuming the chain
        // after the reset.
        StopScaleWidget(handTexture);
        StopFadeWidget(container);
        StopMoveTransform(handTexture.transform);
    }

    protected override void Update()
    {
        base.Update();

        // OnHandScaleUpFinish sets this flag, and frame time then accumulates until
        // delayToFadeOut. With the default of 1 second at 60 frames per second, about 60 frames
        // pass before the close.
        if (delay == true)
        {
            delayTime += Time.deltaTime;
            if (delayTime >= delayToFadeOut)
            {
                delay = false;
                delayTime = 0;

                // False keeps the object alive for reuse. OnFinishedPlay is raised as soon as the
                // fade-out starts, not when it ends.
                CloseGesture(false);
            
                if (OnFinishedPlay != null)
                    OnFinishedPlay();
            }
        }
    }

    private void OnMoveHandFinish()
    {
        PlayGesture();
    }

    private void OnHandScaleUpFinish()
    {
        delay = true;
    }

    private void OnHandScaleDownFinish()
    {
        parrySprite.spriteName = parrySucessSpriteName;

        ScaleWidget(handTexture, handEndSize, handStartSize, handAnimationDuration, OnHandScaleUpFinish);
    }

    private void OnFadeOutFinish()
    {
        // The on-screen and fade-out flags are cleared only when OutsideOnFadeOutFinished has a
        // listener. Without one, both stay true, and later CloseGesture calls start no new fade.
        if (OutsideOnFadeOutFinished != null)
        {
            IsOnScreen = false;
            IsOnFadeOut = false;

            OutsideOnFadeOutFinished();
        }

        if (destroyOnFadeOut == true)
            Destroy(this.gameObject);
    }
}
