/*
 * Shows the splash window on start, and once its animation reports done or a four-second safety
 * timer runs out, moves on to the Menu scene or to the OBB downloader. Both triggers lead into
 * SplashAnimationDone, whose flag makes the hand-off happen just once.
 */
using Ui;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SplashScreenManager : MonoBehaviour
{
	//----------------------------------------------------
	// Consts
	private const float MAX_TIME_ON_SPLASH_WINDOW = 4f;			//Used as a safety, in case the splash animation gets lost

	//----------------------------------------------------
	// Private Variables
    private BushidoObbDownloader bushidoObbDownloader;
	private UISplashWindow uiSplashWindow;

	private float totalTimerOnSplashWindow;
	private bool safetyTimerOnSplashDone;
	private bool splashAnimationHandled;

	//----------------------------------------------------
	// Unity methods
	void Start()
	{
        bushidoObbDownloader = GetComponent<BushidoObbDownloader>();
		totalTimerOnSplashWindow = 0;
		uiSplashWindow = (UIManager.Instance.ShowWindow(UIEnumIdentifier.UISplashWindow) as UISplashWindow);
		// The window calls this back when its animation ends; the timer in Update covers the case
		// where it never does.
		uiSplashWindow.OnAnimationDone = SplashAnimationDone;
	}

	void Update()
	{
		if (!safetyTimerOnSplashDone)
		{
			totalTimerOnSplashWindow += Time.deltaTime;
            // Time is summed from frame deltas, so the timeout fires on the first frame past 4
            // seconds of accumulated time.
            if(totalTimerOnSplashWindow > MAX_TIME_ON_SPLASH_WINDOW)
			{
				safetyTimerOnSplashDone = true;
				Debug.Log("[SplashScreenManager] Splash Screen TIME OUT! Skipping to Menu Scene at time " + Time.time, this);
				AnalyticsManager.Instance.TrackInitialCodeFlow(500, "X) Splash Screen TIME OUT. Consider it done.");
				SplashAnimationDone();
			}
		}
	}


	//----------------------------------------------------
	// Private methods
	private void SplashAnimationDone()
	{
		// Guards against running twice if the callback and the timeout both fire; setting
		// safetyTimerOnSplashDone also stops Update counting.
		if (splashAnimationHandled)
			return;
		splashAnimationHandled = true;
		safetyTimerOnSplashDone = true;
		Debug.Log("[SplashScreenManager] Splash Animation done at time " + Time.time, this);
		AnalyticsManager.Instance.TrackInitialCodeFlow(2, "2) Splash Animation Done, let's load Menu scene.");
        if (!bushidoObbDownloader.NeedToDownloadObb())
        {
            GameState.state = GameState.STATE.Menu;
            // The scene name is the enum value's name, so a scene named Menu must be in the build.
            SceneManager.LoadScene(GameState.state.ToString());
        }
        else
        {
            AnalyticsManager.Instance.TrackInitialCodeFlow(100, "100) Need download of OBB file, running the OBB downloader.");
            bushidoObbDownloader.Run();
        }

	}
}
