/*
 * Tilts the assigned slash transform by setting its local X euler angle to plus or minus
 * angleToIncline (45 by default) while keeping Y and Z. It logs an error when no transform is
 * assigned.
 */
using UnityEngine;

public class DiagonalSlashParticleEffect : MonoBehaviour 
{
	[SerializeField] private Transform slashTransformToRotate;
	[SerializeField] private float angleToIncline = 45f;

	public void RotateDiagonal(bool right)
	{
		if(slashTransformToRotate != null)
		{
			// Euler angles are edited on a copy and written back, since changing the returned
			// value alone would not move the transform.
			Vector3 tempEulerAngles = slashTransformToRotate.localEulerAngles;
			if(right)
			{
				tempEulerAngles.x = angleToIncline;
			}
			else
			{
				tempEulerAngles.x = -angleToIncline;
			}
			slashTransformToRotate.localEulerAngles = tempEulerAngles;
		}
		else
		{
			Debug.LogError("[DiagonalSlashParticleEffect] slashTransformToRotate is null!", this);
		}
	}
}
