/*
 * Plays a scripted intro dialogue one phrase at a time through the shared TalkFrameComponent, then
 * fades out and loads the configured next scene. Start subscribes to EasyTouch taps and shows the
 * first phrase at once. Taps are only accepted after the talk frame's tween delay plus duration
 * has passed. Each accepted tap advances id. After the last phrase, stopInteract hides the frame,
 * starts the fade coroutine and latches dialogueFinished, so later taps do nothing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class IntroDialogueController : MonoBehaviour {

	public List <string> phrases;
	/// <summary>
	/// Indexed in step with phrases, so it needs at least as many entries as phrases.
	/// </summary>
	public List <bool> speakers;

	private bool interacting;
	private bool dialogueFinished;
	private bool canInteract;
	private Texture talker;
	private Texture listener;
	/// <summary>
	/// -1 means no phrase is shown yet; the first interact call moves it to 0.
	/// </summary>
	private int id = -1;

	[SerializeField] private TweenOffset tweenOffset;
	[SerializeField] private GameState.STATE nextScene;
	[SerializeField] private TweenAlpha fade;
	
	private IEnumerator Start () {
		EasyTouch.On_SimpleTap += OnSimpleTap;
		startInteract ();
		yield return new WaitForSeconds (TalkFrameComponent.getInstance().tweenFrame.delay + TalkFrameComponent.getInstance().tweenFrame.duration);
		canInteract = true;
	}
	
	private void OnDestroy () {
		EasyTouch.On_SimpleTap -= OnSimpleTap;
	}
	
	private void OnSimpleTap(Gesture gesture) {
		if (canInteract) {
			interact();
		}
	}

	private void startInteract () {
		if (!dialogueFinished && !isInteracting ()) {
			interact();
			TalkFrameComponent.getInstance().show ();
			setInteracting(true);
		}
	}

	private void interact () {
		if (!dialogueFinished) {
			// Example with three phrases: taps move id through 0, 1 and 2; the next tap finds id 2
			// equal to Count - 1 and ends the dialogue instead.
			if (id < phrases.Count - 1) {
				id ++;
				TalkFrameComponent.getInstance ().setSpeaks (phrases [id], speakers [id]);
			} else {
				stopInteract ();
				reset ();
			}
		}
	}

	private void stopInteract () {
		if (!dialogueFinished) {
			TalkFrameComponent.getInstance().hide ();

			// Load next scene.
			StartCoroutine(delayedCallNextScene());

			dialogueFinished = true;
		}
	}

	private void reset () {
		id = -1;
	}

	private void setInteracting (bool inte) {
		interacting = inte;
	}

	private bool isInteracting () {
		return interacting;
	}

	private IEnumerator delayedCallNextScene () {
		fade.PlayReverse();
		// WaitForSeconds uses scaled time; this gives the reversed fade three seconds to play
		// before the loading window starts.
		yield return new WaitForSeconds(3.0f);
		LoadingWindowManager.StartLoadingWindow (nextScene);
	}
}
