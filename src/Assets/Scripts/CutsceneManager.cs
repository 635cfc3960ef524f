/*
 * Plays a cutscene window and, when the cutscene was started through a scene load, drives loading
 * of the next scene around it. The static StartCutscene stores the cutscene and a load-at-start
 * flag in static fields, changes the game state and loads the "Cutscene" scene, and the instance
 * there reads the flag in Start. A coroutine shows the window. The window's end event starts a
 * fade to black. When the fade ends, the manager either hands off to the scene loader or closes
 * the window, then raises OnCutsceneFinish.
 */
using System;
using System.Collections;
using Ui;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

/// <summary>
/// Responsible for System of cutscene Manager, logic that define a cutscene type and choice callbacks
/// </summary>
public class CutsceneManager : MonoBehaviour
{
	/// <summary>
	/// When true, loading of the next scene starts together with the cutscene and its activation is
	/// held back until the final fade; when false, loading starts only after that fade.
	/// </summary>
	[SerializeField] private bool loadNextSceneDuringCutscene = true;

	public enum CutsceneEnum
	{
		Asano,
		Intro,
		Nightmare1,
		Nightmare0
    }
	
	public Action<CutsceneEnum> OnCutsceneFinish;

	private bool isLoadCutscene;
	private UICutsceneWindow uiCutsceneWindow;

	/// <summary>
	/// Static so that the values set by the static StartCutscene survive the scene load and reach
	/// the new instance.
	/// </summary>
	private static CutsceneEnum currentCutscene;
	private static bool loadAtStart;

	private static CutsceneManager instance;

	#region Properties

	/// <summary>
	/// Gets a reference to the actual instance of the <see cref="CutsceneManager"/>.
	/// </summary>
	public static CutsceneManager Instance
	{
		get { return instance; }
	}

	#endregion

	#region Unity Methods

	private void Awake ()
	{
		if( instance == null )
		{
			instance = this;
		}
		else
		{
			Debug.LogWarning("[CutceneManager] CutsceneManager has multiple instances and it should have only one.", this );
		}
	}

	private void Start()
	{
		if( LoadingSceneManager.Instance != null && loadAtStart)
		{
			isLoadCutscene = true;
			// The flag is cleared once consumed, so a later scene with this manager plays a plain
			// cutscene unless StartCutscene is called statically again.
			loadAtStart = false;
		}
		else
		{
			isLoadCutscene = false;
		}

		if(isLoadCutscene)
		{
			StartCoroutine("ShowCutsceneWindow");

			if(loadNextSceneDuringCutscene)
			{
				StartCoroutine(LoadingSceneManager.Instance.StartLoading(3f, Color.black, false));
				// Holding activation keeps the loaded scene from replacing the cutscene until
				// OnCutsceneFadeInEnd sets this back to true.
				LoadingSceneManager.allowLoadedSceneToActivate = false;
			}
			
		}
	}

	private void OnDestroy ()
	{
		if( instance == this )
		{
			instance = null;
		}

		if( uiCutsceneWindow != null )
		{
			uiCutsceneWindow.OnCutsceneEnd -= OnCutsceneUIEnd;
		}
	}

	#endregion

	#region Public Methods

	public void StartCutscene(CutsceneEnum cutscene)
	{
		currentCutscene = cutscene;
		StartCoroutine("ShowCutsceneWindow");
	}

	public static void StartCutscene(CutsceneEnum cutscene, GameState.STATE nextScene)
	{
		currentCutscene = cutscene;
		loadAtStart = true;
		GameState.changeState(nextScene); 
		SceneManager.LoadScene("Cutscene");
    }

	private IEnumerator ShowCutsceneWindow()
	{
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		yield return new WaitForSeconds(0.1f);

		uiCutsceneWindow = UIManager.Instance.ShowWindow( UIEnumIdentifier.UICutsceneWindow ) as UICutsceneWindow;
		uiCutsceneWindow.StartCutscene( currentCutscene, !loadNextSceneDuringCutscene && isLoadCutscene, isLoadCutscene);
		// Plain assignment replaces any handler set earlier on the window's end event; OnDestroy
		// removes it again.
		uiCutsceneWindow.OnCutsceneEnd = OnCutsceneUIEnd;
	}

	private void OnCutsceneUIEnd()
	{
		UIManager.Instance.StartFade(true, 1.5f, 0, OnCutsceneFadeInEnd, Color.black);

	}

	private void OnCutsceneFadeInEnd()
	{
		// A load cutscene keeps its window up behind the loading screen while the scene switch
		// proceeds; otherwise the window is closed and play stays in the current scene.
		if( isLoadCutscene )
		{

			uiCutsceneWindow.ShowLoadingScreen();


			if( loadNextSceneDuringCutscene )
			{
				LoadingSceneManager.allowLoadedSceneToActivate = true;
			}
			else
			{
				StartCoroutine(LoadingSceneManager.Instance.StartLoading(0.5f, Color.black, true));
			}

			AnalyticsManager.Instance.TrackInitialCodeFlow(14, "14) Load next Scene After Cutscene");
		}
		else
		{
			UIManager.Instance.CloseWindow( UIEnumIdentifier.UICutsceneWindow );
		}

		if(OnCutsceneFinish != null)
		{
			OnCutsceneFinish(currentCutscene);
		}
	}
	#endregion
}
