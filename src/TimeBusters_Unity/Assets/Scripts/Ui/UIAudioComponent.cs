/*
 * Turns off this object's AudioListener in Start when Camera.main finds a main camera, so only one
 * listener stays active.
 */
using UnityEngine;

public class UICameraAudioComponent : MonoBehaviour {

	private AudioListener audioListener;

	private void Awake () {
		audioListener = GetComponent<AudioListener>();
	}

	private void Start() {
		if (Camera.main != null) {
			audioListener.enabled = false;
		}
	}
}
