/*
 * Reports a player entering and leaving this object's trigger through two callbacks; onFoundPlayer
 * is invoked on every physics step the player stays inside, not just once.
 */
using System;
using UnityEngine;

public class PlayerDetectionComponent : MonoBehaviour
{
	public Action<Transform> onFoundPlayer;
	public Action onPlayerExit;

	void OnTriggerStay(Collider obj)
	{
	    // Only colliders on root objects count, so colliders on the player's child objects raise
	    // nothing.
	    if (obj.transform.parent == null)
	        if (obj.tag == Tags.Player.ToString())
	            if (onFoundPlayer != null)
	                onFoundPlayer(obj.transform.root);
	}

	void OnTriggerExit(Collider obj)
	{
	    if (obj.transform.parent == null)
	        if (obj.tag == Tags.Player.ToString())
	            if (onPlayerExit != null)
	                onPlayerExit();
	}
}
