using System.Net;
using UnityEngine;

public class InternetConnectionManager : MonoBehaviour {
	private static InternetConnectionManager instance;

	public static InternetConnectionManager Instance {
		get {
			return instance;
		}
	}

	void Awake ()
	{
		if (instance == null)
			instance = this;
		else
			Debug.LogWarning("[InternetConnectionManager] InternetConnectionManager has multiple instances and it should have only one.", this);
	}

	void OnDestroy()
	{
		if (instance == this)
			instance = null;
	}

	public bool CheckInternetConnection() {
		try {
			IPHostEntry Host = Dns.GetHostEntry("www.google.com");
			return true;
		} catch {
			return false;
		}
	}
}
