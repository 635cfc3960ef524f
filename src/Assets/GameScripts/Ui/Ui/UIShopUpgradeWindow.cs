/*
 * Drives a vendor upgrade popup that shows level data, required costs, check marks and item icons,
 * and relays Yes and item clicks to outside listeners through delegates. Initialize must run
 * before Show, Close or the Yes button toggles, because it caches the Yes button sprite and its
 * original colors. Show and Close switch activation, panel alpha and interaction together.
 */
using UnityEngine;
using System;
namespace Ui {
	public class UIShopUpgradeWindow : UIBaseWindow {
		[SerializeField]
		private UILabel vendorTitle;
		[SerializeField]
		private UILabel upgradeDialog;

		[SerializeField]
		private UISprite vendorButton;
		[SerializeField]
		private UILabel vendorLevelLabel;

		[SerializeField]
		private UIButton yesButton;
		[SerializeField]
		private UILabel yesButtonLabel;
		[SerializeField]
		private Color yesButtonDisableColor;
		/// <summary>
		/// Cached in Initialize so that EnableYesButton can restore the original sprite and label
		/// colors.
		/// </summary>
		private UISprite yesButtonSprite;
		private Color yesButtonEnableColor;
		private Color yesButtonLabelEnableColor;

		[SerializeField]
		private UISprite[] items;

		[Header("Mon")]
		[SerializeField]
		private UILabel monQuantity;
		[SerializeField]
		private GameObject monCheck;
		[Header("Koku")]
		[SerializeField]
		private UILabel kokuQuantity;
		[SerializeField]
		private GameObject kokuCheck;
		[Header("Item")]
		[SerializeField]
		private UILabel scrollQuantity;
		[SerializeField]
		private UILabel scrollName;
		[SerializeField]
		private GameObject scrollCheck;
		
		/// <summary>
		/// Outside code subscribes here; with no subscriber, a click does nothing.
		/// </summary>
		public System.Action OnOutsideYesButtonClick;
		public System.Action<int> OnOutsideItemClick;

		public override void Initialize ()
		{
			// The colors are captured before anything can disable the button, so the stored enable
			// colors are always the originals.
			yesButtonSprite = yesButton.GetComponent<UISprite>();
			yesButtonEnableColor = yesButtonSprite.color;
			yesButtonLabelEnableColor = yesButtonLabel.color;
			DisableInteraction();
			Panel.alpha = 0;
			Deactivate();
		}
		
		public override void Show ()
		{
			Activate ();
			Panel.alpha = 1;
			EnableInteraction();
		}
		
		public override void Close ()
		{
			DisableInteraction();
			Panel.alpha = 0;
			Deactivate();
		}

		public void ConfigureWindow (VendorsManager.VendorLevelData vendorLevelData,
		                             string vendorButtonSpriteName,
		                             int vendorLevel,
		                             string vendorUpgradeItemName,
		                             bool hasMonQuantity,
		                             bool hasKokuQuantity,
		                             bool hasUpgradeItemQuantity)
		{
			vendorTitle.text = vendorLevelData.Title;
			vendorButton.spriteName = vendorButtonSpriteName;
			vendorLevelLabel.text = vendorLevel.ToString();
			upgradeDialog.text = vendorLevelData.Dialog;
			// These labels show the amounts the level requires, not what the player holds.
			monQuantity.text = vendorLevelData.Price.ToString();
			kokuQuantity.text = vendorLevelData.Koku.ToString();
			scrollQuantity.text = vendorLevelData.Item.ToString();
			scrollName.text = vendorUpgradeItemName;

			// Each check mark is shown only when the caller reports that cost as met; the window
			// does no comparison itself.
			monCheck.SetActive(hasMonQuantity);
			kokuCheck.SetActive(hasKokuQuantity);
			scrollCheck.SetActive(hasUpgradeItemQuantity);
		}

		public void SetItems(Item[] newItems)
		{
			// The loop runs over the slots, so newItems needs at least items.Length entries; with
			// 4 slots and 6 items, only the first 4 icons show.
			for (int i = 0; i < items.Length; i++)
			{
				// The atlas is set before the sprite name so that the name refers to the atlas
				// found for that icon.
				items[i].atlas = NguiUtils.FindAtlasThatContainsSprite(newItems[i].ItemData.SpriteIconName, UIManager.Instance.ItemAtlas);
				items[i].spriteName = newItems[i].ItemData.SpriteIconName;
			}
		}

		public void DisableYesButton ()
		{
			// Disabling the UIButton component blocks clicks; the sprite and the label both get
			// the single disable color.
			yesButton.enabled = false;
			yesButtonSprite.color = yesButtonDisableColor;
			yesButtonLabel.color = yesButtonDisableColor;
		}

		public void EnableYesButton ()
		{
			yesButton.enabled = true;
			yesButtonSprite.color = yesButtonEnableColor;
			// The label gets back its own stored color rather than the sprite's.
			yesButtonLabel.color = yesButtonLabelEnableColor;
		}
		
		public void OnYesButtonClick ()
		{
			if (OnOutsideYesButtonClick != null) OnOutsideYesButtonClick();
		}

		public void OnItemClick (int itemIndex)
		{
			if (OnOutsideItemClick != null) OnOutsideItemClick(itemIndex);
		}
	}

}
