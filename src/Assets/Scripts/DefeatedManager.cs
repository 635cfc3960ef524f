/*
 * Shows the defeat window and wires its Continue and Restart buttons. Continue is offered only
 * when a checkpoint is set and the player holds at least one charm of ITEM_CHARM_ID. Choosing it
 * spends one charm, both on the live item and in the silently loaded save data, then fades and
 * restarts from the checkpoint. Restart goes straight to a restart from the beginning unless
 * forfeit data exists and Continue would have been possible, in which case a forfeit confirmation
 * decides.
 */
using System;
using Ui;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

/// <summary>
/// Responsible for System of defeat Manager, logic that define how restart the game after a player dead
/// </summary>
public class DefeatedManager : MonoBehaviour
{
	private const string ITEM_CHARM_ID = "C_Charm_Ressurect";

	private static DefeatedManager instance;

	private UIDefeatedWindow uiDefeatedWindow;

	//Item Charm
	private Item itemNeeded;

	#region Properties

	/// <summary>
	/// Gets a reference to the actual instance of the <see cref="DefeatedManager"/>.
	/// </summary>
	public static DefeatedManager Instance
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
		}
		else
		{
			Debug.LogWarning("[DefeatedManager] DefeatedManager has multiple instances and it should have only one.", this );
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

	#region Public Methods

	public void ShowDefeatedWindow()
	{
		uiDefeatedWindow = UIManager.Instance.ShowWindow(UIEnumIdentifier.UIDefeatedWindow) as UIDefeatedWindow;
		uiDefeatedWindow.OnOutsideButtonRestartClick = DefeatedWindowRestartAction;
		// The null checks below and in DefeatedWindowRestartAction cover the case where the player
		// holds no charm.
		PlayerSheetManager.Instance.PlayerEquipment.TryGetItemById(ITEM_CHARM_ID, out itemNeeded);

		 if(CheckPointsManager.Instance.GetCurrentCheckPoint() != null && itemNeeded != null && itemNeeded.ItemData.Quantity > 0 )
		 {
		 	uiDefeatedWindow.OnOutsideButtonContinueClick = DefeatedWindowContinueAction;
		 }
		 else
		 {
		 	uiDefeatedWindow.DisableButtonContinue();
		 }
		 
		if(itemNeeded != null)
		{
			uiDefeatedWindow.SetCharmQuantity(itemNeeded.ItemData.Quantity);
		}
		else
		{
			uiDefeatedWindow.SetCharmQuantity(0);
		}

	}

	#endregion

	#region Private Methods

	private void DefeatedWindowContinueAction()
	{
		UIManager.Instance.CloseWindow(UIEnumIdentifier.UIDefeatedWindow);
		UIManager.Instance.SetFadeInColorAndAlpha(Color.black, 0);
		UIManager.Instance.StartFade(true, 1.5f, 0, OnContinueFadeFinish, Color.black);


		// Clearing both handlers means further clicks on this window run neither action again.
		uiDefeatedWindow.OnOutsideButtonRestartClick = null;
		uiDefeatedWindow.OnOutsideButtonContinueClick = null;

		// The saved charm count is updated apart from the live item: a saved quantity of 3 is
		// written back as "2", while a saved 1, or a missing entry read as 0 and so giving -1,
		// removes the entry instead.
		PersistenceStateData persistenceStateData = PersistenceManager.Instance.SilentlyLoadStateData();
		
		var charmItem = PersistenceStateData.GetItemFromInventoryPersistenceData(persistenceStateData, ITEM_CHARM_ID);

		int quantity;
		if(charmItem != null)
        {
	        quantity = ConvertUtils.StringTo<int>( charmItem["Quantity"] );
		}
		else
		{
			quantity = 0;
		}

		quantity--;

		itemNeeded.Use();
		
		if(quantity > 0)
		{
			charmItem["Quantity"] = quantity+"";
		}
		else
		{
			charmItem = null;
			PersistenceStateData.RemoveItemFromInventoryPersitenceData( persistenceStateData, ITEM_CHARM_ID );
		}

		PersistenceManager.Instance.SilentlySaveStateData(persistenceStateData);
	}

	private void OnContinueFadeFinish()
	{
		GameManager.Instance.RestartFromCheckPoint(true);
	}

	private void DefeatedWindowRestartAction()
	{
		var forfeitData = ForfeitManager.Instance.GenerateForfeitData();

		if(forfeitData.isEmpty || itemNeeded == null || itemNeeded.ItemData.Quantity < 1 || CheckPointsManager.Instance.GetCurrentCheckPoint() == null )
		{
			GameManager.Instance.RestartFromBeginning();
		}
		else
		{
			ForfeitManager.Instance.ShowForfeitWindow(forfeitData);
			// Subscribed after the window is shown; OnForfeitResponseRecive unsubscribes on either
			// answer, so repeated defeats do not stack handlers.
			ForfeitManager.Instance.OnForfeitPopUpResponse += OnForfeitResponseRecive;
		}
	}

	private void OnForfeitResponseRecive(bool confirme)
	{
		// Confirming reloads state data and restarts from the beginning; declining only closes the
		// prompt and leaves the defeat window as it was.
		if(confirme)
		{
			PersistenceManager.Instance.LoadStateData();
			ForfeitManager.Instance.CloseForfeitWindow();
			ForfeitManager.Instance.OnForfeitPopUpResponse -= OnForfeitResponseRecive;
			GameManager.Instance.RestartFromBeginning();	
		}
		else
		{
			ForfeitManager.Instance.OnForfeitPopUpResponse -= OnForfeitResponseRecive;
			ForfeitManager.Instance.CloseForfeitWindow();
		}
	}

	#endregion
}
