/*
 * Pause window with a master volume slider, resume, main menu, restart and help buttons, and
 * social page links. Actions go out through the delegates. Main menu, restart and help fire only
 * when InteractionEnabled is set, while the close button hides the options panel and raises the
 * resume delegate without that check. Volume stays as the slider's 0 to 1 value, and the label
 * shows it as a percentage rounded up.
 */
using UnityEngine;
using System;

namespace Ui
{
    public class UIPauseWindow : UIBaseWindow
    {
        #region Serialized
        [SerializeField]
        private GameObject optionsPanel;
        [SerializeField]
        private UIButton resumeGameButton;
        [SerializeField]
        private UISlider masterVolumeSlider;
        [SerializeField]
        private UILabel currentVolumeLabel;
        #region Social media icon
        [Header("Social media icon")]
        [SerializeField]
        private UIButton facebookIconButton;
        [SerializeField]
        private UIButton twitterIconButton;
        [SerializeField]
        private UIButton youtubeIconButton;
        #endregion
        #endregion

        #region Delegates
        public Action OnOutsideButtonResumeClick;
        public Action OnOutsideButtonMainMenuClick;
        public Action OnOutsideButtonRestartClick;
        public Action OnOutsideButtonHelpClick;
        /// <summary>
        /// Receives the raw slider value, not the percentage shown on the label.
        /// </summary>
        public Action<float> OnOutsideMasterVolumeChange;
        #endregion     

        public override void Initialize()
        {
            DisableInteraction();
            Panel.alpha = 0f;
            Deactivate();
        }

        /// <summary>
        /// Loads a stored volume into the UI. A volume of 0.423 shows as 43 because the label
        /// rounds up after scaling to percent.
        /// </summary>
        public void SetCurrentMasterVolume(float volume)
        {
            currentVolumeLabel.text = Mathf.Ceil(volume * 100).ToString();
            masterVolumeSlider.value = volume;          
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
        /// Hides the options panel before resuming so it is not still open the next time the window
        /// is shown.
        /// </summary>
        public void ButtonCloseOnClick()
        {
            optionsPanel.SetActive(false);
            if (OnOutsideButtonResumeClick != null)
            {
                OnOutsideButtonResumeClick();
            }
        }

        public void ButtonMainMenuOnClick()
        {
            if (InteractionEnabled && OnOutsideButtonMainMenuClick != null)
            {
                OnOutsideButtonMainMenuClick();
            }
        }

        public void ButtonRestartOnClick()
        {
            if (InteractionEnabled && OnOutsideButtonRestartClick != null)
            {
                OnOutsideButtonRestartClick();
            }
        }

        public void ButtonHelpOnClick()
        {
            if (InteractionEnabled && OnOutsideButtonHelpClick != null)
            {
                OnOutsideButtonHelpClick();
            }
        }

        public void OnMasterVolumeChange()
        {
            // Only the label uses the rounded percentage. The delegate gets the raw slider value,
            // so 0.423 displays 43 but passes 0.423.
            float currentVolume = Mathf.Ceil(100f * masterVolumeSlider.value);
            currentVolumeLabel.text = currentVolume.ToString();
            if (OnOutsideMasterVolumeChange != null)
            {
                OnOutsideMasterVolumeChange(masterVolumeSlider.value);
            }
        }

        //SocialMediaIcons
        public void ButtonFacebookPageOnClick()
        {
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
}
