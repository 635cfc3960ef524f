using SmartObjects;
using UnityEngine;

/// <summary>
/// Responsible for System checkpoint, logic that keeps the Save checkpoint Positions
/// </summary>
public class CheckPointsManager : MonoBehaviour
{
	/// <summary>
	/// Only the first instance to wake registers here. Later instances log a warning and leave this
	/// unchanged.
	/// </summary>
	private static CheckPointsManager instance;

	#region Properties

	/// <summary>
	/// Gets a reference to the actual instance of the <see cref="CheckPointsManager"/>.
	/// </summary>
	public static CheckPointsManager Instance
	{
		get { return instance; }
	}

	#endregion



	private CheckPoint currentCheckPoint;

	#region Unity Methods

	private void Awake ()
	{
		if( instance == null )
		{
			instance = this;
		}
		else
		{
			Debug.LogWarning("[CheckPointsManager] CheckPointsManager has multiple instances and it should have only one.", this );
		}
	}

	private void OnDestroy ()
	{
		// Only the registered instance clears the static, so destroying a duplicate does not
		// unregister the live one.
		if( instance == this )
		{
			instance = null;
		}
	}

	#endregion

	#region Public Methods

	/// <summary>
	/// A null checkpoint clears the current one, and DefeatedManager then treats the player as
	/// having no checkpoint.
	/// </summary>
	public void SetCurrentCheckPoint(CheckPoint checkPoint)
	{
		NotifyManager.Instance.ShowSimplePushNotification("Checkpoint reached",UISimplePushNotification.SimpleNotificationStartPosition.Right);
		currentCheckPoint = checkPoint;
	}

	public CheckPoint GetCurrentCheckPoint()
	{
		return 	currentCheckPoint;
	}

	#endregion
}
