/*
 * Drives the main menu: it shows or hides its panel and forwards each button to a handler set by
 * the owner. Continue, new game, god new game and arena each play a click sound and fire their
 * handler, then disable interaction, so a second press is ignored until interaction is enabled
 * again. Continue and new game also report analytics steps. The menu also toggles a cutscene list,
 * swaps the Facebook login and logout buttons, and shows or hides a Facebook sign-in prompt whose
 * answers go to their own handlers.
 */
using System;
using UnityEngine;

namespace Ui
{
	[RequireComponent(typeof(AudioSource))]
	public class UIMainMenuWindow : UIBaseWindow
	{
		[SerializeField]
		private GameObject goButtonContinue;

		[SerializeField]
		private GameObject newGameButton;

		[SerializeField]
		private GameObject optionsButton;

		[SerializeField]
		private GameObject cutscenesContainer;

		[SerializeField]
		private UILabel labelVersion;

		[SerializeField]
		private UIButton facebookLoginButton;

		[SerializeField]
		private UIButton facebookLogoutButton;

		[SerializeField]
		private GameObject facebookSignInWindow;

		public Action OnOutsideButtonContinueClick;

		public Action OnOutsideButtonNewGameClick;

		public Action OnOutsideButtonCutscenesClick;

		public Action OnOutsideButtonGodNewGameClick;

		public Action OnOutsideButtonArenaClick;

		public Action OnOutsideButtonOptionsClick;

		public Action OnFacebookButtonClick;

		public Action OnOutsideFBSignInYesButtonClick;

		public Action OnOutsideFBSignInNoButtonClick;

		private AudioSource myAudioSource;

		private bool cutscenesActive;

		public override void Initialize()
		{
			// RequireComponent guarantees this AudioSource exists. It plays the click sound for
			// the main buttons.
			myAudioSource = GetComponent<AudioSource>();
			DisableInteraction();
			Panel.alpha = 0f;
			Deactivate();
			// The sign-in prompt starts hidden and is shown only through ShowFacebookSignInWindow.
			facebookSignInWindow.SetActive(false);
			AnalyticsManager.Instance.TrackInitialCodeFlow(4, "4) Initialize of Main Menu UI.");
		}

		private void Start()
		{
			// The fade colour is set to black at zero alpha, and the fade-end step is reported at
			// once instead of after an animation.
			UIManager.Instance.SetFadeInColorAndAlpha(Color.black, 0f);
			AnalyticsManager.Instance.TrackInitialCodeFlow(8, "8) Start of Main Menu UI FADE.");
			OnMainMenuFadeInEnd();
		}

		private void OnMainMenuFadeInEnd()
		{
			AnalyticsManager.Instance.TrackInitialCodeFlow(9, "9) End of Main Menu UI FADE.");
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

		public void SetVersion(string bundleVersion, bool isBeta, string date)
		{
			string text = (!isBeta) ? string.Empty : "Beta ";
			text = text + bundleVersion + " [ " + date + "]";
			labelVersion.text = bundleVersion;
		}

		public void ButtonContinueOnClick()
		{
			if (InteractionEnabled)
			{
				myAudioSource.Play();
				AnalyticsManager.Instance.TrackInitialCodeFlow(20, "20) Button of Continue on MAIN MENU Clicked.");
				ContinueGameExecution();
				// Interaction is disabled after the handler returns, so a handler that re-enables
				// this window finds it disabled again afterwards.
				DisableInteraction();
			}
		}

		public void ButtonNewGameOnClick()
		{
			if (InteractionEnabled)
			{
				myAudioSource.Play();
				AnalyticsManager.Instance.TrackInitialCodeFlow(10, "10) Button of New Game on MAIN MENU Clicked.");
				StartNewGameExecution();
				DisableInteraction();
			}
		}

		public void ButtonOptionsOnClick()
		{
			// Options forwards its click without the sound and without disabling the menu.
			if (InteractionEnabled && OnOutsideButtonOptionsClick != null)
			{
				OnOutsideButtonOptionsClick();
			}
		}

		public void ChangeFacebookButton(bool isLoggedIn)
		{
			// After each call, exactly one of the login and logout buttons is visible.
			if (isLoggedIn)
			{
				facebookLoginButton.gameObject.SetActive(false);
				facebookLogoutButton.gameObject.SetActive(true);
			}
			else
			{
				facebookLoginButton.gameObject.SetActive(true);
				facebookLogoutButton.gameObject.SetActive(false);
			}
		}

		public void ButtonFacebookLoginOnClick()
		{
			// Unlike the other main buttons, this one is not gated by InteractionEnabled.
			if (OnFacebookButtonClick != null)
			{
				OnFacebookButtonClick();
			}
		}

		public void ButtonGodNewGameOnClick()
		{
			if (InteractionEnabled)
			{
				myAudioSource.Play();
				StartGodNewGameExecution();
				DisableInteraction();
			}
		}

		public void ButtonArenaOnClick()
		{
			if (InteractionEnabled)
			{
				myAudioSource.Play();
				StartArenaExecution();
				DisableInteraction();
			}
		}

		public void DisableContinueButton()
		{
			goButtonContinue.SetActive(false);
		}

		public void DisableNewGameButton()
		{
			newGameButton.SetActive(false);
		}

		public void ShowCutscenes()
		{
			// Each call flips the cutscene list. The flag starts false, so the first call shows
			// the list.
			if (cutscenesActive)
			{
				cutscenesContainer.SetActive(false);
				cutscenesActive = false;
			}
			else
			{
				cutscenesContainer.SetActive(true);
				cutscenesActive = true;
			}
		}

		public void ButtonCutscene(CutsceneManager.CutsceneEnum cutscene)
		{
			// Starts the chosen cutscene directly through the cutscene manager, with no handler or
			// interaction check.
			CutsceneManager.Instance.StartCutscene(cutscene);
		}

		/// <summary>
		/// The Execution methods invoke their handler only when one is set. The public ones can
		/// also be called directly, skipping the sound and analytics.
		/// </summary>
		public void StartNewGameExecution()
		{
			if (OnOutsideButtonNewGameClick != null)
			{
				OnOutsideButtonNewGameClick();
			}
		}

		public void StartGodNewGameExecution()
		{
			if (OnOutsideButtonGodNewGameClick != null)
			{
				OnOutsideButtonGodNewGameClick();
			}
		}

		public void ContinueGameExecution()
		{
			if (OnOutsideButtonContinueClick != null)
			{
				OnOutsideButtonContinueClick();
			}
		}

		private void StartArenaExecution()
		{
			if (OnOutsideButtonArenaClick != null)
			{
				OnOutsideButtonArenaClick();
			}
		}

		public void ShowFacebookSignInWindow()
		{
			facebookSignInWindow.SetActive(true);
		}

		public void CloseFacebookSignInWindow()
		{
			facebookSignInWindow.SetActive(false);
		}

		public void OnFacebookSignInYesButton()
		{
			// The answers go to their handlers without closing the prompt;
			// CloseFacebookSignInWindow does that.
			if (OnOutsideFBSignInYesButtonClick != null)
			{
				OnOutsideFBSignInYesButtonClick();
			}
		}

		public void OnFacebookSignInNoButton()
		{
			if (OnOutsideFBSignInNoButtonClick != null)
			{
				OnOutsideFBSignInNoButtonClick();
			}
		}
	}
}
