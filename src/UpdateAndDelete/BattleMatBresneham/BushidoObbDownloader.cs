using UnityEngine;
using Ui;
using UnityEngine.SceneManagement;
using System.Collections;
using System;

public class BushidoObbDownloader : MonoBehaviour
{
    private UIPreObbDownloaderWindow uiPreObbDownloader;
    private string expansionFilePath = string.Empty;
    private bool isDownloading = false;

    private IEnumerator coroutineCheckInternetConnection;
    private IEnumerator coroutineDownload;



    private void Awake()
    {
        // Creating the enumerators here does not run their bodies. It only gives the first
        // StopCoroutine calls an object to stop.
        this.coroutineCheckInternetConnection = this.CoroutineCheckInternetConnection();
        this.coroutineDownload = this.CoroutineDownload();
    }

    private void Start()
    {
        //Check if is using obb file at first;
        if (VersionController.Instance.UseExpansionFiles == true)
        {
            // The path stays empty when expansion files are off. NeedToDownloadObb then returns
            // false without reading it.
            this.expansionFilePath = GooglePlayDownloader.GetExpansionFilePath();
        }
    }

    public bool NeedToDownloadObb()
    {
        // True only when expansion files are in use and no main file is found under the path read
        // in Start. Call this only after Start has run.
        return VersionController.Instance.UseExpansionFiles == true && GooglePlayDownloader.GetMainOBBPath(this.expansionFilePath) == null;
    }



    public void Run()
    {
        //Show "pre load obb downloader" panel;
        this.uiPreObbDownloader = UIManager.Instance.ShowWindow(UIEnumIdentifier.UIPreObbDownloaderWindow) as UIPreObbDownloaderWindow;
        this.uiPreObbDownloader.OnInternetConnectionRetryClicked += this.OnInternetConnectionRetryClicked;
        this.uiPreObbDownloader.OnDownloadNoClicked += this.OnDownloadNoClicked;
        this.uiPreObbDownloader.OnDownloadYesClicked += this.OnDownloadYesClicked;

        //Check if has internet access;
        this.CheckInternetConnection();
    }

    private void Download()
    {
        //Download;
        if (this.isDownloading == false)
        {
            // A finished IEnumerator cannot be restarted, so any old one is stopped and a fresh
            // one is created before starting.
            StopCoroutine(this.coroutineDownload);
            this.coroutineDownload = this.CoroutineDownload();
            StartCoroutine(this.coroutineDownload);
        }
    }

    private IEnumerator CoroutineDownload()
    {
        //UI;
        this.uiPreObbDownloader.CloseAllSubpanels();
        this.uiPreObbDownloader.ShowSubpanelPopupMessage();
        this.uiPreObbDownloader.SetPopupMessageText("Downloading...");

        this.isDownloading = true;

        GooglePlayDownloader.FetchOBB();

        string mainPath = null;
        // The wait has no upper limit. If the main file never appears, the coroutine keeps polling
        // and isDownloading stays true.
        do
        {
            yield return new WaitForSeconds(0.5f);
            mainPath = GooglePlayDownloader.GetMainOBBPath(this.expansionFilePath);
        }
        while (mainPath == null);

        string uri = "file://" + mainPath;
        // Loads the local file through the WWW cache with version 0. A null error is treated as
        // success.
        WWW www = WWW.LoadFromCacheOrDownload(uri, 0);
        yield return www;

        if (www.error == null)
        {
            this.ObbDownloadCompleted();
        }

        // On failure the popup closes and the download offer shows again, so the user can press
        // yes once more.
        this.uiPreObbDownloader.CloseSubpanelPopupMessage();
        if (www.error != null)
        {
            this.uiPreObbDownloader.ShowSubpanelWantToDownload();
        }
        this.isDownloading = false;
    }

    private void ObbDownloadCompleted()
    {
        //Track;
        AnalyticsManager.Instance.TrackInitialCodeFlow(101, "101) Download of OBB file completed.");

        //Remove subscriptions;
        this.uiPreObbDownloader.OnInternetConnectionRetryClicked -= this.OnInternetConnectionRetryClicked;
        this.uiPreObbDownloader.OnDownloadNoClicked -= this.OnDownloadNoClicked;
        this.uiPreObbDownloader.OnDownloadYesClicked -= this.OnDownloadYesClicked;

        //The next scene always will be Menu when it has just downloaded the new version files(obb);
        GameState.state = GameState.STATE.Menu;
        SceneManager.LoadScene(GameState.state.ToString(), LoadSceneMode.Single);
    }



    private void CheckInternetConnection()
    {
        // Restarting lets the retry button begin a fresh five-attempt check even while an earlier
        // one is still running.
        StopCoroutine(this.coroutineCheckInternetConnection);
        this.coroutineCheckInternetConnection = this.CoroutineCheckInternetConnection();
        StartCoroutine(this.coroutineCheckInternetConnection);
    }

    private IEnumerator CoroutineCheckInternetConnection()
    {
        //UI;
        this.uiPreObbDownloader.CloseAllSubpanels();
        this.uiPreObbDownloader.ShowSubpanelPopupMessage();
        this.uiPreObbDownloader.SetPopupMessageText("Checking internet connection...");

        //Try to checkInternetConnection 5 times;
        bool hasInternetConnection = false;
        // Up to five checks one second apart. With no connection, the no-connection panel appears
        // after about five seconds.
        for (int i = 0; i < 5; i++)
        {
            yield return new WaitForSeconds(1);

            hasInternetConnection = InternetConnectionManager.Instance.CheckInternetConnection();
            if (hasInternetConnection == true)
            {
                //Stop:
                break;
            }
        }

        //UI;
        this.uiPreObbDownloader.CloseSubpanelPopupMessage();
        if (hasInternetConnection == true)
        {
            this.uiPreObbDownloader.ShowSubpanelWantToDownload();
        }
        else
        {
            this.uiPreObbDownloader.ShowSubpanelNoInternetConnection();
        }
    }



    private void OnDownloadYesClicked()
    {
        //Download;
        this.Download();
    }

    private void OnDownloadNoClicked()
    {
        // Declining the download quits the application.
        Application.Quit();
    }

    private void OnInternetConnectionRetryClicked()
    {
        this.CheckInternetConnection();
    }
}
