/*
 * Plays a tutorial tap hint. The container fades in from its starting alpha to 1, then the hand
 * and every touch mark scale up together. When a touch mark finishes, a timer in Update waits
 * delayToFadeOut seconds, fades the container back out and raises OnFinishedPlay. The
 * TutorialGesture fade and scale callbacks chain these steps, while IsOnScreen, IsOnFadeOut and
 * destroyOnFadeOut decide how closing behaves.
 */
using UnityEngine;

public class BlockGestureComponent : TutorialGesture
{
	[SerializeField]
	private UITexture handTexture;
	[SerializeField]
	private Vector2 handEndSize;
	[SerializeField]
	private float handAnimationDuration;
	[SerializeField]
	private float fadeDuration = 1f;
	[SerializeField]
	private UITexture[] touchMarkTexture;
	[SerializeField]
	private Vector2 touchMarkEndSize;
	[SerializeField]
	private float touchMarkAnimationDuration;
	[SerializeField]
	private float delayToFadeOut = 1f;

	private UIWidget container;
	private float containerStartAlpha;
	private Vector2 handStartSize;
	private Vector2 touchMarkStartSize;
	private bool delay;
	private float delayTime;
	private bool destroyOnFadeOut;

	protected override void Awake()
	{
		base.Awake();
		container = GetComponent<UIWidget>();
	}

	private void Start()
	{
		// Captured in Start so the fade-in starts from this alpha and the fade-out returns to it.
		containerStartAlpha = container.alpha;
		handStartSize = handTexture.localSize;

		if(touchMarkTexture != null)
		{
			// Every touch mark scales from, and is reset to, this one size taken from the first
			// mark.
			touchMarkStartSize = touchMarkTexture[0].localSize;
		}
	}

	public override void ShowGesture(Transform target)
	{
		FadeWidget(container, containerStartAlpha, 1f, fadeDuration, OnFadeInFinish);
		IsOnScreen = true;
	}

	public override void PlayGesture()
	{
		ScaleWidget(handTexture, handStartSize, handEndSize, handAnimationDuration);
		
		for(int i = 0; i < touchMarkTexture.Length; i++)
		{
			ScaleWidget(touchMarkTexture[i], touchMarkStartSize, touchMarkEndSize, touchMarkAnimationDuration, OnScaleTouchMarkFinish);
		}
	}

	public override void CloseGesture(bool destroy)
	{
		if (!IsOnFadeOut && IsOnScreen)
		{
			FadeWidget(container, 1f, containerStartAlpha, fadeDuration, OnFadeOutFinish);
			IsOnFadeOut = true;
		}

		// Stored even when no fade starts, so a later OnFadeOutFinish follows the latest request.
		// When the gesture is not on screen there is nothing to fade, so a destroy request removes
		// the object at once.
		destroyOnFadeOut = destroy;

		if (!IsOnScreen)
		{
			if (destroy)
			{
				Destroy(gameObject);
			}
		}
	}

	public override void ResetGesture()
	{
		container.alpha = 0;
		StopFadeWidget(container);
		handTexture.SetDimensions((int)handStartSize.x, (int)handStartSize.y);
		StopScaleWidget(handTexture);

		for(int i = 0; i < touchMarkTexture.Length; i++)
		{
			touchMarkTexture[i].SetDimensions((int)touchMarkStartSize.x, (int)touchMarkStartSize.y);
			StopScaleWidget(touchMarkTexture[i]);
		}
	}

	protected override void Update()
	{
		base.Update();

		if(delay)
		{
			// With delayToFadeOut at 1 and frames of about 0.02 s, the close happens roughly fifty
			// frames after the touch mark finished.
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

	private void OnFadeInFinish()
	{
		PlayGesture();
	}

	private void OnScaleTouchMarkFinish()
	{
		delay = true;
	}

	private void OnFadeOutFinish()
	{
		IsOnScreen = false;
		IsOnFadeOut = false;

		if (OutsideOnFadeOutFinished != null)
		{
			OutsideOnFadeOutFinished();
		}

		if (destroyOnFadeOut)
		{
			Destroy(gameObject);
		}
	}
}
