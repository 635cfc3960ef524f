/*
 * Shows a ground arrow around the player character that points toward the current ArrowCheckpoint.
 * SetCurrentCheckpoint marks the previous checkpoint USED and the new one CURRENT_TARGET, and sets
 * up the arrow's direction, visibility and blinking. While the character is within the
 * checkpoint's show distance and time allowance, Update smooths the arrow's heading, places it
 * arrowRadius away from the character and runs the blink toggling. It also fades the material
 * alpha toward the target set by ShowArrow. The player's combat-mode event hides the arrow when
 * combat starts and can show it again when combat ends.
 */
using UnityEngine;

public class ArrowController : MonoBehaviour {

	/// <summary>
	/// OFF means no blinking; the other two record whether the arrow is in the visible or hidden
	/// half of a blink.
	/// </summary>
	private enum BlinkState
	{
		OFF,
		BLINK_SHOW,
		BLINK_HIDE
	}

	[SerializeField]
	private Transform arrowModel;

	private static ArrowController instance;

	#region Exposed variables on inspector

	[SerializeField]
	private float arrowRadius = 3.25f;

	[SerializeField]
	private AbstractCharacterController characterReference;

	#endregion

	#region Cached Variables

	private Material arrowMaterial;
	private Vector3 currentDirection;
	private Vector3 directionTarget;
	private Vector3 smoothDampVel;

	private float alphaTarget;
	private float currentAlpha;
	private float alphaSmoothDampVel;
	private bool fadeOn;

	private Color originalColor;

	private bool showingArrow;
	private bool showArrowOnCurrentCheckpoint;
	private bool onCombat;

	private Vector3 lastPositionOnGround;

	private BlinkState blinkState;
	private float timerBlinkState;
	private float blinkTimeLeft;

	private float timeBeingShown;

	#endregion

	#region Arrow checkpoint

	private ArrowCheckpoint currentArrowCheckpoint;

	#endregion

	#region Property

	public static ArrowController Instance {
		get {
			return instance;
		}
	}

	#endregion

	#region Unity Functions

	// Use this for initialization
	void Awake () {
		// The first instance to run Awake becomes the shared Instance; later ones only log a
		// warning, and OnDestroy clears the reference only when it still points to itself.
		if (instance == null) {
			instance = this;
		} else {
			Debug.LogWarning ("[ArrowController] ArrowController has multiple instances and it should have only one.", this);
		}

		// The arrow starts inactive and fully transparent; originalColor keeps the material's RGB
		// and is reused as the color whose alpha the fade in Update writes.
		if (arrowModel != null) {
			arrowModel.gameObject.SetActive (false);

			Renderer renderer = arrowModel.GetComponent<Renderer>();

			arrowMaterial = renderer.material;
			originalColor = arrowMaterial.color;
			originalColor.a = 0;
			arrowMaterial.color = originalColor;		
		} else {
			Debug.LogError ("[ArrowController] arrowModel is null and won't be shown!", this);
		}		
		
		directionTarget = transform.forward;
		
		smoothDampVel = Vector3.zero;
		
		alphaTarget = 0;
		currentAlpha = 0;
		alphaSmoothDampVel = 0;
		fadeOn = false;
		
		showingArrow = false;
		showArrowOnCurrentCheckpoint = false;

		onCombat = false;

		timerBlinkState = 0;
		blinkTimeLeft = 0;
		blinkState = BlinkState.OFF;

		timeBeingShown = 0;
	}

	void Start()
	{
		// Combat-mode changes are tracked so the arrow can be hidden during combat; OnDestroy
		// removes the handler again.
		PlayerController playerController = PlayerController.Instance;
		PlayerComponent playerComponent = playerController.getPlayerComponent ();
		playerComponent.OnCombatModeChange += OnPlayerCombatModeChange;
	}

	void OnDestroy()
	{
		if (instance == this) {
			instance = null;
		}

		PlayerController playerController = PlayerController.Instance;
		if (playerController != null) {
			PlayerComponent playerComponent = playerController.getPlayerComponent ();
			playerComponent.OnCombatModeChange -= OnPlayerCombatModeChange;		
		}
	}

	#endregion

	#region Arrow Checkpoint Functions

	/// <summary>
	/// A checkpoint equal to the current one is ignored. OnNewArrowCheckpoint runs before
	/// currentArrowCheckpoint changes, so its showingArrow check still reflects the previous
	/// checkpoint's arrow.
	/// </summary>
	public void SetCurrentCheckpoint(ArrowCheckpoint newCheckpoint)
	{		
		if (currentArrowCheckpoint != newCheckpoint) {		
			OnNewArrowCheckpoint (newCheckpoint);

			if (currentArrowCheckpoint != null) {
				currentArrowCheckpoint.SetState(ArrowCheckpoint.ArrowCheckpointState.USED);
			}
						
			currentArrowCheckpoint = newCheckpoint;

			if (newCheckpoint != null) {
				newCheckpoint.SetState(ArrowCheckpoint.ArrowCheckpointState.CURRENT_TARGET);
			}
		}
	}
	
	#endregion

	#region Unity Functions	

	// Update is called once per frame
	void Update () {
		lastPositionOnGround = characterReference.transform.position;

		ArrowCheckpoint currentCheckpoint = currentArrowCheckpoint;
		if (currentCheckpoint != null) {
			if (currentCheckpoint.ArrowPointReference != null) {
				float sqrDistToCurrentTarget = (characterReference.transform.position - currentCheckpoint.transform.position).sqrMagnitude;
												
				// Both sides are squared distances, so the comparison needs no square root.
				bool inRange = sqrDistToCurrentTarget < currentCheckpoint.SqrDistanceToShowArrow;
				bool timeUp;

				// timeUp is true while the arrow may still be shown: always for UnlimitedTime,
				// otherwise while timeBeingShown is below MaxTimeOnShow.
				if (currentCheckpoint.UnlimitedTime) {
					timeUp = true;
				} else {
					timeUp = timeBeingShown < currentCheckpoint.MaxTimeOnShow;
				}

				if (inRange && timeUp) {
					// A hidden arrow is shown again only if the checkpoint wants one and blinking
					// is still running, the checkpoint has no blink time, or it keeps showing
					// after the blink; a checkpoint whose blink ended without
					// KeepShowingAfterBlink stays hidden.
					if ((!showingArrow) && currentCheckpoint.ShowArrow
					    && (blinkState != BlinkState.OFF || !(currentCheckpoint.TimeBlinking > 0.0f) || currentCheckpoint.KeepShowingAfterBlink)) {
						ShowArrow(true);
					}

					// Update the directionTarget every frame.
					directionTarget = currentCheckpoint.ArrowPointReference.position - characterReference.transform.position;
					// Flattening before normalizing keeps the arrow level even when the target is
					// higher or lower than the character.
					directionTarget.y = 0;				
					directionTarget.Normalize();
					
					// Calculates current direction using an interpolation.
					currentDirection = Vector3.SmoothDamp (currentDirection, directionTarget, ref smoothDampVel, 0.5f);
					
					//  Set the arrow rotation to point toward the target every frame.
					if (arrowModel != null) {
						float sqrMagnitude = currentDirection.sqrMagnitude;
						// A zero direction is skipped, leaving the arrow's last rotation and
						// position unchanged.
						if (sqrMagnitude > 0.0f) {
							arrowModel.forward = currentDirection;
							arrowModel.Rotate(-90.0f, 0.0f, 0.0f);
						
							Vector3 characterPos = characterReference.transform.position;
							Vector3 arrowOffset = currentDirection * arrowRadius;
							Vector3 arrowPos = characterPos + arrowOffset;
							// The arrow sits arrowRadius units from the character along the
							// smoothed direction, at the character's height; radius 3.25 and
							// direction (1,0,0) put it 3.25 units along +X.
							arrowPos.y = lastPositionOnGround.y;
							arrowModel.transform.position = arrowPos;
						}
					}

					if (showingArrow) {
						// Time being shown!
						timeBeingShown += Time.deltaTime;

						// Blink logic
						if (blinkState != BlinkState.OFF) {
							
							// Example: TimeBlinking 2 and TimeBetweenBlinks 0.25 flip the model's
							// active state just over every 0.25 s for 2 s of showing, then
							// blinking stops and the arrow remains only if KeepShowingAfterBlink
							// is set.
							blinkTimeLeft -= Time.deltaTime;
							if (blinkTimeLeft > 0) {								
								timerBlinkState += Time.deltaTime;
								if (timerBlinkState > currentCheckpoint.TimeBetweenBlinks) {
									timerBlinkState = 0;
									
									if (blinkState == BlinkState.BLINK_SHOW) {
										blinkState = BlinkState.BLINK_HIDE;
										arrowModel.gameObject.SetActive(false);									
									} else {
										blinkState = BlinkState.BLINK_SHOW;
										arrowModel.gameObject.SetActive(true);
									}						
								}
						} else {							
							blinkState = BlinkState.OFF;
							ShowArrow(currentCheckpoint.KeepShowingAfterBlink);						
						}				
					}
				}

				} else {
					// Leaving the show distance or running out of time hides the arrow; coming
					// back within range while time remains shows it again through the check above.
					if (showingArrow) {
						ShowArrow(false);
					}
				}
			} else {
				Debug.LogWarning("[ArrowCheckpoint] No ArrowPoint reference set up! Can't show arrow.", this);
			}
		}

		// The fade runs after every ShowArrow call: alpha is smoothed toward 0 or 1 over roughly
		// 0.1 s, and reaching 0 deactivates the model.
		if (fadeOn) {
			currentAlpha = Mathf.SmoothDamp(currentAlpha, alphaTarget, ref alphaSmoothDampVel, 0.1f);
			originalColor.a = currentAlpha;
			arrowMaterial.color = originalColor;
			
			if (Mathf.Approximately(currentAlpha, alphaTarget)) {
				fadeOn = false;
				
				if (Mathf.Approximately(alphaTarget, 0.0f)) {
					OnFadeOutFinish();
				}
			}
		}
	}


	#endregion

	#region ArrowCheckpoint Manager Functions	
	

	/// <summary>
	/// When no arrow was already showing, the direction is snapped straight at the new point so
	/// SmoothDamp does not swing it in from an old heading. During combat the arrow is prepared but
	/// left hidden. A blink time above zero starts in BLINK_SHOW, and timeBeingShown restarts at 0
	/// for the new checkpoint.
	/// </summary>
	private void OnNewArrowCheckpoint(ArrowCheckpoint newCheckpoint)
	{
		if (newCheckpoint != null) {			
			showArrowOnCurrentCheckpoint = newCheckpoint.ShowArrow;
			if (showArrowOnCurrentCheckpoint && (newCheckpoint.ArrowPointReference != null)) {
				arrowModel.gameObject.SetActive(true);

				if (!showingArrow) {
					currentDirection = newCheckpoint.ArrowPointReference.transform.position - characterReference.transform.position;
					currentDirection.y = 0;
					currentDirection.Normalize();
					directionTarget = currentDirection;

					arrowModel.transform.position = transform.position + (currentDirection*arrowRadius);
				}

				if (!onCombat) {
					ShowArrow(true);
				}

				if (newCheckpoint.TimeBlinking > 0) {
					blinkState = BlinkState.BLINK_SHOW;
					blinkTimeLeft = newCheckpoint.TimeBlinking;
					timerBlinkState = 0;
				} else {
					blinkState = BlinkState.OFF;
				}
				
				timeBeingShown = 0;
			} else {
				ShowArrow(false);
			}
		} else {
			ShowArrow(false);
		}		
	}

	#endregion

	#region Other functions

	/// <summary>
	/// Activation happens at once, while the alpha only catches up through the fade in Update.
	/// </summary>
	private void ShowArrow(bool show)
	{
		arrowModel.gameObject.SetActive(show);		

		alphaTarget = show ? 1 : 0;
		fadeOn = true;
		
		showingArrow = show;
	}
		
	private void OnFadeOutFinish()
	{
		arrowModel.gameObject.SetActive (false);
	}

	/// <summary>
	/// Starting combat hides a visible arrow. Ending combat shows a hidden arrow again, with its
	/// direction snapped toward the checkpoint, if the current checkpoint wants an arrow and keeps
	/// it after blinking; with no checkpoint set, it is shown whenever showArrowOnCurrentCheckpoint
	/// is still true.
	/// </summary>
	private void OnPlayerCombatModeChange(bool combatOn)
	{
		onCombat = combatOn;
		if (!showingArrow) {
			if ((!onCombat) && showArrowOnCurrentCheckpoint) {
				if (currentArrowCheckpoint != null) {
					if (currentArrowCheckpoint.KeepShowingAfterBlink) {
						ShowArrow(true);

						currentDirection = currentArrowCheckpoint.transform.position - characterReference.transform.position;
						currentDirection.y = 0;
						currentDirection.Normalize();
						directionTarget = currentDirection;

						arrowModel.transform.position = transform.position + (currentDirection*arrowRadius);
					}
				} else {
					ShowArrow(true);
				}
			}			
		} else {
			if (onCombat) {
				ShowArrow(false);
			}			
		}
	}

	#endregion
}
