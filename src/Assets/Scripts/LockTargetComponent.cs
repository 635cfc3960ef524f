/*
 * Shows one of two lock-on markers depending on whether the target is in the player's range, and
 * does nothing unless both markers are assigned.
 */
using UnityEngine;

public class LockTargetComponent : MonoBehaviour {
	[SerializeField]
	private GameObject lockOnOutRange;
	[SerializeField]
	private GameObject lockOnInRange;

	public void ChangeState(bool isOnPlayerRange) {
		if (lockOnInRange != null && lockOnOutRange != null) {
			if (isOnPlayerRange) {
				lockOnInRange.SetActive(true);
				lockOnOutRange.SetActive(false);
			} else {
				lockOnInRange.SetActive(false);
				lockOnOutRange.SetActive(true);
			}
		}
	}
}
