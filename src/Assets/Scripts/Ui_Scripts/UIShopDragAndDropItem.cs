/*
 * One tappable catalog slot in the shop. It stores its slot index, reports taps to the window with
 * that index, and redraws its icon, quality frame, quantity and current-item marker from an Item.
 * The redraw runs in a coroutine that waits for the end of the frame before it touches any widget.
 */
using Ui;
using System.Collections;
using UnityEngine;

public class UIShopDragAndDropItem : MonoBehaviour
{
        [SerializeField] private int slot;
        [SerializeField] private UIShopWindow window;
        [SerializeField] private UISprite sprite;
        [SerializeField] private UISprite frameSprite;
        [SerializeField] private UILabel quantityLabel;
        [SerializeField] private GameObject currentItemSprite;

        public void SetSlot(int indexSlot)
        {
            slot = indexSlot;
        }

        public void OnTap()
        {
            window.OnCatalogItemTaped(slot);
        }

        /// <summary>
        /// Starts a coroutine, so the slot changes only at the end of the current frame; calls made
        /// in the same frame all apply at that point.
        /// </summary>
        public void UpdateSlot(Item item, bool isCurrentItem)
        {
            StartCoroutine(CoroutineUpdateSlot(item,isCurrentItem));
        }

        private IEnumerator CoroutineUpdateSlot(Item item, bool isCurrentItem)
        {
            yield return new WaitForEndOfFrame();
            currentItemSprite.SetActive(isCurrentItem);
            // A null item shows the placeholder sprite and hides the quantity; the frame sprite
            // keeps whatever it showed before.
            if (item != null)
            {
                // The atlas holding the icon is assigned before spriteName, so the name is looked
                // up in that atlas.
                UIAtlas atlas = NguiUtils.FindAtlasThatContainsSprite(item.ItemData.SpriteIconName, Ui.UIManager.Instance.ItemAtlas);
                sprite.atlas = atlas;
                sprite.spriteName = item.ItemData.SpriteIconName;
                frameSprite.spriteName = PlayerSheetManager.GetItemQualityFrameSpriteName(item.ItemData.Quality);
                // The quantity is shown only for stackable items, and its text is refreshed only
                // for them.
                quantityLabel.gameObject.SetActive(item.ItemData.Stackable);
                if (item.ItemData.Stackable)
                {
                    quantityLabel.text = item.ItemData.Quantity.ToString();
                }
            }
            else
            {
                UIAtlas atlas = NguiUtils.FindAtlasThatContainsSprite("GUI_inventory_none", Ui.UIManager.Instance.ItemAtlas);
                sprite.atlas = atlas;
                sprite.spriteName = "GUI_Item_None";
                quantityLabel.gameObject.SetActive(false);
            }
        }
}
