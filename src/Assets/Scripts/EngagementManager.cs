/*
 * Sends DeltaDNA engagement requests and runs the daily login reward. On creation it subscribes to
 * the persistence manager's events, copying the three daily-reward fields in from loaded state and
 * out to state about to be saved. Loading the menu scene queries the CheckNewVersion decision
 * point and shows an update window when the reply names this bundle with a different version. When
 * a state load finishes in level 3, DailyLoginReward keeps or regenerates the week's seven reward
 * tokens, builds items from them and opens the rewards window; its Collect button advances the day
 * index, stores the item and saves.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DeltaDNA;
using UnityEngine;
using Ui;
using Object = UnityEngine.Object;

/// <summary>
/// Responsible for System Enagement with delta DNA, logic that creates the bridge to send data
/// </summary>
public class EngagementManager : MonoBehaviour
{
	private const int MENU_SCENE_ID = 1;

	private static EngagementManager instance;

	//Daily login
	private DateTime dailyRewardPreviousDateTime;
	/// <summary>
	/// Index of the last collected day of the week, 0 to 6, with -1 meaning none collected yet;
	/// today's slot is this value plus one.
	/// </summary>
	private int dailyRewardPreviousDay;
	/// <summary>
	/// Comma-separated item tokens, one per day, kept in save data so a continuing streak shows the
	/// same week of items.
	/// </summary>
	private string dailyRewardItemsToken;
	private Item[] dailyRewardItems;
	/// <summary>
	/// Scene build index from the last OnLevelWasLoaded; StateDataLoadFinish opens the daily reward
	/// only when it is 3.
	/// </summary>
	private int currentLevelID;

	private UIDailyRewardsWindow uiDailyRewardsWindow;
	private UINewVersionAvailableWindow uiNewVersionAvailableWindow;
	private UIItemDescriptionWindow uiItemDescriptionWindow;

	#region Properties

	public static EngagementManager Instance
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

			// Subscriptions are made only if the persistence manager already exists at Awake;
			// otherwise this instance gets no load or save events.
			if( PersistenceManager.Instance != null )
			{
				PersistenceManager.Instance.OnStateDataLoaded += StateDataLoaded;
				PersistenceManager.Instance.OnWillSaveStateData += WillSaveStateData;
				PersistenceManager.Instance.OnStateDataLoadFinish += StateDataLoadFinish; 
			}
		}
		else
		{
			Debug.LogError("[EngagementManager] EngagementManager has multiple instances and it should have only one.",this );
		}
	}

	private void OnLevelWasLoaded(int level)   
	{
		currentLevelID = level;

		if( DeltaDnaBridge.Instance.IsEngagementBridgeWorking )
		{
			if (currentLevelID == MENU_SCENE_ID)
			{
				// Sends this app's bundle identifier; CheckNewVersionEngagementCallback compares
				// the identifier in the reply against the same value.
				var engageParams = new Dictionary<string, object>() { { "bundleIndentifier", VersionController.Instance.BundleIdentifier} };

				CoroutineRequestEngagement("CheckNewVersion", engageParams,
				                           CheckNewVersionEngagementCallback);
			}
		}
    }

	private void OnDestroy ()
	{
		if( instance == this )
		{
			instance = null;
		}

		if( PersistenceManager.Instance != null )
		{
			PersistenceManager.Instance.OnStateDataLoaded -= StateDataLoaded;
			PersistenceManager.Instance.OnWillSaveStateData -= WillSaveStateData;
			PersistenceManager.Instance.OnStateDataLoadFinish -= StateDataLoadFinish;
		}
	}
	
	#endregion
	
	#region Private Methods

	private void CoroutineRequestEngagement(string decisionPoint, Dictionary<string, object> engageParams, Action<Dictionary<string, object>> callback)
	{
		// Without a connection the request is dropped and the callback is never invoked.
		if( !InternetConnectionManager.Instance.CheckInternetConnection() )
		{
			return;
		}

		Engagement request = new Engagement(decisionPoint);

		if (engageParams != null)
		{
			foreach( KeyValuePair<string, object> entry in engageParams)
			{
				request.AddParam(entry.Key, entry.Value);
			}
		}

		DDNA.Instance.RequestEngagement(request, callback);
	}


	private void WillSaveStateData( PersistenceStateData data )
	{
		data.DailyRewardPreviousDateTime = dailyRewardPreviousDateTime;
		data.DailyRewardPreviousDay = dailyRewardPreviousDay;
		data.DailyRewardItemsToken = dailyRewardItemsToken;
	}

	private void StateDataLoaded( PersistenceStateData data )
	{
		dailyRewardPreviousDateTime = data.DailyRewardPreviousDateTime;
		dailyRewardPreviousDay = data.DailyRewardPreviousDay;
		dailyRewardItemsToken = data.DailyRewardItemsToken;
	}

	private void StateDataLoadFinish( )
	{
		if (currentLevelID == 3)
		{
			DailyLoginReward();
		}
	}

	// Function that handle the daily login to check if we have received it and need or not show the DailyLoginWindow.
	private void DailyLoginReward()
	{
		// Whole days between today's midnight and the stored collection date: a reward collected
		// yesterday gives 1, and a DateTime never set by loaded data gives a very large number
		// that falls to the new-week branch.
		int daysSinceLastReward = (int)(DateTime.Today - dailyRewardPreviousDateTime).TotalDays;

		// Zero days means today's reward is already collected and nothing is shown; one day with
		// an unfinished week (last day below 6) and saved tokens keeps the streak; any other gap,
		// or a finished week, starts a new week at day -1.
		if(daysSinceLastReward == 0)
		{
			// Daily Login Reward has already been collected.
			return;
		}
		else if ( daysSinceLastReward == 1 && dailyRewardPreviousDay != 6 && string.IsNullOrEmpty(dailyRewardItemsToken) == false )
		{
			// Consecutive day: the week's items are kept from the last session.
		}
		else
		{
			dailyRewardPreviousDay = -1;

			// The first seven generated tokens are joined, so the list must hold at least seven
			// entries; tokens A to G become "A,B,C,D,E,F,G".
			var weekTokenList = ItemsManager.Instance.RandomGenerateItemsList(DailyRewardPresetIdEnum.DailyReward_rank_0_ashigaru);

			dailyRewardItemsToken = weekTokenList[0];

			for(int i=1; i< 7; i++ )
			{
				dailyRewardItemsToken += "," + weekTokenList[i];
			}
		}

		// Items are rebuilt from the token string on both the streak and new-week paths, so
		// dailyRewardItems[i] is the reward for day i.
		string[] tokens = dailyRewardItemsToken.Split(new[] { ',' });

		// Check if we have received the new items.
		dailyRewardItems = new Item[tokens.Length];
		for (int i = 0; i < tokens.Length; i++)
		{
			dailyRewardItems[i] = ItemsManager.Instance.InstantiateItem(tokens[i], null);
		}

		uiDailyRewardsWindow = UIManager.Instance.ShowWindow(UIEnumIdentifier.UIDailyRewardsWindow) as UIDailyRewardsWindow;
		uiDailyRewardsWindow.SetupWeekItems(dailyRewardItems);
		// With dailyRewardPreviousDay at 2 (days 0 to 2 collected), today's cursor is on slot 3
		// and tomorrow's on slot 4.
		uiDailyRewardsWindow.SetupTodayCursor(dailyRewardPreviousDay + 1);
		uiDailyRewardsWindow.SetupTomorrowCursor(dailyRewardPreviousDay + 2);
		uiDailyRewardsWindow.SetDayChecks(dailyRewardPreviousDay);
		uiDailyRewardsWindow.OnOutsideCollectButtonClicked += DailyRewardsWindowOnCollectClicked;
		uiDailyRewardsWindow.OnOutsideDayItemClicked += DailyRewardsWindowOnDayItemClicked;
	}

	// Engagement callback for Daily Login function.
	private void DailyLoginEngagementCallback(Dictionary<string, object> response)
	{
		// Repeats the week logic of DailyLoginReward, but with the preset named in the engagement
		// reply; nothing happens for a null reply, empty parameters or an empty preset.
		if (response != null)
		{
			var parameters = response["parameters"] as Dictionary<string, object>;
			if (parameters != null && parameters.Values.Count > 0)
			{
				string itemsPreset = (string)parameters["dailyRewardItemsPreset"];

				// If we have any reward items to collect...
				if(string.IsNullOrEmpty(itemsPreset) == false)
				{
					int daysDifference = (int)(dailyRewardPreviousDateTime - DateTime.Today).TotalDays;

					if(daysDifference != 0)
					{
						if (daysDifference != 1 || dailyRewardPreviousDay == 6)
						{
							dailyRewardPreviousDay = -1;

							// The preset name from the reply is parsed into a
							// DailyRewardPresetIdEnum to choose the item generator.
							var weekTokenList = ItemsManager.Instance.RandomGenerateItemsList(EnumUtils.ParseEnum<DailyRewardPresetIdEnum>(itemsPreset));

							dailyRewardItemsToken = weekTokenList[0];
							for(int i=1; i< 7; i++ )
							{
								dailyRewardItemsToken += "," + weekTokenList[i];
							}
						}


						string[] tokens = dailyRewardItemsToken.Split(new[] { ',' });

						// Check if we have received the new items.
						dailyRewardItems = new Item[tokens.Length];

						for (int i = 0; i < tokens.Length; i++)
						{
							dailyRewardItems[i] = ItemsManager.Instance.InstantiateItem(tokens[i], null);
						}

						uiDailyRewardsWindow = UIManager.Instance.ShowWindow(UIEnumIdentifier.UIDailyRewardsWindow) as UIDailyRewardsWindow;
						uiDailyRewardsWindow.SetupWeekItems(dailyRewardItems);
						uiDailyRewardsWindow.SetupTodayCursor(dailyRewardPreviousDay + 1);
						uiDailyRewardsWindow.SetupTomorrowCursor(dailyRewardPreviousDay + 2);
						uiDailyRewardsWindow.SetDayChecks(dailyRewardPreviousDay);
						uiDailyRewardsWindow.OnOutsideCollectButtonClicked += DailyRewardsWindowOnCollectClicked;
						uiDailyRewardsWindow.OnOutsideDayItemClicked += DailyRewardsWindowOnDayItemClicked;
					}
				}
			}
		}
	}

	#region Daily Rewards UI Handling

	private void DailyRewardsWindowOnCollectClicked()
	{
		uiDailyRewardsWindow.HideCollectButton();
		uiDailyRewardsWindow.OnOutsideCollectButtonClicked -= DailyRewardsWindowOnCollectClicked;
		StartCoroutine(CoroutineDailyRewardsWindowCollect());
	}

	private IEnumerator CoroutineDailyRewardsWindowCollect()
	{
		dailyRewardPreviousDateTime = DateTime.Today;
		// Incrementing first makes the index point at today's slot, so from -1 the first collect
		// takes item 0; setting the date to today makes DailyLoginReward return early for the rest
		// of the day.
		dailyRewardPreviousDay++;

		// The reward goes into the pack when it fits, else into player storage, and state is saved
		// straight after.
		if(CachedPersistenceController.Instance.CanPack(dailyRewardItems[dailyRewardPreviousDay])) 
		{
			CachedPersistenceController.Instance.Pack(dailyRewardItems[dailyRewardPreviousDay]);
		}
		else
		{
			CachedPersistenceController.Instance.StoreInPlayerStorage(dailyRewardItems[dailyRewardPreviousDay]);
		}

		CachedPersistenceController.Instance.CachedSaveStateData();

		yield return new WaitForSeconds(0.5f);
		uiDailyRewardsWindow.CheckDay(dailyRewardPreviousDay, true);
		yield return new WaitForSeconds(1.2f);
		UIManager.Instance.CloseWindow(UIEnumIdentifier.UIDailyRewardsWindow);
	}

	private void DailyRewardsWindowOnDayItemClicked(int itemDayIndex)
	{
		uiItemDescriptionWindow = UIManager.Instance.ShowWindow(UIEnumIdentifier.UIItemDescriptionWindow) as UIItemDescriptionWindow;
		// itemDayIndex indexes dailyRewardItems directly, so it has to lie within 0 to the array
		// length minus one.
		uiItemDescriptionWindow.PopulateItemDescription(dailyRewardItems[itemDayIndex]);
		uiItemDescriptionWindow.OnItemDescriptionCloseButtonClick += ItemDescriptionCloseButtonClicked;
	}

	private void ItemDescriptionCloseButtonClicked()
	{
		uiItemDescriptionWindow.OnItemDescriptionCloseButtonClick -= ItemDescriptionCloseButtonClicked;
		UIManager.Instance.CloseWindow(UIEnumIdentifier.UIItemDescriptionWindow);
	}


	#endregion

	// Engagement callback to prompt the user to update to the latest app version.
	private void CheckNewVersionEngagementCallback(Dictionary<string, object> response)
	{
		if (response != null)
		{
			var parameters = response["parameters"] as Dictionary<string, object>;
			if (parameters != null && parameters.Values.Count > 0)
			{
				// A reply without bundleVersion, bundleIndentifier or newVersionChangeLog, or with
				// a non-string value, throws here from the dictionary indexer or cast.
				string bundleVersion = (string) parameters["bundleVersion"];
				string bundleIndentifier = (string) parameters["bundleIndentifier"];

				// If same bundle identifier as this one, but a different bundle version, the app needs an update.
				if (bundleIndentifier == VersionController.Instance.BundleIdentifier &&
				    bundleVersion != VersionController.Instance.BundleVersion)
				{
					uiNewVersionAvailableWindow = UIManager.Instance.ShowWindow(UIEnumIdentifier.UINewVersionAvailableWindow) as UINewVersionAvailableWindow;
					uiNewVersionAvailableWindow.SetNewBundleVersion(bundleVersion);
					uiNewVersionAvailableWindow.SetNewVersionChangeLog((string)parameters["newVersionChangeLog"]);
					uiNewVersionAvailableWindow.OnOutsideOkClicked += NewVersionAvailableWindowOnOkClicked;
				}
			}
		}
	}

	private void NewVersionAvailableWindowOnOkClicked()
	{
		uiNewVersionAvailableWindow.OnOutsideOkClicked -= NewVersionAvailableWindowOnOkClicked;
		UIManager.Instance.CloseWindow(UIEnumIdentifier.UINewVersionAvailableWindow);
	}

	#endregion
}
