/*
 * Holds hidden wind settings (intensity, tag choice, direction). On Awake it only logs a warning.
 */
using System.Collections.Generic;
using UnityEngine;

public class WindComponent : AbstractHazard
{
	[HideInInspector]
	public float intensity;

	[HideInInspector]
	public int tagMaskIndex;

	[HideInInspector]
	public List<string> tags;

	[HideInInspector]
	public Vector3 direction;

	private void Awake()
	{
		Debug.LogWarning("[WindComponent] This feature is not implemented yet.", this);
	}
}
