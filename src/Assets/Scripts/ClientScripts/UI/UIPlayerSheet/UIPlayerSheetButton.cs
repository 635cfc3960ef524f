using UnityEngine;

/// <summary>
/// Snaps a scroll view of buttons to the entry nearest referencePoint. Indices from position are
/// also used on the button arrays, so every index other than 3 and 7 must exist in button too.
/// </summary>
public class UIPlayerSheetButton : MonoBehaviour {

	private const int CLOSE_POSITION_INDEX = 3;
	private const int READY_POSITION_INDEX = 7;
	
	//serialize fields
	[SerializeField] private Ui.UIPlayerSheetWindow window;
	[SerializeField] private Transform startPostion;
	[SerializeField] private float dragDelay;
	[SerializeField] private Transform referencePoint;
	[SerializeField] private UIScrollView scrollView;
	[SerializeField] private UICenterScroll scrollViewCenterScroll;
	[SerializeField] private Transform[] position;
	[SerializeField] private GameObject[] button; //0 = ready, 1 = status, 2 = item, 3 = close, 4 = ki power, 5 = emblem, 6 = skill

	//private fields
	private UIRect[] uiRectComponent;
	private TweenHeight[] tweenHeightArray; //scale tween in which the selected button grow
	private UIButton[] buttonArray;
	
	private bool updateAnchor;
	private bool delay;
	private float delayCounter;
	
	/// <summary>
	/// Must run before Update sees updateAnchor set or before SetActiveButton runs. Every button
	/// needs a UIRect, TweenHeight and UIButton, or a null is stored and fails when used.
	/// </summary>
	public void Init () {
		//init array of ui component and array of tween btns
		uiRectComponent = new UIRect[button.Length];
		tweenHeightArray = new TweenHeight[button.Length];
		buttonArray = new UIButton[button.Length];

		//assign btn to array component
		for (int i = 0; i < button.Length; i++) {
			uiRectComponent[i] = button[i].GetComponent<UIRect>();
			tweenHeightArray[i] = button[i].GetComponent<TweenHeight>();
			buttonArray[i] = button[i].GetComponent<UIButton>();
		}

		//init delay timer
		delayCounter = dragDelay;
	}

	private void OnEnable () {
		scrollView.enabled = true;
	}

	private void Update () {
		//update anchors in tween and disable when its complete
		if (updateAnchor) {
			// Runs every frame while updateAnchor is true. Only DisableUpdateAnchors clears it, so
			// a caller outside this method has to stop it.
			for (int i = 0; i < uiRectComponent.Length; i++) {
				uiRectComponent[i].ResetAnchors();
				uiRectComponent[i].UpdateAnchors();
			}
		}

		//ready if scroll view dont get move for dragDelay AKA wait if the player stop the scrollview at the correct position
		if (delay) {
			// Unscaled time keeps the countdown going when Time.timeScale is zero. When it reaches
			// zero, it snaps once to the nearest entry and rearms for the next settle.
			if (delayCounter > 0f) {
				delayCounter -= Time.unscaledDeltaTime;
			} else if (delayCounter <= 0f) {
				delayCounter = 0f;
				delay = false;
				SetCurrentButton(MostCloserPoint());
				delayCounter = dragDelay;
			}
		}
	}

	//called when scrollview finish moving
	public void UpdateScrollViewPosition () {
		// The nearest button swells at once, but the snap waits dragDelay. Each call restarts the
		// countdown.
		SetActiveButton(MostCloserPoint());
		if (IsClosePosition()) {
			window.IsOnClosedPosition();
		} else {
			delay = true;
			delayCounter = dragDelay;
		}
	}

	//called directly when you clicked on the button or called from Update in which it check which button is on the nearest point
	public void SetCurrentButton (int currentButtonIndex) {
		//only move to the position for button index 6
		//close the window if close button is clicked
		//else move to the position
		if (currentButtonIndex == 6) {
			// Index 6 only recenters and does not swell or disable the button.
			scrollViewCenterScroll.CenterOn(position[currentButtonIndex]);
		} else if (currentButtonIndex == CLOSE_POSITION_INDEX) {
			window.IsOnClosedPosition();
		} else {
			scrollViewCenterScroll.CenterOn(position[currentButtonIndex]);
			SetActiveButton(currentButtonIndex);
		}
	}
                                 
	public void SetStartPosition () {
		// Stays disabled until OnEnable turns it back on. Clearing delay stops a pending snap from
		// pulling away from the start position.
		scrollView.enabled = false;
		scrollViewCenterScroll.CenterOn(startPostion);
		delay = false;
	}

	//called to swell the button
	private void SetActiveButton (int currentButton) {
		//skip for close position (index 3) and ready position (index 7)
		//for others, check if the btn is the current btn and swell it 
		//for non current btn, shrink and enable the non current btn 
		switch (currentButton) {
			// Indices 3 and 7 leave every button's size and enabled state as it was.
			case CLOSE_POSITION_INDEX:
			case READY_POSITION_INDEX:
				break;	
			default:
				EnableUpdateAnchors();
				// The selected button cannot be clicked while swollen. All others shrink and
				// become clickable again.
				buttonArray[currentButton].isEnabled = false;
				tweenHeightArray[currentButton].PlayForward();
				for (int i = 0; i < tweenHeightArray.Length; i++) {
					if (i != currentButton) {
						tweenHeightArray[i].PlayReverse();
						buttonArray[i].isEnabled = true;
					}
				}
				break;
		}
	}

	//called when scrollview at close position
	private bool IsClosePosition () {
		return MostCloserPoint() == READY_POSITION_INDEX ? true : false;
	}

	//called to get the nearest position between buttons
	private int MostCloserPoint () {
		//set the highest value possible
		float closestDistance = float.PositiveInfinity;
		// Only x is compared. Ties keep the lower index because only a strictly smaller distance
		// replaces it. An empty position array returns 0.
		int closestPointIndex = 0;

		//loop all the buttons position
		for (int i = 0; i < position.Length; i++) {
			float distance;

			//find the distance from the reference point and the button position
			distance = Mathf.Abs(referencePoint.position.x - position[i].position.x);

			//assign the smaller distance
			if (distance < closestDistance) {
				closestDistance = distance;
				//get the current closest button index through loop
				closestPointIndex = i;
			}
		}

		return closestPointIndex;
	}

	//called when the buttons is pressed / OnClick event
	public void OnButtomClicked (GameObject buttonArgument) {
		// An object not in button falls back to index 0. If it appears twice, the last match wins.
		int currentButtonIndex = 0;
		for (int i = 0; i < button.Length; i++) {
			if (buttonArgument == button[i]) {
				currentButtonIndex = i;
			}
		}
		SetCurrentButton(currentButtonIndex);
	}

	public void EnableUpdateAnchors() {
		updateAnchor = true;
	}

	public void DisableUpdateAnchors() {
		updateAnchor = false;
	}
}
