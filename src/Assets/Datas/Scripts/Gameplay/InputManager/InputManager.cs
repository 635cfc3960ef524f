using UnityEngine;

/// <summary>
/// Class that controls which inputs the game will use, switching between key inputs
/// and mobile inputs, like virtual joysticks and touch inputs.
/// </summary>
public class InputManager : MonoBehaviour {
	private static InputManager instance;

	[SerializeField]
	private GameObject[] joysticks;
    private bool touchForMovementOn;
	private bool virtualJoysticksOn;

    #region Properties
	public static InputManager Instance {
		get { return instance; }
	}

	public bool VirtualJoysticksOn {
		get { return virtualJoysticksOn; }
	}

    public bool TouchForMovementOn {
        get { return touchForMovementOn; }
    }
    #endregion


    #region MonoBehaviour methods
    void Awake() {
		//Pattern for test purposes
		if (instance == null) {	//First instance
			instance = this;
		} else {	//The singleton assures that there will be only one instance active
			Debug.LogWarning("[InputManager] InputManager has multiple instances and it should have only one.", this);
		}


        // Touch movement is enabled on every Awake, duplicates included.
        TurnTouchForMovementOn(true);
    }

    void OnDestroy() {
        //Pattern for test purposes
        if (instance == this) {	//The singleton assures that next time being it will be the newborn instance,
            //leaving it with an instance of null (so it won't exist before the newborn)
            //Clears the static variables
            instance = null;
        }
    }
    #endregion

    #region TurnOn/Off methods
    /// <summary>
    /// Sets wether the virtual joysticks will be on or off.
    /// </summary>
    /// <param name="joysticksOn">If set to <c>true</c>, the joysticks will be on.</param>
    public void TurnVirtualJoysticksOn(bool joysticksOn) {
		virtualJoysticksOn = joysticksOn;
		// The flag is stored even when no joystick objects are assigned.
		if (joysticks != null) {
			for (int i = 0; i < joysticks.Length; i++) {
				joysticks[i].SetActive(joysticksOn);
			}
		}
	}

    /// <summary>
    /// Sets wether the touch input for movement will be on or off.
    /// </summary>
    /// <param name="touchOn"></param>
    public void TurnTouchForMovementOn (bool touchOn) {
        touchForMovementOn = touchOn;
    }
	#endregion

}
