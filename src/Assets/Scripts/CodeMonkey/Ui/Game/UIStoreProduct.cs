/*
 * One store entry that keeps a purchasable item id and shows its title, price text, pack amount,
 * illustration and an optional percent tag. UIStoreWindow fills it through CacheIapItemId and the
 * setters. When the entry is clicked it hands itself back to that window, which reads IapItemId.
 * Optional widgets are null-checked, and a setter whose widget is absent does nothing.
 */
using UnityEngine;

namespace Ui
{
	public class UIStoreProduct : MonoBehaviour
	{
		#region cached iap data infos 
		/// <summary>
		/// Set by CacheIapItemId and read through IapItemId; it stays null until set.
		/// </summary>
		private string iapItemId;
		public string IapItemId
		{ 
			get{
				return iapItemId;
			}
		}
		#endregion

		#region cached references
		[SerializeField]
		private UIStoreWindow uiStoreWindow;
		
		[SerializeField]
		private UISprite spriteIlustration;

		[SerializeField]
		private UILabel labelName;
		
		[SerializeField]
		private UILabel labelPrice;
		
		[SerializeField]
		private GameObject percentContainer;
		
		[SerializeField]
		private UILabel labelPercent;
		
		[SerializeField]
		private UILabel labelMonQuantity;
		#endregion
		
		#region UiManager calls for Populate TITLE, SPRITE and PRICE AND CURRENCY SYMBOL when ok!
		public void CacheIapItemId(string iapItemId)
		{
			this.iapItemId = iapItemId;
		}
		
		public void SetTitle(string title)
		{
			this.labelName.text = title;
		}

		public void SetPriceAndCurrency(string priceAndCurrency)
		{
			this.labelPrice.text = priceAndCurrency;
		}
		
		public void SetMonPackAmount(int monPackAmount){
			if(labelMonQuantity != null){
				// Concatenating with an empty string turns the integer into its text.
				this.labelMonQuantity.text = monPackAmount + string.Empty;
			}
		}
		
		public void SetSprite(string spriteName)
		{
			if(spriteIlustration != null)
            {
				// The atlas is found by sprite name among the manager's product atlases, so the
				// sprite may live in any of them; the atlas is assigned before the sprite name.
				UIAtlas atlasTarget = NguiUtils.FindAtlasThatContainsSprite(spriteName, UIManager.Instance.IapProductAtlas);
				this.spriteIlustration.atlas = atlasTarget;
				this.spriteIlustration.spriteName = spriteName;
			}
		}
		
		public void SetPercentTag(bool hasPercent, float percent)
		{
			if(percentContainer != null && labelPercent != null)
            {
				if(hasPercent){
					this.percentContainer.SetActive(true);
					// For example, a percent of 20 shows "20%".
					this.labelPercent.text = percent + "%";
				}
				else{
					this.percentContainer.SetActive(false);
				}
			}
		}
		#endregion

		#region Native event handler
		//Catch click event with Nguis property
		public void OnClick()
		{
			// Passes this entry to the window, which forwards the cached id.
			this.uiStoreWindow.ProductGotClicked(this);
		}
		#endregion
	}
}
