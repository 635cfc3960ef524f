/*
 * Store screen that lists resource packs and one lucky charms item, shows the money count and a
 * network-check panel, and reports purchases by item id. Entries come from a fixed pool of
 * UIStoreProduct objects. CleanProducts hides every used slot and resets the cursor, then each
 * PupulateResourceProduct call fills the next slot. A click on an entry arrives at
 * ProductGotClicked, which passes the entry's id to OnOutsideProductGotClicked.
 */
using System;
using UnityEngine;

namespace Ui{
	public class UIStoreWindow : UIBaseWindow
	{
		[SerializeField]
		private UILabel labelMon;
		
		[SerializeField]
		private UIStoreProduct[] resourceProducts;
		/// <summary>
		/// Index of the last filled slot in resourceProducts; -1 means no slot is filled.
		/// </summary>
		private int resourceProductsCursor = -1;
		
		[SerializeField]
		private UIStoreProduct luckyCharmsProduct;

		[SerializeField]
		private UIPanel checkingNetworkConnectionPanel;
		
		public Action<string> OnOutsideProductGotClicked;
		public Action OnOutsideButtonCloseClicked;

		public override void Initialize()
		{
			DisableInteraction();
			Panel.alpha = 0;
			Deactivate();
		}

		public override void Show()
		{
			Activate();
			Panel.alpha = 1;
			EnableInteraction();
		}

		public override void Close()
		{
			DisableInteraction();
			Panel.alpha = 0;
			Deactivate();
		}
	
		public void CloseButtonClick(){
			if(OnOutsideButtonCloseClicked != null){
				OnOutsideButtonCloseClicked();
			}
		}

		public void SetActiveCheckingNetworkConnection(bool active){
			this.checkingNetworkConnectionPanel.gameObject.SetActive(active);
		}

		public void UpdateMoney(int money)
		{
			this.labelMon.text = money.ToString();
		}

		public void CleanProducts()
		{
			// Walks back from the cursor, hiding each filled slot and leaving the cursor at -1, so
			// the next fill starts at slot 0. For example, cursor 2 hides slots 2, 1 and 0.
			while(this.resourceProductsCursor >= 0)
            {
				this.resourceProducts[this.resourceProductsCursor--].gameObject.SetActive(false);
			}
			this.luckyCharmsProduct.gameObject.SetActive(false);
		}
		
		public void PupulateResourceProduct(string iapItemId, string priceAndCurrency, int monPackAmount, string spriteName, string title, bool hasPercent, float percent)
		{
			// The cursor advances before the slot is filled, so the first call after CleanProducts
			// uses slot 0; the number of calls must stay within the pool size.
			this.resourceProductsCursor ++;
			this.resourceProducts[resourceProductsCursor].gameObject.SetActive(true);
			this.resourceProducts[resourceProductsCursor].CacheIapItemId(iapItemId);
			this.resourceProducts[resourceProductsCursor].SetTitle(title);
			this.resourceProducts[resourceProductsCursor].SetPriceAndCurrency(priceAndCurrency);
			this.resourceProducts[resourceProductsCursor].SetMonPackAmount(monPackAmount);
			this.resourceProducts[resourceProductsCursor].SetSprite(spriteName);
			this.resourceProducts[resourceProductsCursor].SetPercentTag(hasPercent, percent);
		}
		
		public void PopulateLuckyCharmsProduct(string iapItemId, string priceAndCurrency, string title)
		{
			// The lucky charms entry gets only an id, a price and a title, with no sprite, amount
			// or percent tag.
			this.luckyCharmsProduct.gameObject.SetActive(true);
			this.luckyCharmsProduct.CacheIapItemId(iapItemId);
			this.luckyCharmsProduct.SetPriceAndCurrency(priceAndCurrency);
			this.luckyCharmsProduct.SetTitle(title);
		}
		
		//Called by a product to warn that it were clicked
		public void ProductGotClicked(UIStoreProduct product)
        {
			//This is where we send a message to BL stating that an iap was clicked, passing its Id
			if(OnOutsideProductGotClicked != null){
				// Only the id leaves the window, and nothing happens when no listener is set.
				OnOutsideProductGotClicked(product.IapItemId);
			}
		}
	}
}
