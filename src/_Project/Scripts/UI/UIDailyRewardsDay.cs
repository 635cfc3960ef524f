/*
 * Shows one day of the daily rewards window: the reward item's texture, name and quantity, plus
 * check, today and tomorrow markers that the window toggles. A click reports the day's
 * inspector-set index back to that window.
 */
using UnityEngine;

namespace Ui
{
    public class UIDailyRewardsDay : MonoBehaviour
    {
        [SerializeField] private UIDailyRewardsWindow window;
        [SerializeField] private int dayIndex;
        [SerializeField] private UITexture itemTexture;
        [SerializeField] private UILabel itemNameLabel;
        [SerializeField] private UILabel quantityLabel;
        [SerializeField] private GameObject check;
        [SerializeField] private GameObject todayCursor;
        [SerializeField] private GameObject tomorrowCursor;

        public void SetupItemData(Item item)
        {
            itemTexture.mainTexture = ItemsManager.GetItemResourcesTexture(item);
            itemNameLabel.text = item.ItemData.Name;
            // The quantity shows only for items that use quantity and have more than one unit; the
            // text is set even when the label is hidden.
            quantityLabel.gameObject.SetActive(item.ItemData.UseQuantity && item.ItemData.Quantity > 1);
            quantityLabel.text = item.ItemData.Quantity.ToString();
        }

        public void SetCheck(bool value)
        {
            check.SetActive(value);
        }

        public void SetToday(bool value)
        {
            todayCursor.SetActive(value);
        }

        public void SetTomorrow(bool value)
        {
            tomorrowCursor.SetActive(value);
        }

        public void OnClick()
        {
            window.OnItemClick(dayIndex);
        }
    }
}
