using UnityEngine;

public static class CameraExtension
{
	/// <summary>
	/// Converts the point to normalized viewport point.
	/// See http://forum.unity3d.com/threads/191615/ for details.
	/// </summary>
	/// <returns>The to normalized viewport point.</returns>
	/// <param name="camera">Camera. For example Camera.main</param>
	/// <param name="point">Point in world space</param>
	public static Vector3 WorldToNormalizedViewportPoint(this Camera camera, Vector3 point)
	{
		point = camera.WorldToViewportPoint(point);
		
		// there seems to be a flaw in the calculation.
		// the normalization is too much
		// 0.95f == camera.nearClipPlane / camera.farClipPlane
		
		if (camera.orthographic)
		{
			point.z = 2f * (point.z - camera.nearClipPlane) / (camera.farClipPlane - camera.nearClipPlane) - 1f;
		}
		else
		{
			// With near 1 and far 3: z=1 gives 2 - 3 = -1, and z=3 gives 2 - 1 = 1. Depth 0
			// divides by zero.
			point.z = (camera.farClipPlane + camera.nearClipPlane) / (camera.farClipPlane - camera.nearClipPlane) + 1f / point.z * (-2f * camera.farClipPlane * camera.nearClipPlane / (camera.farClipPlane - camera.nearClipPlane));
		}
		
		return point;
	}
	
	/// <summary>
	/// Converts the normalized viewport point to the world point, the inverse operation of "WorldToNormalizedViewportPoint"
	/// </summary>
	/// <returns>The to world point.</returns>
	/// <param name="camera">Camera.</param>
	/// <param name="point">Normalized viewport space</param>
	public static Vector3 NormalizedViewportToWorldPoint(this Camera camera, Vector3 point)
	{
		// Inverse of WorldToNormalizedViewportPoint. Depth -1 maps back to the near plane and 1 to
		// the far plane.
		if (camera.orthographic)
		{
			point.z = (point.z + 1f) * (camera.farClipPlane - camera.nearClipPlane) * 0.5f + camera.nearClipPlane;
		}
		else
		{
			// With near 1 and far 3, an input of -1 gives -3 / -3 = 1, the near distance.
			point.z = -2f * camera.farClipPlane * camera.nearClipPlane / (camera.farClipPlane - camera.nearClipPlane) / (point.z - (camera.farClipPlane + camera.nearClipPlane) / (camera.farClipPlane - camera.nearClipPlane));
		}
		
		return camera.ViewportToWorldPoint(point);
	}
}
