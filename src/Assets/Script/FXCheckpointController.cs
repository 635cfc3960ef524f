/*
 * Drives the intensity of the UI nightmare texture from the player's progress toward the current
 * FX checkpoint. On each checkpoint change reported by FXCheckpointManager, OnNewArrowCheckpoint
 * records a start value, the new checkpoint's final value and the spacing to the previous
 * checkpoint. Update maps the player's horizontal distance to the current checkpoint onto that
 * range and smooths the shown value toward it. It writes the result to the texture material as
 * _Intensity, keeping the texture active only while the value is above a small threshold.
 */
using UnityEngine;

using Ui;

public class FXCheckpointController : MonoBehaviour {

	private ArrowCheckpoint currentFXCheckpoint;

	private Transform characterReference;
	private float initialFxValue;
	private float finalFxValue;
	private float currentFxValue;
	private float targetFxValue;
	private float fxValueSmoothDampVel;

	private bool updateFxTargetValue;
	private UITexture nightmareTexture;
	private float distanceFromPreviousCheckpoint;

	#region Unity functions
	
	void Awake() {
		initialFxValue = 0.0f;
		finalFxValue = 0.0f;
		currentFxValue = 0.0f;
		targetFxValue = 0.0f;
		fxValueSmoothDampVel = 0.0f;
		
		updateFxTargetValue = false;
		
		distanceFromPreviousCheckpoint = 0.0f;
	}

	// Use this for initialization
	void Start () {
		if (FXCheckpointManager.Instance != null) {
			FXCheckpointManager.Instance.OnNewFXCheckpoint += OnNewArrowCheckpoint;
		}
		
		if (Ui.UIManager.Instance != null) {			
			nightmareTexture = UIManager.Instance.NightmareTexture;			
		} else {
			Debug.LogError("[ArrowController] Could not get Nightmare Texture.", this);
		}

		characterReference = PlayerController.Instance.transform;
	}

	void OnDestroy() {
		if (FXCheckpointManager.Instance != null) {
			FXCheckpointManager.Instance.OnNewFXCheckpoint -= OnNewArrowCheckpoint;
		}

	}
	
	// Update is called once per frame
	void Update () {
		
		if (FXCheckpointManager.Instance != null) {
			FXCheckpoint currentCheckpoint = FXCheckpointManager.Instance.CurrentFXCheckpoint;			
			
			if (currentCheckpoint != null) {
				
				Vector3 positionOnCheckpoint = currentCheckpoint.GetClosestPointToCheckpoint(characterReference.transform.position);
				
				float sqrdistanceToArrowCheckpoint = (positionOnCheckpoint - characterReference.transform.position).sqrMagnitude;
				
				Vector3 distanceToCheckpoint;
				// When the player is on the closest bound point, the checkpoint's flattened
				// forward vector is used instead, so the distance stays defined.
				if (sqrdistanceToArrowCheckpoint > Mathf.Epsilon) {
					distanceToCheckpoint = positionOnCheckpoint - characterReference.transform.position;
					distanceToCheckpoint.y = 0;
				} else {
					distanceToCheckpoint = currentCheckpoint.transform.forward;
					distanceToCheckpoint.y = 0;
				}
				
				float distanceToCheckpointMagnitude = distanceToCheckpoint.magnitude;
				if (updateFxTargetValue) {
					float fadeValue;
					// Example: initial 0, final 1, spacing 10 and the player 4 units away give
					// fadeValue 0.6 and target 0.6. fadeValue is not clamped, so a distance beyond
					// the spacing pushes the target past initialFxValue.
					if (distanceFromPreviousCheckpoint > 0.0f) {
						fadeValue = 1.0f - distanceToCheckpointMagnitude / distanceFromPreviousCheckpoint;
					} else {
						fadeValue = 1.0f;
					}
					
					targetFxValue = fadeValue * (finalFxValue - initialFxValue) + initialFxValue;
				}
			}
			
			if (!Mathf.Approximately(currentFxValue, targetFxValue)) {
				currentFxValue = Mathf.SmoothDamp(currentFxValue, targetFxValue, ref fxValueSmoothDampVel, 0.3f);
				
				// The 0.00001 threshold keeps the texture inactive while the smoothed value is
				// effectively zero.
				if (!nightmareTexture.gameObject.activeSelf && currentFxValue > 0.00001f) {
					nightmareTexture.gameObject.SetActive(true);
				} else if (nightmareTexture.gameObject.activeSelf && currentFxValue < 0.00001f) {
					nightmareTexture.gameObject.SetActive(false);
				}
				
				if (nightmareTexture.gameObject.activeSelf) {
					nightmareTexture.material.SetFloat("_Intensity", currentFxValue);
					
					nightmareTexture.enabled = false;
					nightmareTexture.enabled = true;
				}
			}
		}

	}
	#endregion
	
	#region Arrow Checkpoint Functions	
	
	/// <summary>
	/// The previous checkpoint's final value becomes both the start of the new range and the
	/// immediate target; without a previous one, the start is read from the material's current
	/// _Intensity. A null new checkpoint freezes targetFxValue, while currentFxValue keeps easing
	/// toward it.
	/// </summary>
	private void OnNewArrowCheckpoint(FXCheckpoint previousCheckpoint, FXCheckpoint newCheckpoint, FXCheckpoint nextCheckpoint)
	{
		if (newCheckpoint != null) {	
			
			if (previousCheckpoint != null) {
				targetFxValue = previousCheckpoint.FinalFXValue;			
			}

			distanceFromPreviousCheckpoint = FXCheckpointManager.Instance.GetDistanceToPreviousCheckpoint(newCheckpoint);
			
			if (previousCheckpoint != null) {
				initialFxValue = previousCheckpoint.FinalFXValue;			
			} else {
				initialFxValue = nightmareTexture.material.GetFloat("_Intensity");
			}
			finalFxValue = newCheckpoint.FinalFXValue;

			updateFxTargetValue = true;
			
		} else {
			updateFxTargetValue = false;
		}		
	}
	
	#endregion

}
