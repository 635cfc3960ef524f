/*
 * Runs a timed slideshow. currentTime grows each frame, and when it reaches times[currentID] the
 * next board is shown and the previous one hidden. Once currentID reaches boards.Count, the fade
 * sprite is activated and its alpha climbs. At full alpha the last board and the fade are hidden,
 * the DarkVision sprite looked up in Start is enabled, and complete latches so Update stops
 * working. On Android and iPhone a tap jumps currentTime to the next threshold.
 */
using UnityEngine;
using System.Collections.Generic;

public class IntroStoryBoard : MonoBehaviour {
	public UISprite fadeImage;
	public UISprite darkVision;
	public List <GameObject> boards;
	public List <float> times;
	public float currentTime;
	public int currentID;
	public bool complete;

	private void Start () {
		darkVision = GameObject.Find ("DarkVision").GetComponent <UISprite> ();
		darkVision.gameObject.SetActive (false);
	}

	private void callFade () {
		if (!fadeImage.gameObject.activeInHierarchy) {
			fadeImage.gameObject.SetActive (true);
		}
	}
	
	private void Update () {
		if (!complete) {
			currentTime += Time.deltaTime;

			// times needs one more entry than boards: the extra threshold is the one that triggers
			// the fade.
			if (currentID < times.Count && currentTime >= times[currentID]) {
				if (currentID > 0 && currentID < boards.Count) {
					boards[currentID].SetActive(true);
					boards[currentID - 1].SetActive (false);
				} else if (currentID == boards.Count) {
					callFade ();
				} else {
					boards[currentID].SetActive(true);
				}

				currentID ++;
			}

			if (fadeImage.gameObject.activeInHierarchy) {
				// Alpha rises by 0.9 per second, so going from 0 to full opacity takes about 1.1
				// seconds.
				fadeImage.color = new Color (fadeImage.color.r, fadeImage.color.g, fadeImage.color.b, fadeImage.color.a + 0.9f * Time.deltaTime); 
			}

			if (fadeImage.color.a >= 1.0f) {
				boards[boards.Count - 1].SetActive (false);
				fadeImage.gameObject.SetActive (false);
				darkVision.gameObject.SetActive (true);
				complete = true;
			}

			// Skip to the next board if the user touches the screen on mobile.
			if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer) {
				if (Input.GetMouseButtonDown (0) && currentID <= times.Count - 1) {
					currentTime = times [currentID];
				}
			}
		}
	}

	private void next (UISprite board) {
	}

	public bool isComplete () {
		return complete;
	}
}
