/*
 * Opens the pause window when the HUD's pause button is pressed, freezes time while it is up, and
 * handles the resume, restart, main-menu, help and volume buttons. Master volume lives in
 * currentMasterVolume and is saved and restored through PersistenceManager's save and load
 * callbacks. Restart and main-menu first ask ForfeitManager for forfeit data. If the data is empty
 * they leave at once; otherwise they show the forfeit window and act on its bool response. Every
 * exit path calls ClosePauseWindow, which resumes time and clears the window's button callbacks.
 */
using UnityEngine;

using Ui;

public class PauseManager : MonoBehaviour 
{
	private static PauseManager instance;
	public static PauseManager Instance
    {
        get { return instance; }
        set { instance = value; }
    }

	private Ui.UIPauseWindow uiPauseWindow;

    private float currentMasterVolume;
	
	/// <summary>
	/// Requires PersistenceManager.Instance to be set already; otherwise these subscriptions throw.
	/// </summary>
	void Awake() 
	{
        PersistenceManager.Instance.OnStateDataLoaded += OnStateDataLoaded;
		PersistenceManager.Instance.OnWillSaveStateData += OnWillSaveStateData;
    }
	
	void Start()
	{
		HudManager.Instance.OnPauseButtonClick += ShowPauseWindow;
	}

	private void OnWillSaveStateData(PersistenceStateData data)
	{
        data.CurrentMasterVolumeValue = currentMasterVolume;
    }

    /// <summary>
    /// Applies the loaded volume to the AudioListener straight away, so loading a save changes
    /// loudness even before the pause window is opened.
    /// </summary>
    private void OnStateDataLoaded(PersistenceStateData data)
    {
        currentMasterVolume = data.CurrentMasterVolumeValue;
        AudioListener.volume = currentMasterVolume;
    }
	
	/// <summary>
	/// The window is fetched on each open. Callbacks are assigned with =, so repeated opens replace
	/// them instead of stacking. The stored volume is passed into the window and time is paused
	/// last.
	/// </summary>
	private void ShowPauseWindow()
	{
		uiPauseWindow = UIManager.Instance.ShowWindow(Ui.UIEnumIdentifier.UIPauseWindow) as Ui.UIPauseWindow;
        
        uiPauseWindow.OnOutsideButtonMainMenuClick = PauseMainMenuClickAction;
        uiPauseWindow.OnOutsideButtonRestartClick = PauseRestartClickAction;
        uiPauseWindow.OnOutsideButtonResumeClick = PauseResumeClickAction;
        uiPauseWindow.OnOutsideButtonHelpClick = PauseHelpClickAction;
        uiPauseWindow.SetCurrentMasterVolume(currentMasterVolume);
        uiPauseWindow.OnOutsideMasterVolumeChange = OnMasterVolumeChange;

        TimeScaleManager.Instance.Pause(true);
	}

    /// <summary>
    /// Applied live, and stored so the next save writes it.
    /// </summary>
    private void OnMasterVolumeChange(float volume)
    {
        AudioListener.volume = volume;
        currentMasterVolume = volume;
    }

    /// <summary>
    /// Resumes time before closing the window. The window reference itself is kept after closing.
    /// </summary>
    private void ClosePauseWindow()
	{
        TimeScaleManager.Instance.Pause(false);

        UIManager.Instance.CloseWindow(Ui.UIEnumIdentifier.UIPauseWindow);

        uiPauseWindow.OnOutsideButtonMainMenuClick = null;
        uiPauseWindow.OnOutsideButtonRestartClick = null;
        uiPauseWindow.OnOutsideButtonResumeClick = null;
        uiPauseWindow.OnOutsideButtonHelpClick = null;
		
	}

    private void PauseResumeClickAction()
    {
        ClosePauseWindow();
    }

    /// <summary>
    /// With empty forfeit data the loading screen is started without changing GameState. With
    /// non-empty data nothing happens until the forfeit window answers.
    /// </summary>
    private void PauseRestartClickAction()
    {
        ForfeitManager.ForfeitDataStruct forfeitData = ForfeitManager.Instance.GenerateForfeitData();
        
        if(forfeitData.isEmpty)
        {
            ClosePauseWindow();
            LoadingWindowManager.StartLoadingWindow();
            ForfeitManager.Instance.CloseForfeitWindow();
            if(AnalyticsManager.Instance != null) {
				AnalyticsManager.Instance.PlayerAbandonedLevel(AnalyticsManager.AbandonedLevelReasonEnum.Restart);
			}
        }
        else
        {
            ForfeitManager.Instance.ShowForfeitWindow(forfeitData);
            ForfeitManager.Instance.OnForfeitPopUpResponse += OnForfeitRestartResponseRecive;
        }
    }
    
    /// <summary>
    /// On confirm, the saved state is reloaded before the loading screen, so every load subscriber
    /// returns to the file's data. On decline, both windows close and play resumes. Both branches
    /// unsubscribe so the next forfeit answer is not handled here again.
    /// </summary>
    private void OnForfeitRestartResponseRecive(bool confirme)
	{
		if(confirme)
		{
            ClosePauseWindow();
            PersistenceManager.Instance.LoadStateData();
            LoadingWindowManager.StartLoadingWindow();
			ForfeitManager.Instance.CloseForfeitWindow();
			ForfeitManager.Instance.OnForfeitPopUpResponse -= OnForfeitRestartResponseRecive;
			if(AnalyticsManager.Instance != null) {
				AnalyticsManager.Instance.PlayerAbandonedLevel(AnalyticsManager.AbandonedLevelReasonEnum.Restart);
			}
        }
        else
        {
            ClosePauseWindow();
            ForfeitManager.Instance.CloseForfeitWindow();
			ForfeitManager.Instance.OnForfeitPopUpResponse -= OnForfeitRestartResponseRecive;
		}
	}
    
    /// <summary>
    /// Same flow as restart, but the target state is Menu and analytics are reported before the
    /// loading screen starts.
    /// </summary>
    private void PauseMainMenuClickAction()
	{
        ForfeitManager.ForfeitDataStruct forfeitData = ForfeitManager.Instance.GenerateForfeitData();
        
        if(forfeitData.isEmpty)
		{
			if(AnalyticsManager.Instance != null) {
				AnalyticsManager.Instance.PlayerAbandonedLevel(AnalyticsManager.AbandonedLevelReasonEnum.MainMenu);
			}
            LoadingWindowManager.StartLoadingWindow(GameState.STATE.Menu);
            ClosePauseWindow();
            ForfeitManager.Instance.CloseForfeitWindow();
            ForfeitManager.Instance.OnForfeitPopUpResponse -= OnForfeitMainMenuResponseRecive;
        }
        else
        {
            ForfeitManager.Instance.ShowForfeitWindow(forfeitData);
            ForfeitManager.Instance.OnForfeitPopUpResponse += OnForfeitMainMenuResponseRecive;
        }
	}
    
	private void OnForfeitMainMenuResponseRecive(bool confirme)
	{
        if(confirme)
		{
            ClosePauseWindow();
            PersistenceManager.Instance.LoadStateData();
			if(AnalyticsManager.Instance != null) {
				AnalyticsManager.Instance.PlayerAbandonedLevel(AnalyticsManager.AbandonedLevelReasonEnum.MainMenu);
			}
            LoadingWindowManager.StartLoadingWindow(GameState.STATE.Menu);
            ForfeitManager.Instance.CloseForfeitWindow();
            ForfeitManager.Instance.OnForfeitPopUpResponse -= OnForfeitMainMenuResponseRecive;
        }
        else
        {
            ClosePauseWindow();
            ForfeitManager.Instance.CloseForfeitWindow();
            ForfeitManager.Instance.OnForfeitPopUpResponse -= OnForfeitMainMenuResponseRecive;
		}
	}
    
	/// <summary>
	/// Shows the help tutorial and then closes the pause window, which also resumes time.
	/// </summary>
	private void PauseHelpClickAction()
	{
		TutorialManager.Instance.ShowHelpTutorial();
		ClosePauseWindow();
	}
}
