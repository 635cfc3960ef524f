/*
 * Shows a tutorial hand that travels onto a given target, presses it once and leaves. ShowGesture
 * points a UIFollowTarget at the target, fades the container in and moves the hand to that
 * follower at handMovementSpeed. On arrival the hand scales from its start size to its end size
 * and back. Update then waits delayToFadeOut seconds, calls CloseGesture(false) and raises
 * OnFinishedPlay. Closing fades the container to its starting alpha while sliding the hand to
 * handMoveOutEndPosition over the same fadeDuration.
 */
using UnityEngine;

public class LockGestureComponent : TutorialGesture
{
	[SerializeField]
	private UITexture handTexture;
	[SerializeField]
	private Vector2 handEndSize;
	[SerializeField]
	private float handMovementSpeed;
	[SerializeField]
	private float fadeDuration = 1f;
	[SerializeField]
	private UIFollowTarget handMoveInEndPosition;
	[SerializeField]
	private Transform handMoveOutEndPosition;
	[SerializeField]
	private float handAnimationDuration;
	[SerializeField]
	private float delayToFadeOut = 1f;

	private UIWidget container;
	private float containerStartAlpha;
	private Vector2 handStartSize;
	private bool delay;
	private float delayTime;
	private bool destroyOnFadeOut;
	private Vector3 handStartPosition;

	protected override void Awake()
	{
		base.Awake();
		container = GetComponent<UIWidget>();
		// Start values are cached in Awake, so ResetGesture and the fades can use them even if
		// ShowGesture is called before Start runs.
		containerStartAlpha = container.alpha;
		handStartSize = handTexture.localSize;
		handStartPosition = handTexture.transform.localPosition;
	}

	private void Start()
	{
    }

	public override void ShowGesture(Transform target)
	{
		handMoveInEndPosition.SetTarget(target);

		IsOnScreen = true;
		// The fade has no callback here; the hand's arrival, not the fade, starts PlayGesture.
		FadeWidget(container, containerStartAlpha, 1f, fadeDuration);
		MoveTransformToTransform(handTexture.transform, handMoveInEndPosition.transform, handMovementSpeed, OnMoveHandFinish);
	}

	public override void PlayGesture()
	{
		ScaleWidget(handTexture, handStartSize, handEndSize, handAnimationDuration, OnHandScaleDownFinish);
	}

	public override void CloseGesture(bool destroy)
	{
		if(!IsOnFadeOut && IsOnScreen)
		{
			FadeWidget(container, 1f, containerStartAlpha, fadeDuration, OnFadeOutFinish);
			// The hand leaves from wherever it is now, which need not be its start position.
			MoveTransform(handTexture.transform, handTexture.transform.localPosition, handMoveOutEndPosition.localPosition, fadeDuration);
			IsOnFadeOut = true;
		}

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

		handTexture.transform.localPosition = handStartPosition;
		handTexture.SetDimensions((int)handStartSize.x, (int)handStartSize.y);
		container.alpha = 0;

		StopScaleWidget(handTexture);
		StopFadeWidget(container);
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
		ScaleWidget(handTexture, handEndSize, handStartSize, handAnimationDuration, OnHandScaleUpFinish);
	}

	private void OnFadeOutFinish()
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
