/*
 * A dialogue frame with a left and a right speaker portrait, reached through a static instance.
 * show and hide slide the frame and portraits in and out with 0.2 s offset tweens. While the frame
 * is shown, the virtual joysticks are turned off when hasActionButtonsAnd3DCamera is set.
 * setSpeaks writes a line and brings forward the portrait chosen by its flag.
 */
using UnityEngine;

public class TalkFrameComponent : MonoBehaviour
{
	[SerializeField]
	public TweenOffset tweenFrame;

	[SerializeField]
	private UILabel label;

	[SerializeField]
	private TweenOffset tweenLeftSpeaker;

	[SerializeField]
	private TweenOffset tweenRightSpeaker;

	private int currentSpeakerID;

	private bool displayed;

	[SerializeField]
	private bool hasActionButtonsAnd3DCamera = true;

	private static TalkFrameComponent instance;

	private void Awake()
	{
		// The instance that awakes last becomes the one getInstance returns.
		TalkFrameComponent.instance = this;
	}

	/// <summary>
	/// Missing references are filled from this object or from children named LeftSpeaker and
	/// RightSpeaker, and every tween is set to 0.2 s.
	/// </summary>
	private void Start()
	{
		this.displayed = false;
		if (this.tweenFrame == null)
		{
			this.tweenFrame = this.transform.GetComponent<TweenOffset>();
		}
		this.tweenFrame.duration = 0.2f;
		if (this.label == null)
		{
			this.label = base.GetComponentInChildren<UILabel>();
		}
		GameObject childByName = TransformUtils.getChildByName(base.gameObject, "LeftSpeaker");
		if (this.tweenLeftSpeaker == null)
		{
			this.tweenLeftSpeaker = childByName.GetComponent<TweenOffset>();
		}
		this.tweenLeftSpeaker.duration = 0.2f;
		GameObject childByName2 = TransformUtils.getChildByName(base.gameObject, "RightSpeaker");
		if (this.tweenRightSpeaker == null)
		{
			this.tweenRightSpeaker = childByName2.GetComponent<TweenOffset>();
		}
		this.tweenRightSpeaker.duration = 0.2f;
	}

	private void Update()
	{
		// Keys Q and W call show and hide; E and R send fixed lines for the left and right
		// speakers.
		if (Input.GetKeyDown(KeyCode.Q))
		{
			this.show();
		}
		if (Input.GetKeyDown(KeyCode.W))
		{
			this.hide();
		}
		if (Input.GetKeyDown(KeyCode.E))
		{
			this.setSpeaks("Conte sempre comigo, sou grande e forte, sempre \n serei seu amigo, Kuranosuke. \n Confie na sua força. \n Boa sorte!", true);
		}
		if (Input.GetKeyDown(KeyCode.R))
		{
			this.setSpeaks("Conte comigo também. \n Assim como eu seja agil é rapido. Pense bem antes de agir nas nas situações que irão ocorrer. \n Seja tático. E forte também, como seu amigo Strong disse. \n Boa sorte!", false);
		}
	}

	public void show()
	{
		this.displayed = true;
		this.tweenFrame.enabled = true;
		this.tweenLeftSpeaker.enabled = true;
		this.tweenRightSpeaker.enabled = true;
		this.tweenFrame.PlayForward();
		if (this.hasActionButtonsAnd3DCamera && InputManager.Instance.VirtualJoysticksOn)
		{
			InputManager.Instance.TurnVirtualJoysticksOn(false);
		}
	}

	public void hide()
	{
		this.displayed = false;
		this.tweenFrame.PlayReverse();
		this.tweenLeftSpeaker.PlayReverse();
		this.tweenRightSpeaker.PlayReverse();
		// Calls TurnVirtualJoysticksOn(true) under the same flag and joystick check that show
		// uses.
		if (this.hasActionButtonsAnd3DCamera && InputManager.Instance.VirtualJoysticksOn)
		{
			InputManager.Instance.TurnVirtualJoysticksOn(true);
		}
	}

	public static TalkFrameComponent getInstance()
	{
		return TalkFrameComponent.instance;
	}

	/// <summary>
	/// id true brings the left portrait forward and sends the right one back; false does the
	/// reverse. A first call while hidden marks the frame displayed and turns off the joysticks,
	/// just as show does.
	/// </summary>
	public void setSpeaks(string text, bool id)
	{
		if (!this.displayed)
		{
			this.displayed = true;
			if (this.hasActionButtonsAnd3DCamera && InputManager.Instance.VirtualJoysticksOn)
			{
				InputManager.Instance.TurnVirtualJoysticksOn(false);
			}
		}
		this.label.text = text;
		this.tweenFrame.PlayForward();
		if (id)
		{
			this.tweenLeftSpeaker.PlayForward();
			this.tweenRightSpeaker.PlayReverse();
		}
		else
		{
			this.tweenRightSpeaker.PlayForward();
			this.tweenLeftSpeaker.PlayReverse();
		}
	}
}
