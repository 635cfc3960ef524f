/*
 * Runs the main menu. On Start it replaces a save older than the current version, shows the main
 * menu window, and leaves only New Game or only Continue usable depending on whether the save is
 * the default one. Button callbacks start play paths that delete or keep the save and switch
 * scenes through LoadingWindowManager or SceneManager. A first-launch Facebook sign-in prompt ends
 * in AnalyticsManager.TriggerDefaultEvents when the player declines, when login succeeds or is
 * cancelled, or when no prompt is needed.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

using Ui;
using DeltaDNA;

public class MenuSceneManager : MonoBehaviour
{
    private Ui.UIMainMenuWindow uiMainMenuWindow;
	private UIOptionsWindow uiOptionsWindow;
	
	/// <summary>
	/// Read with a default of 1, so a missing key counts as a first run. Nothing in this class
	/// writes it.
	/// </summary>
	private static readonly string PF_KEY_FIRST_RUN = "DDSDK_FIRST_RUN";

	/// <summary>
	/// Both the menu and the analytics SDK upload run only when a UIManager exists.
	/// </summary>
	void Start ()
	{
        if (UIManager.Instance != null)
        {
            ShowMainMenuWindow();
			Singleton<DDNA>.Instance.Upload();
		}
	}

    private void ShowMainMenuWindow() 
	{
		// For example, a save loaded at version 0 against a current version of 1 is deleted.
		// Reloading then writes the default asset and sends fresh data to every load subscriber.
		if(PersistenceManager.Instance.LoadedStateDataVersion < PersistenceManager.STATE_DATA_VERSION) 
		{
			PersistenceManager.DeleteStateData();
			PersistenceManager.Instance.LoadStateData();
		}
		
		AnalyticsManager.Instance.TrackInitialCodeFlow(7, "7) MenuSceneManager Start, showing the menu UI.");
        
		uiMainMenuWindow = UIManager.Instance.ShowWindow(Ui.UIEnumIdentifier.UIMainMenuWindow) as Ui.UIMainMenuWindow;

        // A default save allows only New Game. A real save allows only Continue, and a new game is
        // then started from the options window.
        if (PersistenceManager.Instance.IsDefaultStateData())
        {
            uiMainMenuWindow.DisableContinueButton();
        }
        else
        {
            uiMainMenuWindow.DisableNewGameButton();
        }

        uiMainMenuWindow.SetVersion(VersionController.Instance.BundleVersion, VersionController.Instance.BundleIdentifierIsBeta(), VersionController.Instance.Date);
		
		uiMainMenuWindow.ChangeFacebookButton(FacebookIntegrationManager.Instance.IsLoggedIn());
		
		uiMainMenuWindow.OnOutsideButtonContinueClick = ContinueGame;
        uiMainMenuWindow.OnOutsideButtonNewGameClick = CreateNewGame;
        uiMainMenuWindow.OnOutsideButtonGodNewGameClick = GodNewGame;
        uiMainMenuWindow.OnOutsideButtonArenaClick = Arena;
        uiMainMenuWindow.OnOutsideButtonCutscenesClick = OnCutscenesClick;
		uiMainMenuWindow.OnOutsideButtonOptionsClick = OnOptionsClick;
		uiMainMenuWindow.OnFacebookButtonClick = OnFacebookButtonClick;
		
		FirstFacebookLogin();
    }
	
	/// <summary>
	/// Removing a handler that was never added is harmless in C#. The prompt appears only if the
	/// Facebook manager exists, the first-run flag is above zero, the SDK is initialised and no one
	/// is logged in.
	/// </summary>
	private void FirstFacebookLogin()
	{
		PersistenceManager.Instance.OnStateDataLoadFinish -= FirstFacebookLogin;
		
		if(FacebookIntegrationManager.Instance != null && PlayerPrefs.GetInt(PF_KEY_FIRST_RUN, 1) > 0 && Facebook.Unity.FB.IsInitialized && !Facebook.Unity.FB.IsLoggedIn)
		{
			uiMainMenuWindow.ShowFacebookSignInWindow();
			uiMainMenuWindow.OnOutsideFBSignInYesButtonClick += OnOutsideFbSignInYesButtonClick;
			uiMainMenuWindow.OnOutsideFBSignInNoButtonClick += OnOutsideFbSignInNoButtonClick;
		}
		else
		{
			AnalyticsManager.Instance.TriggerDefaultEvents();
		}
	}
	
	private void OnOutsideFbSignInYesButtonClick()
	{
		uiMainMenuWindow.CloseFacebookSignInWindow();
		uiMainMenuWindow.OnOutsideFBSignInYesButtonClick -= OnOutsideFbSignInYesButtonClick;
		uiMainMenuWindow.OnOutsideFBSignInNoButtonClick -= OnOutsideFbSignInNoButtonClick;
		
		// Checks the same conditions again, since they may have changed while the prompt was open.
		if(FacebookIntegrationManager.Instance != null && PlayerPrefs.GetInt(PF_KEY_FIRST_RUN, 1) > 0 && Facebook.Unity.FB.IsInitialized && !Facebook.Unity.FB.IsLoggedIn)
		{
			FacebookIntegrationManager.Instance.OnFacebookLogin += OnFirstFacebookLogin;
			FacebookIntegrationManager.Instance.OnFacebookLoginCancelled += OnFirstFacebookLoginCancelled;
			FacebookIntegrationManager.Instance.Login();
		}
		else
		{
			AnalyticsManager.Instance.TriggerDefaultEvents();
		}
	}
	
	private void OnOutsideFbSignInNoButtonClick()
	{
		uiMainMenuWindow.CloseFacebookSignInWindow();
		uiMainMenuWindow.OnOutsideFBSignInYesButtonClick -= OnOutsideFbSignInYesButtonClick;
		uiMainMenuWindow.OnOutsideFBSignInNoButtonClick -= OnOutsideFbSignInNoButtonClick;
		
		AnalyticsManager.Instance.TriggerDefaultEvents();
	}
	
	/// <summary>
	/// Cancel and success both remove the two handlers, so neither fires for a later login.
	/// </summary>
	private void OnFirstFacebookLoginCancelled()
	{
		FacebookIntegrationManager.Instance.OnFacebookLogin -= OnFirstFacebookLogin;
		FacebookIntegrationManager.Instance.OnFacebookLoginCancelled -= OnFirstFacebookLoginCancelled;

		AnalyticsManager.Instance.TriggerDefaultEvents();
	}
	
	private void OnFirstFacebookLogin() 
	{
		FacebookIntegrationManager.Instance.OnFacebookLogin -= OnFirstFacebookLogin;
		FacebookIntegrationManager.Instance.OnFacebookLoginCancelled -= OnFirstFacebookLoginCancelled;

		AnalyticsManager.Instance.TriggerDefaultEvents();
	}
	
	/// <summary>
	/// Logging in updates the button in OnFacebookLogin. Logging out updates it immediately.
	/// </summary>
	private void OnFacebookButtonClick()
	{
		if(!FacebookIntegrationManager.Instance.IsLoggedIn())
		{
			FacebookIntegrationManager.Instance.Login();
			FacebookIntegrationManager.Instance.OnFacebookLogin += OnFacebookLogin;
			FacebookIntegrationManager.Instance.OnFacebookLoginCancelled += OnFacebookLoginCancelled;
		}
		else
		{
			FacebookIntegrationManager.Instance.Logout();
			uiMainMenuWindow.ChangeFacebookButton(false);
		}
	}
	
	private void OnFacebookLogin() 
	{
		uiMainMenuWindow.ChangeFacebookButton(FacebookIntegrationManager.Instance.IsLoggedIn());
		FacebookIntegrationManager.Instance.OnFacebookLogin -= OnFacebookLogin;
		FacebookIntegrationManager.Instance.OnFacebookLoginCancelled -= OnFacebookLoginCancelled;

	}
	
	private void OnFacebookLoginCancelled() 
	{
		FacebookIntegrationManager.Instance.OnFacebookLoginCancelled -= OnFacebookLoginCancelled;
		FacebookIntegrationManager.Instance.OnFacebookLogin -= OnFacebookLogin;
	}
	
	/// <summary>
	/// Subscriptions made here are removed in OptionsWillClose. The Facebook button is refreshed on
	/// close in case login changed inside options.
	/// </summary>
	private void OnOptionsClick() 
	{
		uiOptionsWindow = UIManager.Instance.ShowWindow(Ui.UIEnumIdentifier.UIOptionsWindow) as UIOptionsWindow;
		
		uiOptionsWindow.ChangeFacebookButton(FacebookIntegrationManager.Instance.IsLoggedIn());
		
		uiOptionsWindow.OnOutsideNewGameClick += CreateNewGame;
		uiOptionsWindow.OnOutsideCloseClick += OptionsWillClose;
	}
	
	private void OptionsWillClose()
	{
		uiOptionsWindow.OnOutsideNewGameClick -= CreateNewGame;
		uiOptionsWindow.OnOutsideCloseClick -= OptionsWillClose;
		
		UIManager.Instance.CloseWindow(Ui.UIEnumIdentifier.UIOptionsWindow);
		
		uiMainMenuWindow.ChangeFacebookButton(FacebookIntegrationManager.Instance.IsLoggedIn());
	}
	
	/// <summary>
	/// Deletes the save only if it is not the default, then starts the loading screen aimed at the
	/// opening cutscene.
	/// </summary>
	public void CreateNewGame()
    {
		AnalyticsManager.Instance.TrackInitialCodeFlow(11, "11) MenuSceneManager, new game getting started! Going to Load Cutscene.");

        DisableButtons();
        if (!PersistenceManager.Instance.IsDefaultStateData())
        {
            PersistenceManager.DeleteStateData();
        }

        LoadingWindowManager.StartLoadingWindow(GameState.STATE.Cutscene_1_Opening);

    }

    /// <summary>
    /// Sets the god flag before loading, so LoadAndCreatePersistenceData writes the god asset and
    /// clears the flag. The world map then loads without the loading screen.
    /// </summary>
    public void GodNewGame()
    {
        DisableButtons();
        PersistenceManager.Instance.UseGodStateData = true;
        PersistenceManager.DeleteStateData();
        PersistenceManager.Instance.LoadStateData();
        WorldMapManager.Instance.LoadWorldMapScene();
    }

    public void ContinueGame()
	{
		AnalyticsManager.Instance.TrackInitialCodeFlow(21, "21) MenuSceneManager, On to continue game. About to Load World Map scene.");

        DisableButtons();
		if(AnalyticsManager.Instance != null) 
		{
			AnalyticsManager.Instance.MenuContinueGame();
		}
        LoadingWindowManager.StartLoadingWindow(GameState.STATE.Level_A_AkoCastle);
    }

    /// <summary>
    /// Deletes the save and loads the scene named after the Ako_Dojo enum value directly.
    /// </summary>
    public void Arena()
    {
        DisableButtons();
        PersistenceManager.DeleteStateData();
        GameState.changeState(GameState.STATE.Ako_Dojo);
        SceneManager.LoadScene(GameState.STATE.Ako_Dojo.ToString(), LoadSceneMode.Single);
    }
    /// <summary>
    /// Clears only the four play-start callbacks, so further clicks on them do nothing while the
    /// scene changes. Cutscene, options and Facebook callbacks stay active.
    /// </summary>
    public void DisableButtons()
    {
        if (uiMainMenuWindow != null)
        {
            uiMainMenuWindow.OnOutsideButtonContinueClick = null;
            uiMainMenuWindow.OnOutsideButtonNewGameClick = null;
            uiMainMenuWindow.OnOutsideButtonGodNewGameClick = null;
            uiMainMenuWindow.OnOutsideButtonArenaClick = null;
        }
    }

    private void OnCutscenesClick()
    {
        ShowCutscenes();
    }

    private void ShowCutscenes() 
	{
        uiMainMenuWindow.ShowCutscenes();
    }
}
