/*
 * Animates a tutorial hint of a hand sliding across and tapping twice. After the container fades
 * in, the hand moves from its start position to handEndPosition. It then presses by scaling
 * between its start and end sizes while a touch mark grows and fades. Each press runs through
 * TutorialGesture helper callbacks, and touchCounter decides whether another press follows or the
 * delay timer in Update starts. When the delay runs out, the container fades back to its starting
 * alpha and OnFinishedPlay fires. CloseGesture and OnFadeOutFinish share IsOnScreen, IsOnFadeOut
 * and destroyOnFadeOut to avoid a second fade and to destroy the object when asked.
 */
using UnityEngine;

public class DodgeGestureComponent : TutorialGesture
{
	[SerializeField]
	private UITexture handTexture;
	[SerializeField]
	private Vector2 handEndSize;
	[SerializeField]
	private float handMovementDuration;
	[SerializeField]
	private Transform handEndPosition;
	[SerializeField]
	private float handAnimationDuration;
	[SerializeField]
	private float secondHandAnimationDuration;
	[SerializeField]
	private float fadeDuration = 1f;
	[SerializeField]
	private UITexture touchMarkTexture;
	[SerializeField]
	private Vector2 touchMarkEndSize;
	[SerializeField]
	private float touchMarkAnimationDuration;
	[SerializeField]
	private float secondTouchMarkAnimationDuration;
	[SerializeField]
	private float fadeOutTouchMarkDuration;
	[SerializeField]
	private float delayToFadeOut = 1f;

	private UIWidget container;
	private float containerStartAlpha;
	private Vector2 handStartSize;
	private Vector2 touchMarkStartSize;
	private bool delay;
	private float delayTime;
	private bool destroyOnFadeOut;
	private int touchCounter;
	private Vector3 handStartPosition;

	protected override void Awake()
    {
        base.Awake();
		container = GetComponent<UIWidget>();
	}

    private void Start()
	{
		containerStartAlpha = container.alpha;
		handStartSize = handTexture.localSize;
		// These start values let ResetGesture snap the hand back and let PlayGesture begin every
		// run from the same place.
		handStartPosition = handTexture.transform.localPosition;

		if(touchMarkTexture != null)
		{
			touchMarkStartSize = touchMarkTexture.localSize;
		}
	}

    public override void ShowGesture(Transform target)
	{
		IsOnScreen = true;
		FadeWidget(container, containerStartAlpha, 1f, fadeDuration, OnFadeInFinish);
	}

    public override void PlayGesture()
	{
		MoveTransform(handTexture.transform, handStartPosition, handEndPosition.transform.localPosition, handMovementDuration, OnMoveHandFinish);
	}

    public override void CloseGesture(bool destroy)
	{
		if(!IsOnFadeOut && IsOnScreen)
		{
			FadeWidget(container, 1f, containerStartAlpha, fadeDuration, OnFadeOutFinish);
			IsOnFadeOut = true;
		}

		// Kept for OnFadeOutFinish. When nothing is on screen, a destroy request is carried out
		// immediately instead.
		destroyOnFadeOut = destroy;

		if(!IsOnScreen)
		{
			if (destroy)
			{
				Destroy(gameObject);
			}
		}
	}

    public override void ResetGesture()
	{
		delayTime = 0;
		delay = false;
		// Clearing the counter makes the next run give two presses again.
		touchCounter = 0;

		handTexture.transform.localPosition = handStartPosition;
		handTexture.SetDimensions((int)handStartSize.x, (int)handStartSize.y);
		touchMarkTexture.SetDimensions((int)touchMarkStartSize.x, (int)touchMarkStartSize.y);

		touchMarkTexture.alpha = 1f;
		container.alpha = 0;

		StopScaleWidget(handTexture);
		StopScaleWidget(touchMarkTexture);
		StopFadeWidget(container);
		StopFadeWidget(touchMarkTexture);
		StopMoveTransform(handTexture.transform);
	}

	protected override void Update()
	{
		base.Update();

		if(delay)
		{
			delayTime += Time.deltaTime;

			if(delayTime >= delayToFadeOut)
			{
				delay = false;
				delayTime = 0f;
				CloseGesture(false);

				if(OnFinishedPlay != null)
					OnFinishedPlay();
			}
		}
	}

	void OnFadeInFinish()
	{
		PlayGesture();
	}

	void OnMoveHandFinish()
	{
		ScaleWidget(handTexture, handStartSize, handEndSize, handAnimationDuration, OnHandScaleDownFinish);
		ScaleWidget(touchMarkTexture, touchMarkStartSize, touchMarkEndSize, touchMarkAnimationDuration);
	}

	void OnFadeOutTouchMarkFinish()
	{
		// Restores the mark that the press faded to zero, so the next press scales a visible mark
		// from its start size.
		touchMarkTexture.alpha = 1f;
		touchMarkTexture.SetDimensions((int)touchMarkStartSize.x, (int)touchMarkStartSize.y);
	}
	
	private void OnHandScaleUpFinish()
	{
		// touchCounter is raised before each release. After the first press it is 1, so another
		// press runs with the second durations. After the second press it is 2, so the closing
		// delay starts.
		if(touchCounter < 2)
		{
			ScaleWidget(handTexture, handStartSize, handEndSize, secondHandAnimationDuration, OnHandScaleDownFinish);
			ScaleWidget(touchMarkTexture, touchMarkStartSize, touchMarkEndSize, secondTouchMarkAnimationDuration);
		}
		else
		{
			delay = true;
		}
	}

	private void OnHandScaleDownFinish()
	{
		touchCounter++;
		ScaleWidget(handTexture, handEndSize, handStartSize, secondHandAnimationDuration, OnHandScaleUpFinish);
		FadeWidget(touchMarkTexture, 1f, 0f, secondTouchMarkAnimationDuration, OnFadeOutTouchMarkFinish);
	}

	void OnFadeOutFinish()
	{
		IsOnScreen = false;
		IsOnFadeOut = false;

		if(OutsideOnFadeOutFinished != null)
		{
			OutsideOnFadeOutFinished();
		}

		if(destroyOnFadeOut)
		{
			Destroy(gameObject);
		}
	}
}
