/*
 * One slot in the shop showcase. It shows an item's name, texture, quality frame and price, and
 * reports its slot index to the owning window when tapped.
 */
using UnityEngine;

namespace Ui
{
    public class UIShopShowcaseItem : MonoBehaviour
    {
        [SerializeField] private int slot;
        [SerializeField] private UIShopWindow window;
        [SerializeField] private UILabel nameLabel;
        [SerializeField] private UITexture texture;
        [SerializeField] private UISprite frameSprite;
        [SerializeField] private UILabel priceLabel;

        public void SetSlot(int indexSlot)
        {
            // The slot index is serialized, so it can come from the inspector or be set here.
            // OnTap reports whichever was set last.
            slot = indexSlot;
        }

        public void OnTap()
        {
            window.OnShowcaseItemTaped(slot);
        }

        public void UpdateSlot(Item item, int price)
        {
            nameLabel.text = item.ItemData.Name;
            texture.mainTexture = ItemsManager.GetItemResourcesTexture(item);
            frameSprite.spriteName = PlayerSheetManager.GetItemQualityFrameSpriteName(item.ItemData.Quality);
            // A price of 0 or less hides the label, though its text is still written.
            priceLabel.gameObject.SetActive(price > 0);
            priceLabel.text = price.ToString(UIManager.MONEY_FORMAT);
        }
    }
}
