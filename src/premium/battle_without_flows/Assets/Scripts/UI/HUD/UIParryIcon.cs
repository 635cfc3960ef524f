/*
 * Pins a parry icon over a world target by converting the target's game-camera viewport point into
 * the UI camera's world space every frame. It switches between its normal, perfect and confirmed
 * child objects. ConfirmAndDestroyInADelayedTime shows the confirmed state and removes the icon
 * one second later.
 */
using UnityEngine;

public class UIParryIcon : MonoBehaviour {
	
	[SerializeField] GameObject normalUiGameObject;
	[SerializeField] GameObject perfectUiGameObject;
	[SerializeField] GameObject confirmedUiGameObject;

	Camera gameCamera;
	Camera uiCamera;

	Transform targetToFollow;

	void Awake()
	{
		// Uses the first NGUI UICamera, so one must exist when Awake runs.
		uiCamera = UICamera.list[0].GetComponent<Camera>();
		gameCamera = Camera.main;
	}
	
	void Update()
	{
		if(targetToFollow != null)
		{
			UpdatePositionBasedOnTarget(targetToFollow);
		}
	}

	public void UpdatePositionBasedOnTarget(Transform target)
	{
		if(target != null)
		{
			Vector3 tempPosition = gameCamera.WorldToViewportPoint(target.position);
			// Clamping to 0.05–0.95 keeps the icon inside the screen edges even when the target is
			// off screen.
			tempPosition.x = Mathf.Clamp(tempPosition.x, 0.05f, 0.95f);
			tempPosition.y = Mathf.Clamp(tempPosition.y, 0.05f, 0.95f);
			// The depth is forced positive so that the point maps in front of the UI camera when
			// the target lies behind the game camera.
			tempPosition.z = Mathf.Clamp(tempPosition.z, 0.0001f, float.PositiveInfinity);

			transform.position = uiCamera.ViewportToWorldPoint(tempPosition);

			// The local position is snapped to whole units and z is reset to 0, which keeps the
			// icon on the UI plane.
			tempPosition = transform.localPosition;
			tempPosition.x = Mathf.RoundToInt(tempPosition.x);
			tempPosition.y = Mathf.RoundToInt(tempPosition.y);
			tempPosition.z = 0;
			transform.localPosition = tempPosition;
		}
	}

	public void SetTargetToFollow(Transform targetToFollowParam)
	{
		targetToFollow = targetToFollowParam;
		UpdatePositionBasedOnTarget(targetToFollow);
	}

	public void SetupPerfectState()
	{
		normalUiGameObject.SetActive(false);
		perfectUiGameObject.SetActive(true);
		confirmedUiGameObject.SetActive(false);
	}

	void SetupConfirmedState()
	{
		normalUiGameObject.SetActive(false);
		perfectUiGameObject.SetActive(false);
		confirmedUiGameObject.SetActive(true);
	}

	public void DestroyParryIcon()
	{
		Destroy(gameObject);
	}

	public void ConfirmAndDestroyInADelayedTime()
	{
		SetupConfirmedState();
		// Invoke calls the method by its string name, so renaming DelayedDestroy would silently
		// stop the destroy.
		Invoke("DelayedDestroy",1f);
	}

	void DelayedDestroy()
	{
		Destroy(gameObject);
	}




}
