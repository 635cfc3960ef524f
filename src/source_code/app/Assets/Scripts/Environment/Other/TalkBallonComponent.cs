/*
 * A speech balloon that follows a target transform. show sets the text and target and scales the
 * balloon in. hide scales it back out and clears the text and target straight away.
 */
using UnityEngine;

public class TalkBallonComponent : MonoBehaviour
{
	[SerializeField]
	private TweenScale tweenScale;

	[SerializeField]
	private UIFollowTargetCustom followTarget;

	[SerializeField]
	private UILabel label;

	/// <summary>
	/// Replaces any inspector-assigned references with components found on this same GameObject.
	/// </summary>
	private void Awake()
	{
		this.tweenScale = base.GetComponent<TweenScale>();
		this.followTarget = base.GetComponent<UIFollowTargetCustom>();
		this.label = base.GetComponent<UILabel>();
	}

	private void Update()
	{
	}

	public void show(string message, Transform target)
	{
		this.followTarget.target = target;
		this.followTarget.enabled = true;
		this.label.text = message;
		this.tweenScale.enabled = true;
		this.tweenScale.PlayForward();
	}

	public void hide()
	{
		this.tweenScale.PlayReverse();
		// reset runs at once, so the text and follow target clear while the shrink tween is still
		// playing.
		this.reset();
	}

	public void reset()
	{
		this.label.text = string.Empty;
		this.followTarget.target = null;
		this.followTarget.enabled = false;
	}
}
