/*
 * Loads the scene named by GameState.state asynchronously and holds activation for a fade
 * hand-off: StartLoading waits delayTime and for fadeOutDone, then starts the load, and Update
 * calls OnFadeInDone once, after allowLoadedSceneToActivate is set and progress passes 0.89.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadingSceneManager : MonoBehaviour {
	private AsyncOperation asyncOperation;
	private static LoadingSceneManager instance;

	public static Color loadFadeColor = Color.black;
	public static bool allowLoadedSceneToActivate = false;

	private bool fadeInAuthorized = false;
	private bool fadeOutDone;

	public static LoadingSceneManager Instance {
		get {
			return instance;
		}
	}

	void Awake ()
	{
		if (instance == null) {
			instance = this;
		} else {
			Debug.LogWarning ("[LoadingSceneManager] LoadingSceneManager has multiple instances and it should have only one.", this);
		}
			
		fadeInAuthorized = false;
		fadeOutDone = true;
	}

	void OnDestroy()
	{
		if (instance == this) {
			instance = null;
		}
	}

	void Update() {
		// With activation held, an async load stops near 0.9, so above 0.89 the scene is loaded
		// and waiting; fadeInAuthorized, reset only in Awake, makes this fire once.
		if (allowLoadedSceneToActivate && asyncOperation != null && asyncOperation.progress > 0.89f && fadeOutDone && !fadeInAuthorized) {
			fadeInAuthorized = true;
			OnFadeInDone ();
		}
	}

	public IEnumerator StartLoading (float delayTime, Color initialScreenColor, bool allowSceneAutoActivation) {
		loadFadeColor = initialScreenColor;

		fadeOutDone = false;
		OnFadeOutDone ();

		yield return new WaitForSeconds (delayTime);

		while (!fadeOutDone) {
			yield return new WaitForEndOfFrame ();
		}

		Application.backgroundLoadingPriority = ThreadPriority.Low;

		// The scene name is the text of GameState.state, so it must match a scene in the build.
		asyncOperation = SceneManager.LoadSceneAsync (GameState.state.ToString (), LoadSceneMode.Single);
		// True lets the scene switch as soon as it is loaded; false holds it until OnFadeInDone.
		asyncOperation.allowSceneActivation = allowSceneAutoActivation;

		Application.backgroundLoadingPriority = ThreadPriority.Low;
	}

	/// <summary>
	/// False before any load has started.
	/// </summary>
	public bool IsLoading() {
		return (asyncOperation != null && !asyncOperation.isDone);
	}

	public void OnFadeOutDone() {
		fadeOutDone = true;

	}

	/// <summary>
	/// Needs StartLoading to have created asyncOperation first.
	/// </summary>
	public void OnFadeInDone() {
		asyncOperation.allowSceneActivation = true;
	}

	public float GetLoadingProgress() {
		if (asyncOperation != null) {
			return asyncOperation.progress;
		} else {
			return 0f;
		}
	}
}
