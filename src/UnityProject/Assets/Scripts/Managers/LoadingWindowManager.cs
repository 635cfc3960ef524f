/*
 * Runs in the loading scene: it shows the loading window, starts LoadingSceneManager's loading
 * coroutine, and copies its progress into the window every frame. The static StartLoadingWindow
 * methods are the entry point from other scenes.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

using Ui;

public class LoadingWindowManager : MonoBehaviour 
{
	private Ui.UILoadingWindow uiLoadingWindow;

	private static LoadingWindowManager instance;
	public static LoadingWindowManager Instance 
	{
		get { return instance; }
	}

	void OnDestroy ()
	{
		if (instance == this)
		{
			instance = null;
		}
	}

    void Awake() 
	{
		if(instance == null)
		{
			instance = this;
		}
		else
		{
			Debug.LogWarning("[LoadingManager] LoadingManager has multiple instances and it should have only one.", this);
		}
	}
    
	void Start () 
	{
		uiLoadingWindow = UIManager.Instance.ShowWindow(UIEnumIdentifier.UILoadingWindow) as UILoadingWindow;
		LoadingSceneManager.allowLoadedSceneToActivate = true;
		StartCoroutine(LoadingSceneManager.Instance.StartLoading(1.5f, Color.white, false));
	}
   
   	void Update () 
	{
		uiLoadingWindow.Percent = LoadingSceneManager.Instance.GetLoadingProgress();
	}

	/// <summary>
	/// SceneManager.LoadScene completes on the next frame, so the state set after the call is
	/// already in place when the loading scene starts.
	/// </summary>
	public static void StartLoadingWindow(GameState.STATE sceneToLoad)
	{
		SceneManager.LoadScene("LoadingScreen",LoadSceneMode.Single);
		GameState.changeState(sceneToLoad);
	}

	/// <summary>
	/// Loads the loading scene without changing GameState.
	/// </summary>
	public static void StartLoadingWindow()
	{
		SceneManager.LoadScene("LoadingScreen",LoadSceneMode.Single);
	}

}
