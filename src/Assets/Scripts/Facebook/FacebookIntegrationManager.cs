/*
 * Wraps the Facebook SDK for init, login, logout and profile fetch, and grants a one-time money
 * reward after the first Facebook login. The SDK is initialised in Awake and the app is activated
 * when init completes. On a successful login the profile is fetched, selected fields go into
 * PlayerPrefs, the FIRST_FBLOGIN pref is set to 0 and OnFacebookLogin fires. After each finished
 * state load, a 0 pref with no reward recorded in save data pays firstLoginReward and sets the
 * flag that the save hook writes back.
 */
using System;
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;

/// <summary>
/// Responsible for Facebook manager, logic that handle the Fb callbacks
/// </summary>
public class FacebookIntegrationManager : MonoBehaviour
{
	private static FacebookIntegrationManager instance;

	/// <summary>
	/// Mirrors the save data's ReceivedFacebookReward flag, read on load and written on save, so
	/// once a save has run after a payout the reward is not paid again.
	/// </summary>
	private bool receivedFacebookReward;
	private static readonly string PF_KEY_FIRST_FBLOGIN = "FIRST_FBLOGIN";

	[SerializeField] private	int firstLoginReward = 1500;

	public Action OnFacebookLogin;
	public Action OnFacebookLoginCancelled;

	public Dictionary<string, object> fbUserDetails { get; private set; }

	#region Properties

	/// <summary>
	/// Gets a reference to the actual instance of the <see cref="FacebookIntegrationManager"/>.
	/// </summary>
	public static FacebookIntegrationManager Instance
	{
		get { return instance; }
	}

	/// <summary>
	/// Gets or sets the first login reward.
	/// </summary>
	public int FirstLoginReward
	{
		get { return firstLoginReward; }
		set { firstLoginReward = value; }
	}

	public static string PfKeyFirstFblogin
	{
		get { return PF_KEY_FIRST_FBLOGIN; }
	}

	#endregion

	#region Unity Methods

	private void Awake ()
	{
		if( instance == null )
		{
			instance = this;
			
			InitializeSdk();
		}
		else
		{
			Debug.LogError("[FacebookIntegrationManager] FacebookIntegrationManager has multiple instances and it should have only one.", this );
		}
	}

	private void Start()
	{
		// Subscribed in Start rather than Awake, which relies on PersistenceManager.Instance being
		// set by then.
		PersistenceManager.Instance.OnStateDataLoadFinish += OnStateDataLoadFinish;
		PersistenceManager.Instance.OnStateDataLoaded += OnStateDataLoaded;
		PersistenceManager.Instance.OnWillSaveStateData += OnWillSaveStateData;
	}

	private void OnWillSaveStateData(PersistenceStateData persistenceStateData)
	{
		persistenceStateData.ReceivedFacebookReward = receivedFacebookReward;
	}

	private void OnStateDataLoaded(PersistenceStateData persistenceStateData)
	{
		receivedFacebookReward = persistenceStateData.ReceivedFacebookReward;
	}

	private void OnStateDataLoadFinish()
	{
		// The pref defaults to 1 when absent, so this path opens only after FetchProfileCallback
		// has stored 0. Money goes to the live player if one exists, else into cached persistence;
		// with neither, the flag stays false and the check repeats on the next load.
		if (PlayerPrefs.GetInt(PfKeyFirstFblogin, 1) == 0 && receivedFacebookReward == false)
		{
			if(PlayerComponent.Instance != null)
			{
				PlayerComponent.Instance.AddMon(firstLoginReward);
				receivedFacebookReward = true;
			}
			else if(CachedPersistenceController.Instance != null)
			{
				CachedPersistenceController.Instance.AddMoney(firstLoginReward);
				receivedFacebookReward = true;
			}
		}
	}

	private void OnDestroy ()
	{
		if( instance == this )
		{
			instance = null;
		}
	}

	#endregion



	#region Private Methods

	public void InitializeSdk()
	{
		if (!FB.IsInitialized)
		{
			// Initialize the Facebook SDK
			FB.Init(OnInitComplete);
		}
	}

	private void OnInitComplete()
	{
		FB.ActivateApp();
	}
	
	public void Logout()
	{
		if (FB.IsInitialized && FB.IsLoggedIn)
		{
			FB.LogOut();
		}
	}


	public void Login()
	{
		if(FB.IsInitialized && !FB.IsLoggedIn)
		{
			var perms = new List<string>(){"public_profile"};
			FB.LogInWithReadPermissions(perms,this.AuthCallback);
		}
	}

	/// <summary>
	/// Sends result to required callbacks
	/// </summary>
	/// <param name="result">Sent result</param>
	void AuthCallback(ILoginResult result)
	{
		// Any result that leaves the SDK not logged in, cancel or error alike, is reported through
		// OnFacebookLoginCancelled.
		if (!FB.IsLoggedIn) 
		{
			Debug.Log("User cancelled login");
			if(OnFacebookLoginCancelled != null)
			{
				OnFacebookLoginCancelled();	
			}

			return;
		}

		FetchFBProfile();
	}

	/// <summary>
	/// Fetches the user public profile 
	/// </summary>
	private void FetchFBProfile ()
	{
		FB.API ("/me?fields=first_name,last_name,gender,age_range", HttpMethod.GET, FetchProfileCallback, new Dictionary<string, string>());
	}

	/// <summary>
	/// Handles the returned profile check
	/// </summary>
	/// <param name="result">Result.</param>
	private void FetchProfileCallback (IGraphResult result)
	{
		
		// age_range is expected as a nested dictionary whose min and max parse as integers, so a
		// min of "21" is stored as the int 21.
		if (result.ResultDictionary != null)
		{
			fbUserDetails = (Dictionary<string,object>) result.ResultDictionary;
			if (fbUserDetails.ContainsKey ("first_name"))
			{
				PlayerPrefs.SetString ("FB_FirstName", fbUserDetails ["first_name"].ToString ());
			}
			if (fbUserDetails.ContainsKey ("last_name"))
			{
				PlayerPrefs.SetString ("FB_LastName", fbUserDetails ["last_name"].ToString ());
			}
			if (fbUserDetails.ContainsKey ("gender"))
			{
				PlayerPrefs.SetString ("FB_Gender", fbUserDetails ["gender"].ToString ());
			}
			if (fbUserDetails.ContainsKey ("age_range"))
			{
				Dictionary<string, object> fb_AgeRange = (Dictionary<string, object>)fbUserDetails ["age_range"];
				if (fb_AgeRange.ContainsKey ("min"))
				{
					PlayerPrefs.SetInt ("FB_AgeRange_Min", int.Parse ( fb_AgeRange ["min"].ToString ()));
				}
				if (fb_AgeRange.ContainsKey ("max"))
				{
					PlayerPrefs.SetInt ("FB_AgeRange_Max", int.Parse ( fb_AgeRange ["max"].ToString ()));
				}
			}
		}

		// Set even when the profile result is null, so reaching this callback alone marks the
		// first login for the reward check in OnStateDataLoadFinish.
		PlayerPrefs.SetInt(PF_KEY_FIRST_FBLOGIN, 0);
		PlayerPrefs.Save();

		if(OnFacebookLogin != null)
		{
			OnFacebookLogin();	
		}
	}
	
	public bool IsLoggedIn()
	{
		return FB.IsLoggedIn;
	}

	#endregion
}
