/*
 * Keeps one scene-wide instance and reports connectivity by resolving hostToCheck through DNS.
 */
using System.Net;
using UnityEngine;

public class InternetConnectionManager : MonoBehaviour {
	private static InternetConnectionManager instance;
	[SerializeField] private string hostToCheck = "www.google.com";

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

	/// <summary>
	/// Dns.GetHostEntry runs synchronously on the calling thread; its result is discarded, and only
	/// whether it threw decides the answer.
	/// </summary>
	public bool CheckInternetConnection() {
		try {
			IPHostEntry Host = Dns.GetHostEntry(hostToCheck);
			return true;
		} catch {
			return false;
		}
	}
}
