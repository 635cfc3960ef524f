/*
 * Shows a money label that floats up from a world point and fades out. PopulateMoneyText sets the
 * text and color and starts the animation. Each Update then projects the stored target position
 * through the UI camera and adds a growing upward offset. The label is destroyed once normalized
 * time passes 1.
 */
using UnityEngine;

public class UIMoneyEarnedComponent : MonoBehaviour
{
	[SerializeField] float startSpeed;
	[SerializeField] float duration;
	[SerializeField] float offSetY;
	
	[SerializeField] UILabel label;

	float time;
	float speedY;
	float brake;
	bool start;

	Color startColor;
	Vector3 targetPosition;
	Vector3 viewportPosition;
	Vector3 worldPostion;
	Camera uicamera;

	Vector3 relativePos; //relative position of coins in UI



	void Update()
	{
		if (start)
		{
			if (time <= 1)
			{
				viewportPosition = uicamera.WorldToViewportPoint(targetPosition);
				viewportPosition.y += offSetY;
				viewportPosition.z = 0;
				worldPostion = uicamera.ViewportToWorldPoint(viewportPosition); 
				
				transform.position = worldPostion + relativePos;

				relativePos = relativePos + (Vector3.up * speedY * Time.deltaTime);
				
				Color c = startColor;
				c.a = Mathf.Lerp(startColor.a, Color.clear.a, time);
				label.color = c;
				// Because brake equals startSpeed, the rise slows linearly to zero at time 1; with
				// startSpeed 2, speed is 1 at time 0.5.
				speedY = startSpeed - (brake * time);
				// Time is normalized, so with a duration of 2 at 60 fps each frame adds about
				// 0.0083 and the label lasts about two seconds.
				time += Time.deltaTime / duration;
			}
			else
			{
				Destroy(gameObject);
			}
		}
	}
	
	public void PopulateMoneyText(string argText , Color argColor,Transform target)
	{
		label.text = argText;
		label.color = argColor;
		StartConfigureMoneyText(target);
	}
	
	void StartConfigureMoneyText(Transform target)
	{
		startColor = label.color;
		targetPosition = target.position;
		uicamera = NGUITools.FindCameraForLayer(gameObject.layer);
		speedY = startSpeed;
		brake = speedY;
		start = true;
	}
}
