/*
 * Drives an options window in which the cutscene and credits sub-screens take the place of the
 * general options and social icons, and hands the close, new-game and social-login actions on to
 * others. Initialize and Close hide the window: they disable interaction, set the panel alpha to
 * zero and deactivate it. Show undoes those steps in reverse order. Opening a sub-screen changes
 * the header text, shows that sub-screen and its own close button, and hides the main close
 * button, the general options and the social icons; the matching close handler restores those same
 * five objects. A new game takes two clicks: a data-loss warning, then a confirmation that logs an
 * analytics event and invokes OnOutsideNewGameClick.
 */
using UnityEngine;
using System;

public class UIOptionsWindow : Ui.UIBaseWindow
{
    #region Serialize
    [SerializeField]
    private UILabel optionsDynamicLabel;
    [SerializeField]
    private UIButton closeOptionsWindowsButton;
    [SerializeField]
    private UIButton watchCutscenesButton;
    [SerializeField]
    private UIButton closeCutscenesWindowButton;
    [SerializeField]
    private UIButton openCreditsButton;
    [SerializeField]
    private UIButton closeCreditsWindowButton;
    [SerializeField]
    private UIButton facebookConnectionButton;
    [SerializeField]
    private UILabel facebookConnectionDynamicLabel;
    [SerializeField]
    private UIButton newGameButton;
    [SerializeField]
    private GameObject generalOptionsContainer;
    [SerializeField]
    private GameObject socialMediaIconsContainer;
    [SerializeField]
    private GameObject cutsceneContainer;
    [SerializeField]
    private GameObject creditsContainer;
    #region New Game save data loss warning
    [Header("New Game save data loss warning")]
    [SerializeField]
    private GameObject containerDataLossNotification;
    [SerializeField]
    private UIButton confirmNewGameButton;
    [SerializeField]
    private UIButton cancelNewGameButton;
    #endregion
    #region Social media icon
    [Header("Social media icon")]
    [SerializeField]
    private UIButton facebookIconButton;
    [SerializeField]
    private UIButton twitterIconButton;
    [SerializeField]
    private UIButton youtubeIconButton;
    #endregion
    #region Privacy Policy
    [Header("Privacy Policy")]
    [SerializeField]
    private UIButton privacyPolicyButton;
    [SerializeField]
    private GameObject privacyContainer;
    [SerializeField]
    private UIButton closeprivacyPolicyButton;
    #endregion
    #endregion

    #region Delegates
    /// <summary>
    /// The owner of this window sets these delegates. Each is null-checked before it is invoked, so
    /// if one is left unset its button does nothing.
    /// </summary>
    public Action OnOutsideNewGameClick;
    public Action OnOutsideCloseClick;
    #endregion

    public override void Initialize()
    {
        DisableInteraction();
        Panel.alpha = 0f;
        Deactivate();
    }

    public override void Show()
    {
        Activate();
        Panel.alpha = 1f;
        EnableInteraction();
    }

    public override void Close()
    {
        DisableInteraction();
        Panel.alpha = 0f;
        Deactivate();
    }

    /// <summary>
    /// Only the label text changes. The same button handles both connect and disconnect, and
    /// ButtonFacebookConnectionOnClick picks between them by asking the manager for the login
    /// state.
    /// </summary>
    public void ChangeFacebookButton(bool isConnected)
    {
        if (isConnected)
        {
            facebookConnectionDynamicLabel.text = "Disconnect from Facebook";
        }
        else
        {
            facebookConnectionDynamicLabel.text = "Connect with Facebook";
        }
    }

    /// <summary>
    /// Passes the close request to the subscriber; this handler does not hide the window itself.
    /// </summary>
    public void ButtonCloseOptionsWindowOnClick()
    {
        if (OnOutsideCloseClick != null)
        {
            OnOutsideCloseClick();
        }
    }

    //Show Cutscene
    public void ButtonWatchCutscenesOnClick()
    {
        // ButtonCloseCutscenesWindowOnClick toggles back every object set here, so any object
        // added to one list needs the same change in the other.
        optionsDynamicLabel.text = "Cutscenes";
        cutsceneContainer.SetActive(true);
        closeCutscenesWindowButton.gameObject.SetActive(true);
        closeOptionsWindowsButton.gameObject.SetActive(false);
        generalOptionsContainer.SetActive(false);
        socialMediaIconsContainer.SetActive(false);
    }

    public void ButtonCloseCutscenesWindowOnClick()
    {
        optionsDynamicLabel.text = "Options";
        cutsceneContainer.SetActive(false);
        closeCutscenesWindowButton.gameObject.SetActive(false);
        closeOptionsWindowsButton.gameObject.SetActive(true);
        generalOptionsContainer.SetActive(true);
        socialMediaIconsContainer.SetActive(true);
    }

    //Show Privacy Policy
    public void ButtonGoToPrivacyPolicyPageOnClick()
    {
        Application.OpenURL("http://www.gamestudio.example/game_privacy.html");
    }

    //Restart New GAME from scratch
    public void ButtonNewGameOnClick()
    {
        // Only shows the warning. Nothing happens until ButtonNewGameConfirmation runs, and
        // ButtonNewGameCancelOnClick just hides the warning again.
        containerDataLossNotification.SetActive(true);
    }

    public void ButtonNewGameConfirmation()
    {
        // Logs step 10 of the initial code flow before the new-game delegate runs.
        AnalyticsManager.Instance.TrackInitialCodeFlow(10, "10) Button of New Game on MAIN MENU Clicked.");
        StartNewGameExecution();
    }

    /// <summary>
    /// Lets the new-game request be raised without the analytics event that
    /// ButtonNewGameConfirmation records.
    /// </summary>
    public void StartNewGameExecution()
    {
        if (OnOutsideNewGameClick != null)
        {
            OnOutsideNewGameClick();
        }
    }

    public void ButtonNewGameCancelOnClick()
    {
        containerDataLossNotification.SetActive(false);
    }

    //Show Credits
    public void ButtonOpenCreditsOnClick()
    {
        // The same swap as the cutscene screen, using creditsContainer and its own close button;
        // ButtonCloseCreditsOnClick undoes it.
        optionsDynamicLabel.text = "Credits";
        creditsContainer.SetActive(true);
        closeCreditsWindowButton.gameObject.SetActive(true);
        closeOptionsWindowsButton.gameObject.SetActive(false);
        generalOptionsContainer.SetActive(false);
        socialMediaIconsContainer.SetActive(false);
    }

    public void ButtonCloseCreditsOnClick()
    {
        optionsDynamicLabel.text = "Options";
        creditsContainer.SetActive(false);
        closeCreditsWindowButton.gameObject.SetActive(false);
        closeOptionsWindowsButton.gameObject.SetActive(true);
        generalOptionsContainer.SetActive(true);
        socialMediaIconsContainer.SetActive(true);
    }

    //Facebook integration

    public void ButtonFacebookConnectionOnClick()
    {
        // Logging out updates the label at once. Logging in reports back later, so the label waits
        // for the manager's login or cancel event.
        if (FacebookIntegrationManager.Instance.IsLoggedIn())
        {
            FacebookIntegrationManager.Instance.Logout();
            ChangeFacebookButton(false);
        }
        else
        {
            FacebookIntegrationManager.Instance.Login();
            // Both handlers are added on each login attempt, and whichever of OnFacebookLogin or
            // OnFacebookLoginCancelled fires removes both of them.
            FacebookIntegrationManager.Instance.OnFacebookLogin += OnFacebookLogin;
            FacebookIntegrationManager.Instance.OnFacebookLoginCancelled += OnFacebookLoginCancelled;
        }
    }

    private void OnFacebookLogin()
    {
        // Reads the login state again instead of assuming success, so the label shows what the
        // manager reports.
        ChangeFacebookButton(FacebookIntegrationManager.Instance.IsLoggedIn());

        FacebookIntegrationManager.Instance.OnFacebookLogin -= OnFacebookLogin;
        FacebookIntegrationManager.Instance.OnFacebookLoginCancelled -= OnFacebookLoginCancelled;
    }

    private void OnFacebookLoginCancelled()
    {
        // Removes both handlers so that a later attempt starts with no leftover subscriptions.
        FacebookIntegrationManager.Instance.OnFacebookLoginCancelled -= OnFacebookLoginCancelled;
        FacebookIntegrationManager.Instance.OnFacebookLogin -= OnFacebookLogin;
    }


    //SocialMediaIcons
    public void ButtonFacebookPageOnClick()
    {
        // These three handlers open the external social pages through Application.OpenURL.
        Application.OpenURL("https://www.facebook.com/examplegamestudio/");
    }

    public void ButtonTwitterPageOnClick()
    {
        Application.OpenURL("https://twitter.com/examplegamedev");
    }

    public void ButtonYoutubeChannelOnClick()
    {
        Application.OpenURL("https://www.youtube.com/channel/YOUR_CHANNEL_ID");
    }
}
