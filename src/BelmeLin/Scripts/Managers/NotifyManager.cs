/*
 * Routes gameplay messages to one notify window taken from the UI manager, and passes that
 * window's button events back to game code through public callbacks. Each Show method displays a
 * panel and subscribes a local handler to the window's event. The matching Close method hides the
 * panel and unsubscribes, so Show and Close are meant to be called in pairs. Push notifications
 * wait in a first-in, first-out list whose head is the one on screen, and the window's end event
 * advances it. Top notifications close after a delay through a single restartable coroutine.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Ui;

public class NotifyManager : MonoBehaviour 
{
	/// <summary>
	/// One queued push notification: its text and the start position handed to the window when it
	/// is shown.
	/// </summary>
	struct SimplePushNotification
	{
		public string text;
		public UISimplePushNotification.SimpleNotificationStartPosition sideOffView;
	}

    private Ui.UINotifyWindow uiNotifyWindow;

    private Trader playerTrader;

    /// <summary>
    /// Index 0 is the notification currently on screen, and later entries wait their turn. The list
    /// is replaced on each level load, which drops any pending entries.
    /// </summary>
    private List<SimplePushNotification> simplePushNotificationQueue;

    /// <summary>
    /// Only one auto-close timer runs at a time. For example, show one message for 3 s and, 2 s
    /// later, another for 3 s: the first timer is stopped and the panel closes at 5 s.
    /// </summary>
    private Coroutine currentTopNotificationCoroutine;

	public System.Action<bool> OnForfeitPopUpResponse;
	public System.Action OnCenterNotificationClose;
	public System.Action OnRateNotificationClose;

    private static NotifyManager instance;
    public static NotifyManager Instance 
	{
		get { return instance; }
        set { instance = value; }
    }

    /// <summary>
    /// The first instance to wake becomes the singleton. Later instances only log an error and stay
    /// alive, and Instance keeps pointing at the first.
    /// </summary>
    void Awake() 
	{
		if(instance == null)
		{
			instance = this;
		}
		else
		{
			Debug.LogError("[NotifyManager] NotifyManager has multiple instances and it should have only one.", this);
		}
	}

    /// <summary>
    /// Both lookups are null-guarded. If either singleton is absent, the related field stays null.
    /// </summary>
    void Start ()
    {
        simplePushNotificationQueue = new List<SimplePushNotification>();

        if(PlayerController.Instance != null)
        {
            playerTrader = PlayerController.Instance.GetComponent<Trader>();
        }

        if(Ui.UIManager.Instance != null)
        {
            uiNotifyWindow = Ui.UIManager.Instance.ShowWindow(Ui.UIEnumIdentifier.UINotifyWindow) as Ui.UINotifyWindow;
        }
    }

    /// <summary>
    /// Repeats Start's setup after a scene load, so the window and the trader refer to objects in
    /// the new scene.
    /// </summary>
    private void OnLevelWasLoaded(int level)
    {
        simplePushNotificationQueue = new List<SimplePushNotification>();
        if (PlayerController.Instance != null)
        {
            playerTrader = PlayerController.Instance.GetComponent<Trader>();
        }
        if (Ui.UIManager.Instance != null)
        {
            uiNotifyWindow = Ui.UIManager.Instance.ShowWindow(Ui.UIEnumIdentifier.UINotifyWindow) as Ui.UINotifyWindow;
        }
    }
    
    void OnDestroy()
    {
        if(instance != null)
        {
            instance = null;
        }
    }

    /// <summary>
    /// The response handler is added on every call and removed only by CloseForfeitPopUp. Two Shows
    /// without a Close in between would deliver each response twice.
    /// </summary>
    public void ShowForfeitPopUp(ForfeitManager.ForfeitDataStruct forfeitData)
    {
        uiNotifyWindow.ShowForfeitPopUp(forfeitData, CalculateItemsPrices(forfeitData));
        uiNotifyWindow.OnForfeitPopUpResponse += OnForfeitPopUpResponseRecive;
    }

    /// <summary>
    /// Returns one price per item, in item order. A stackable item is priced by the quantity stored
    /// in itemsDictionary under its data id, and any other item by the quantity on its own data.
    /// Both use the player trader's sell tag and the factor 0.25f. With no items the result is an
    /// empty array.
    /// </summary>
    private int[] CalculateItemsPrices(ForfeitManager.ForfeitDataStruct forfeitData)
	{
		int[] itemsPrices = new int[forfeitData.items.Count];
		
		for(int i = 0; i < forfeitData.items.Count; i++)
		{
			if(forfeitData.items[i].ItemData.Stackable) 
			{
				itemsPrices[i] = TradeService.CalculateTransactionPrice(forfeitData.items[i], forfeitData.itemsDictionary[forfeitData.items[i].ItemData.Id], playerTrader.SellTag, 0.25f);
			}
			else
			{
				itemsPrices[i] = TradeService.CalculateTransactionPrice(forfeitData.items[i], forfeitData.items[i].ItemData.Quantity, playerTrader.SellTag, 0.25f);
			}
		}
		
		return itemsPrices;
	}

	public void CloseForfeitPopUp()
	{
		uiNotifyWindow.CloseForfeitPopUp();
		uiNotifyWindow.OnForfeitPopUpResponse -= OnForfeitPopUpResponseRecive;
	}

	/// <summary>
	/// Passes the window's bool through unchanged and does nothing when no one is subscribed.
	/// </summary>
	private void OnForfeitPopUpResponseRecive(bool confirme)
	{
		if(OnForfeitPopUpResponse != null)
		{
			OnForfeitPopUpResponse(confirme);
		}
	}
	
	/// <summary>
	/// Shorthand for a center notification without a title.
	/// </summary>
	public void ShowCenterNotification(string text)
    {
		ShowCenterNotification(text, false, string.Empty);
	}
	
	public void ShowCenterNotification(string text, bool haveTitle, string titleText)
	{
		uiNotifyWindow.ShowCenterNotification(text, haveTitle, titleText);
		uiNotifyWindow.OnCenterScrollOKButtonClick += OnCenterScrollOKButtonClicked;
	}
	
	public void CloseCenterNotification()
	{
		uiNotifyWindow.CloseCenterNotification();
		uiNotifyWindow.OnCenterScrollOKButtonClick -= OnCenterScrollOKButtonClicked;
	}
	
	/// <summary>
	/// Closes the panel and unsubscribes before notifying listeners. A listener that opens a new
	/// center notification therefore keeps the fresh subscription it adds.
	/// </summary>
	public void OnCenterScrollOKButtonClicked()
	{
		CloseCenterNotification();
		
		if(OnCenterNotificationClose != null)
		{
			OnCenterNotificationClose();
		}
	}
			
	/// <summary>
	/// The text appears at once. The timer then waits time seconds using
	/// BushidoWaitForRealTimeSeconds before closing.
	/// </summary>
	public void ShowTopNotification(string text, float time)
    {
		uiNotifyWindow.ShowTopNotification(text);

        if(currentTopNotificationCoroutine != null)
        {
            StopCoroutine(currentTopNotificationCoroutine);
        }

        currentTopNotificationCoroutine = StartCoroutine(TopNotificationCloseTime(time));
    }

    IEnumerator TopNotificationCloseTime(float time)
    {
        yield return new BushidoWaitForRealTimeSeconds(time);

        CloseTopNotification();
    }

    /// <summary>
    /// Can be called directly to hide the panel early. It does not stop a pending timer, which
    /// calls it again when it expires.
    /// </summary>
    public void CloseTopNotification()
	{
		uiNotifyWindow.CloseTopNotification();
	}

    /// <summary>
    /// Only when the queue goes from empty to one entry is the item shown and the end handler
    /// subscribed. For example, with calls A, B, C: A shows; A ends and B shows; B ends and C
    /// shows; C ends and the handler is removed.
    /// </summary>
    public void ShowSimplePushNotification(string text, UISimplePushNotification.SimpleNotificationStartPosition sideOffView)
    {
        SimplePushNotification notification = new SimplePushNotification();
        notification.text = text;
        notification.sideOffView = sideOffView;
        // The queue is null until Start or a level load has run.
        if(simplePushNotificationQueue != null)
        {
            simplePushNotificationQueue.Add(notification);

            if (simplePushNotificationQueue.Count == 1)
            {
                uiNotifyWindow.OnSimplePushNotificationEnd += NextSimplePushNotification;
                uiNotifyWindow.ShowSimplePushNotification(simplePushNotificationQueue[0].text, simplePushNotificationQueue[0].sideOffView);
            }
        }
        else
        {
            Debug.LogError("[NotifyManager] simplePushNotificationQueue is null! Can't show simple push notifications.", this);
        }
    }

    /// <summary>
    /// Called by the window's end event. Removes the finished head, then shows the new head or
    /// unsubscribes once the list is empty, so the next Show subscribes exactly once.
    /// </summary>
    public void NextSimplePushNotification() 
	{
        simplePushNotificationQueue.RemoveAt(0);

        if (simplePushNotificationQueue.Count > 0)
        {
            uiNotifyWindow.ShowSimplePushNotification(simplePushNotificationQueue[0].text, simplePushNotificationQueue[0].sideOffView);
        }
        else {
            uiNotifyWindow.OnSimplePushNotificationEnd -= NextSimplePushNotification;    
        }
    }

    public void ShowRateNotification()
    {
        uiNotifyWindow.ShowRateNotification();
        uiNotifyWindow.OnOutsideRateYesButtonClick += OnRateYesButtonClick;
        uiNotifyWindow.OnOutsideRateNoButtonClick += OnRateNoButtonClick;
    }

    /// <summary>
    /// Opens a store page only on Android, iPhone or macOS players. It records the "Rated"
    /// preference on every platform, with the value bool.ToString() gives for true.
    /// </summary>
    private void OnRateYesButtonClick()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.game");
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer)
        {
            Application.OpenURL("http://itunes.apple.com/app/example-game/id0000000000");
        }

        PlayerPrefs.SetString("Rated", true.ToString());

        CloseRateNotification();
    }

    private void OnRateNoButtonClick()
    {
        CloseRateNotification();
    }

    /// <summary>
    /// Both answers end here: the window is hidden, both handlers are removed, and
    /// OnRateNotificationClose fires.
    /// </summary>
    private void CloseRateNotification()
    {
        uiNotifyWindow.CloseRateNotification();
        uiNotifyWindow.OnOutsideRateYesButtonClick -= OnRateYesButtonClick;
        uiNotifyWindow.OnOutsideRateNoButtonClick -= OnRateNoButtonClick;

        if(OnRateNotificationClose != null)
        {
            OnRateNotificationClose();
        }
    }
}
