/*
 * Fills one slot of a forfeit pop-up with an item's name, icon, quality frame, forfeited quantity
 * and price, or with placeholder art when no item is given. UpdateSlot only starts a coroutine,
 * and the coroutine makes all the widget writes later, once the frame has ended.
 */
using System.Collections;
using UnityEngine;

public class UIForfeitPopUpSlot : MonoBehaviour
{
	[SerializeField]
	private Ui.UINotifyWindow window;

	[SerializeField]
	private UILabel itemName;

	[SerializeField]
	private UISprite sprite;

	[SerializeField]
	private UISprite frameSprite;

	[SerializeField]
	private UILabel quantityLabel;

	[SerializeField]
	private GameObject priceContainer;

	[SerializeField]
	private UILabel priceLabel;

	public void UpdateSlot(Item item, int price, int forfeitQuantity)
	{
		StartCoroutine(CoroutineUpdateSlot(item, price, forfeitQuantity));
	}

	private IEnumerator CoroutineUpdateSlot(Item item, int price, int forfeitQuantity)
	{
		// Every write below happens after the current frame has rendered, not during the caller's
		// frame.
		yield return new WaitForEndOfFrame();
		if (item != null)
		{
			itemName.text = item.ItemData.Name;
			UIAtlas atlas = NguiUtils.FindAtlasThatContainsSprite(item.ItemData.SpriteIconName, Ui.UIManager.Instance.ItemAtlas);
			sprite.atlas = atlas;
			sprite.spriteName = item.ItemData.SpriteIconName;
			frameSprite.spriteName = PlayerSheetManager.GetItemQualityFrameSpriteName(item.ItemData.Quality);
			// The quantity label is shown only for stackable items. For other items it is hidden
			// and keeps whatever text it had before.
			quantityLabel.gameObject.SetActive(item.ItemData.Stackable);
			if (item.ItemData.Stackable)
			{
				quantityLabel.text = forfeitQuantity.ToString();
			}
			priceContainer.SetActive(true);
			priceLabel.text = price.ToString();
		}
		else
		{
			// With no item, the slot shows the empty-item sprite and the default frame, and hides
			// both the quantity and the price.
			itemName.text = string.Empty;
			UIAtlas atlas = NguiUtils.FindAtlasThatContainsSprite("GUI_inventory_none", Ui.UIManager.Instance.ItemAtlas);
			sprite.atlas = atlas;
			sprite.spriteName = "GUI_Item_None";
			frameSprite.spriteName = "GUI_Frame_Default";
			quantityLabel.gameObject.SetActive(false);
			priceContainer.SetActive(false);
		}
	}
}
