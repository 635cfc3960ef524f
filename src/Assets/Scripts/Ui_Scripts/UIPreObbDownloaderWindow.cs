/*
 * Drives a window that asks whether to download, reports a missing internet connection, or shows a
 * popup message, each in its own sub-panel. The owner shows the sub-panels and sets the popup text
 * directly. The window only reports button presses back through three Action callbacks. Sub-panels
 * are toggled independently of each other, so CloseAllSubpanels is the way to clear the window
 * before showing another one.
 */
using UnityEngine;
using System;

namespace Ui
{
    public class UIPreObbDownloaderWindow: UIBaseWindow
    {
        [SerializeField]
        private UIPanel subpanelPopupMessage = null;

        [SerializeField]
        private UILabel labelPopupMessage = null;

        [SerializeField]
        private UIPanel subpanelNoInternetConnection = null;


        [SerializeField]
        private UIPanel subpanelWantToDownload = null;

        public System.Action OnInternetConnectionRetryClicked;
        public System.Action OnDownloadNoClicked;
        public System.Action OnDownloadYesClicked;

        /// <summary>
        /// After Initialize the window is hidden and takes no input. Show activates it before
        /// enabling input, and Close disables input before deactivating.
        /// </summary>
        public override void Initialize()
        {
            DisableInteraction();

            Panel.alpha = 0;
            Deactivate();
        }
		
        public override void Show()
        {
            Activate();

            Panel.alpha = 1;

            EnableInteraction();
        }

        public override void Close()
        {
            DisableInteraction();

            Panel.alpha = 0;
            Deactivate();
        }

        public void CloseAllSubpanels()
        {
            subpanelNoInternetConnection.gameObject.SetActive(false);
            subpanelPopupMessage.gameObject.SetActive(false);
            subpanelWantToDownload.gameObject.SetActive(false);

        }

        public void ShowSubpanelPopupMessage()
        {
            subpanelPopupMessage.gameObject.SetActive(true);
        }

        /// <summary>
        /// Only changes the label text; ShowSubpanelPopupMessage must also be called for the
        /// message to appear.
        /// </summary>
        public void SetPopupMessageText(string text)
        {
            labelPopupMessage.text = text;

        }

        public void CloseSubpanelPopupMessage()
        {
            subpanelPopupMessage.gameObject.SetActive(false);
        }

        public void ShowSubpanelWantToDownload()
        {
            subpanelWantToDownload.gameObject.SetActive(true);
        }

        public void ShowSubpanelNoInternetConnection()
        {
            subpanelNoInternetConnection.gameObject.SetActive(true);
        }

        /// <summary>
        /// Each click handler forwards to its Action only when one is subscribed; if none is, the
        /// click is ignored.
        /// </summary>
        public void InternetConnectionRetryClicked()
        {
            if (OnInternetConnectionRetryClicked != null)
            {
                OnInternetConnectionRetryClicked.Invoke();
            }
            
        }

        public void DownloadNoClicked()
        {
            if (OnDownloadNoClicked != null)
            {
                OnDownloadNoClicked.Invoke();
            }


        }

        public void DownloadYesClicked()
        {
            if (OnDownloadYesClicked != null)
            {
                OnDownloadYesClicked.Invoke();
            }
        }

    }
}
