/*
 * Gives a fixed list of item ids to a character once, triggered either by a smart object's free or
 * end interaction or by the player entering this trigger. Awake subscribes the matching smart
 * object event, and OnDestroy and a finished give both remove it through BreakChannels. Quest
 * items are added only when the backpack lacks them; other items are packed when they fit and
 * otherwise spawned as a thrown pickup. After any give attempt, the component disables itself.
 */
using SmartObjects;
using UnityEngine;

public class GiveItem : MonoBehaviour
{
    #region Unity Attributes

    [SerializeField] private string[] items;
	[SerializeField] private GiveTriggerEnum giveTrigger;

	[Header("Useful references")]
	[SerializeField] private SmartObject smartObject;

	[SerializeField] private bool isQuest;
	#endregion

	private void Awake()
    {
        // Replaces any inspector reference with the SmartObject on this object; if there is none,
        // the interaction triggers stay unsubscribed.
        smartObject = GetComponent<SmartObject>();
		switch (giveTrigger)
		{
			case GiveTriggerEnum.SmartObjectFreeInteraction:
				if (smartObject != null)
				{
					smartObject.OnFreeInteraction += GiveItemToSmartObjectInteractor;
				}
				break;
			case GiveTriggerEnum.SmartObjectEndInteraction:
				if (smartObject != null)
				{
					smartObject.OnEndInteraction += GiveItemToSmartObjectInteractor;
				}
				break;
		}
    }

	private void OnDestroy()
    {
		BreakChannels();
    }

	private void BreakChannels()
    {
		switch (giveTrigger)
		{
			case GiveTriggerEnum.SmartObjectFreeInteraction:
				if (smartObject != null)
				{
					smartObject.OnFreeInteraction -= GiveItemToSmartObjectInteractor;
				}
				break;
			case GiveTriggerEnum.SmartObjectEndInteraction:
				if (smartObject != null)
				{
					smartObject.OnEndInteraction -= GiveItemToSmartObjectInteractor;
				}
				break;
		}
    }

	public void OnTriggerEnter(Collider other)
	{
		if(giveTrigger == GiveTriggerEnum.OnCollision)
		{
			if (other.tag == EnumUtils.ParseToString<Tags>(Tags.Player))
			{
				// Turning the collider off keeps a second entry from giving the items again.
				GetComponent<Collider>().enabled = false;
				
				CharacterComponent character = other.gameObject.GetComponent<CharacterComponent>();
				if (character != null)
				{
					GiveItemToCharacter(character);
				}
			}
		}
	}

	private void GiveItemToSmartObjectInteractor()
    {
        CharacterComponent character = smartObject.GetInteractor().GetComponent<CharacterComponent>();

		if (character != null)
		{
			GiveItemToCharacter(character);
		}
	}

	private void GiveItemToCharacter(CharacterComponent receiver)
	{
		if(receiver.Backpack != null)
		{
			if (isQuest)
			{
				for (int i = 0; i < items.Length; i++)
				{
					if (receiver.Backpack.GetQuestItemById(items[i]) == null)
					{
						Item newItemToAdd = ItemsManager.Instance.InstantiateItem(items[i]);
						receiver.Backpack.ReceiveQuestItem(newItemToAdd);
						// Each missing quest item raises its own notification for the player, so
						// two new items give two notifications.
						if (receiver.IsPlayer)
						{
							NotifyManager.Instance.ShowSimplePushNotification("Quest item received", UISimplePushNotification.SimpleNotificationStartPosition.Right);
						}
					}
				}
			}
			else
			{
				int amountOfItemReceived = 0;
				for (int i = 0; i < items.Length; i++)
				{
					Item theItem = ItemsManager.Instance.InstantiateItem(items[i]);

					if (receiver.Backpack.CanPack(theItem))
					{
						receiver.Backpack.Pack(theItem);
						amountOfItemReceived++;
					}
					else
					{
						// Items that do not fit are spawned one unit above this object and thrown
						// along its forward direction.
						DumbCollectableItemComponent dumbCollectable = ItemsManager.Instance.SpawnDumbCollectableObject(theItem);
						dumbCollectable.transform.position = transform.position + Vector3.up * 1.0f;
						dumbCollectable.gameObject.GetComponent<ThrowGameObjectComponent>().Throw(transform.forward);
					}
				}
			
				if(receiver.IsPlayer)
				{
					// One notification counts only the packed items: 1 gives the singular text, 2
					// or more the plural, and 0 gives none.
					if (amountOfItemReceived > 0)
					{
						string notificationText = amountOfItemReceived == 1 ? "Item received" : "Items received";
						NotifyManager.Instance.ShowSimplePushNotification(notificationText, UISimplePushNotification.SimpleNotificationStartPosition.Right);
					}
				}	
			}
		}

		// Also runs when the receiver has no backpack, so each give attempt is used up either way.
		BreakChannels();
		enabled = false;
	}

	private enum GiveTriggerEnum
    {
		SmartObjectFreeInteraction,
		SmartObjectEndInteraction,
		OnCollision
	}
}
