/*
 * Shows a detail pop-up for one item and forwards its button clicks to handlers set by the owning
 * screen. Show resets the pop-up by hiding every optional container and button. A Populate method
 * must then be called. Each one turns on the container for its context (shop or player sheet),
 * fills the shared item fields through PopulateItemDescription, and reveals only the buttons that
 * apply. Calling a Populate method before Show would have its buttons hidden again by the reset.
 * Close releases the item texture loaded during population.
 */
using System;
using System.Globalization;
using UnityEngine;

namespace Ui
{
	public class UIItemDescriptionWindow : UIBaseWindow
	{
		private const int ATTRIBUTE_MAX = 30;

		private const int RANGER_MULTIPLIER = 4;

		private const int DAMEGE_MULTIPLIER = 5;

		private const int SPEED_MULTIPLIER = 5;

		private const int DEFENSE_MULTIPLIER = 5;

		private const int CRITICAL_MULTIPLIER = 3;

		private const int PROTECTION_MULTIPLIER = 10;

		private const int PROTECTION_SUBSTRACTION = 1;

		private const float ENCUMBRANCE_DIVIDER = 0.05f;

		private const int ENCUMBRANCE_SUBSTRACTION = 1;

		private const int DEFLECTION_DIVISOR = 2;

		[Header("Item"), SerializeField]
		private UITexture itemTexture;

		[SerializeField]
		private UISprite frameSprite;

		[SerializeField]
		private UILabel itemName;

		[SerializeField]
		private UILabel itemDescription;

		[SerializeField]
		private UILabel itemValueMon;

		[SerializeField]
		private UIProgressBar itemDurabilityBar;

		[SerializeField]
		private UISprite itemDurabilityBarForeground;

		[SerializeField]
		private UILabel itemQuantityOurDurabilityLabel;

		[Header("Weapon"), SerializeField]
		private UILabel weaponEffectDescription;

		[SerializeField]
		private GameObject weaponContainer;

		[SerializeField]
		private UILabel weaponRangeLabel;

		[SerializeField]
		private UILabel weaponDamageLabel;

		[SerializeField]
		private UILabel weaponSpeedLabel;

		[SerializeField]
		private UILabel weaponDefenseLabel;

		[SerializeField]
		private UILabel weaponCriticalLabel;

		[SerializeField]
		private UILabel weaponDurabilityLabel;

		[SerializeField]
		private UIIntensityBars weaponRangeIntensityBars;

		[SerializeField]
		private UIIntensityBars weaponDamageIntensityBars;

		[SerializeField]
		private UIIntensityBars weaponSpeedIntensityBars;

		[SerializeField]
		private UIIntensityBars weaponDefenseIntensityBars;

		[SerializeField]
		private UIIntensityBars weaponCriticalIntensityBars;

		[Header("Helm and Armor"), SerializeField]
		private GameObject helmAndArmorContainer;

		[SerializeField]
		private UIIntensityBars helmAndArmorProtectionIntensityBars;

		[SerializeField]
		private UIIntensityBars helmAndArmorEncumbranceIntensityBars;

		[SerializeField]
		private UIIntensityBars helmAndArmorDeflectionIntensityBars;

		[SerializeField]
		private UILabel helmAndArmorProtectionLabel;

		[SerializeField]
		private UILabel helmAndArmorEncumbranceLabel;

		[SerializeField]
		private UILabel helmAndArmorDeflectionLabel;

		[SerializeField]
		private UILabel helmAndArmorDurabilityLabel;

		[Header("General"), SerializeField]
		private GameObject useButton;

		[SerializeField]
		private UILabel useButtonLabel;

		[SerializeField]
		private GameObject generalContainer;

		[SerializeField]
		private UILabel generalEffectDescriptionLabel;

		[Header("Player Sheet Buttons Container"), SerializeField]
		private GameObject playersheetButtonsContainer;

		[SerializeField]
		private UILabel itemPlayerSheetMonValue;

		[SerializeField]
		private UILabel playersheetEquipButtonLabel;

		[Header("Shop Buttons Container"), SerializeField]
		private GameObject shopButtonsContainer;

		[SerializeField]
		private GameObject buyButton;

		[SerializeField]
		private UILabel itemShopBuyMonValue;

		[SerializeField]
		private GameObject sellButton;

		[SerializeField]
		private UILabel itemShopSellMonValue;

		[SerializeField]
		private GameObject repairButton;

		[SerializeField]
		private UILabel itemShopRepairMonValue;

		/// <summary>
		/// Each On...ButtonClick method below invokes its matching handler only when one is set,
		/// and none of them checks InteractionEnabled.
		/// </summary>
		public Action OnItemDescriptionCloseButtonClick;

		public Action OnItemDescriptionEquipButtonClick;

		public Action OnItemDescriptionUseButtonClick;

		public Action OnItemDescriptionDropButtonClick;

		public Action OnItemDescriptionBuyButtonClick;

		public Action OnItemDescriptionSellButtonClick;

		public Action OnItemDescriptionRepairButtonClick;

		/// <summary>
		/// The window starts hidden and non-interactive until Show is called.
		/// </summary>
		public override void Initialize()
		{
			DisableInteraction();
			Panel.alpha = 0f;
			Deactivate();
		}

		public override void Show()
		{
			Activate();
			Panel.alpha = 1f;
			EnableInteraction();
			// The reset runs last in Show, so content from the previously shown item is cleared
			// before a Populate call fills the pop-up again.
			ResetPopUp();
		}

		public override void Close()
		{
			DisableInteraction();
			Panel.alpha = 0f;
			if (itemTexture.mainTexture != null)
			{
				// A texture is loaded for each item in PopulateItemDescription. It is unloaded
				// here and the reference cleared before unused assets are swept.
				Resources.UnloadAsset(itemTexture.mainTexture);
				itemTexture.mainTexture = null;
			}
			Resources.UnloadUnusedAssets();
			Deactivate();
		}

		/// <summary>
		/// Context for an item the player offers to a shop. Sell is always shown with its price.
		/// Repair appears only for items with attrition; otherwise it stays hidden from ResetPopUp.
		/// </summary>
		public void PopulateInteractorItemDescription(Item item, int price, int repairPrice)
		{
			shopButtonsContainer.SetActive(true);
			PopulateItemDescription(item);
			sellButton.SetActive(true);
			itemShopSellMonValue.text = price.ToString();
			if (item.ItemData.HasAttrition)
			{
				repairButton.SetActive(true);
				itemShopRepairMonValue.text = repairPrice.ToString();
			}
		}

		/// <summary>
		/// Context for an item the shop sells. The float price goes through ToString, so it follows
		/// the current culture's number format and shows decimals when there are any.
		/// </summary>
		public void PopulateShopkeeperItemDescription(Item item, float price)
		{
			shopButtonsContainer.SetActive(true);
			PopulateItemDescription(item);
			buyButton.SetActive(true);
			itemShopBuyMonValue.text = price.ToString();
		}

		/// <summary>
		/// Player sheet context. The equip button reads "Equip" for backpack items and "Unequip"
		/// otherwise. The use button appears only when the item data asks for it, with its label
		/// taken from the item.
		/// </summary>
		public void PopulatePlayerSheetItemDescription(Item item, float price, bool isBackpackItem)
		{
			playersheetButtonsContainer.SetActive(true);
			PopulateItemDescription(item);
			if (item.ItemData.UseButtonShow)
			{
				useButton.SetActive(true);
				useButtonLabel.text = item.ItemData.UseButtonLabel;
			}
			if (isBackpackItem)
			{
				playersheetEquipButtonLabel.text = "Equip";
			}
			else
			{
				playersheetEquipButtonLabel.text = "Unequip";
			}
			itemPlayerSheetMonValue.text = price.ToString();
		}

		/// <summary>
		/// Fills the name, description, texture and frame. It then shows the durability bar, the
		/// quantity or nothing, followed by a block that depends on the item type. It only switches
		/// things on: hiding what does not apply relies on ResetPopUp having run first.
		/// </summary>
		public void PopulateItemDescription(Item item)
		{
			itemTexture.mainTexture = ItemsManager.GetItemResourcesTexture(item);
			itemName.text = item.ItemData.Name;
			itemDescription.text = item.ItemData.Description;
			frameSprite.spriteName = PlayerSheetManager.GetItemQualityFrameSpriteName(item.ItemData.Quality);
			if (item.ItemData.HasAttrition)
			{
				itemDurabilityBar.gameObject.SetActive(true);
				// The bar value is current durability over maximum, e.g. 30 of 40 gives 0.75. The
				// same ratio is compared with BreakPoint to pick the colour, so with BreakPoint
				// 0.25 the bar uses the above-break colour and the label reads "30/40".
				itemDurabilityBar.value = item.AttritionData.CurrentDurability / item.AttritionData.Durability;
				if (item.AttritionData.CurrentDurability / item.AttritionData.Durability < item.AttritionData.BreakPoint)
				{
					itemDurabilityBarForeground.color = PlayerSheetManager.DURABILITY_BELOW_BREAK_POINT_COLOR;
				}
				else
				{
					itemDurabilityBarForeground.color = PlayerSheetManager.DURABILITY_ABOVE_BREAK_POINT_COLOR;
				}
				itemQuantityOurDurabilityLabel.text = (int)item.AttritionData.CurrentDurability + "/" + (int)item.AttritionData.Durability;
			}
			else if (item.ItemData.UseQuantity && item.ItemData.Quantity > 1)
			{
				// This branch is reached only for items without attrition. A quantity is shown
				// only when the item uses quantities and holds more than one, so a single item
				// leaves the label blank.
				itemQuantityOurDurabilityLabel.text = item.ItemData.Quantity.ToString();
			}
			else
			{
				itemQuantityOurDurabilityLabel.text = string.Empty;
			}
			switch (item.ItemData.Type)
			{
			case ItemData.TypeEnum.Weapon:
			{
				if (item.ItemData.HasEffect && item.EffectData.EffectDescription != null)
				{
					weaponEffectDescription.text = "Effect: " + item.EffectData.EffectDescription;
				}
				weaponContainer.SetActive(true);
				// Each weapon stat is scaled and rounded to a display value. Range 25 gives sqrt 5
				// × 4 = 20. Damage 2.3 gives 11.5, floored to 11. Speed 1.1 gives 5.5, ceiled to
				// 6. Critical 1.5 gives 4.5, ceiled to 5. The same number goes to both the label
				// and the intensity bars.
				float weaponRangeValue = Mathf.Floor(Mathf.Sqrt(item.WeaponData.Range) * 4f);
				float weaponDamageValue = Mathf.Floor(item.WeaponData.Damage * 5f);
				float weaponSpeedValue = Mathf.Ceil(item.WeaponData.Speed * 5f);
				float weaponDefenseValue = Mathf.Floor(item.WeaponData.Defense * 5f);
				float weaponCriticalValue = Mathf.Ceil(item.WeaponData.Critical * 3f);
				float weaponDurabilityValue = Mathf.Ceil(item.AttritionData.Durability);
				weaponRangeLabel.text = weaponRangeValue.ToString();
				weaponRangeIntensityBars.SetIntensityBarValue(weaponRangeValue);
				weaponDamageLabel.text = weaponDamageValue.ToString();
				weaponDamageIntensityBars.SetIntensityBarValue(weaponDamageValue);
				weaponSpeedLabel.text = weaponSpeedValue.ToString();
				weaponSpeedIntensityBars.SetIntensityBarValue(weaponSpeedValue);
				weaponDefenseLabel.text = weaponDefenseValue.ToString();
				weaponDefenseIntensityBars.SetIntensityBarValue(weaponDefenseValue);
				weaponCriticalLabel.text = weaponCriticalValue.ToString();
				weaponCriticalIntensityBars.SetIntensityBarValue(weaponCriticalValue);
				weaponDurabilityLabel.text = weaponDurabilityValue.ToString();
				break;
			}
			case ItemData.TypeEnum.Armor:
			case ItemData.TypeEnum.Helm:
				// An armour or helm without an effect keeps its stat container hidden and writes
				// no effect text.
				if (!item.ItemData.HasEffect)
				{
					break;
				}
				if (item.EffectData.EffectDescription != null)
				{
					// Armour and helms reuse the weapon effect label for their effect text.
					weaponEffectDescription.text = "Effect: " + item.EffectData.EffectDescription;
				}
				// Stats appear only when the effect id is "Armor". Any other effect shows just its
				// description.
				if (item.EffectData.EffectId == "Armor")
				{
					helmAndArmorContainer.SetActive(true);
					// The three effect arguments are parsed with the invariant culture, so a dot
					// decimal separator works on any device locale, and an unparsable argument
					// throws. Arg0 "1.25" gives protection 0.25 × 10 = 2.5, rounded up to 3. Arg1
					// "0.9" gives encumbrance −0.1 / −0.05, about 2, with no rounding. Arg2 "7"
					// gives deflection 3.5, rounded down to 3.
					float helmAndArmorProtectionValue = Mathf.CeilToInt((float.Parse(item.EffectData.Arg0, CultureInfo.InvariantCulture) - 1f) * 10f);
					float helmAndArmorEncumbranceValue = (float.Parse(item.EffectData.Arg1, CultureInfo.InvariantCulture) - 1f) / -0.05f;
					float helmAndArmorDeflectionValue = Mathf.FloorToInt(float.Parse(item.EffectData.Arg2, CultureInfo.InvariantCulture) / 2f);
					float helmAndArmorDurabilityValue = Mathf.Ceil(item.AttritionData.Durability);
					helmAndArmorProtectionLabel.text = helmAndArmorProtectionValue.ToString();
					helmAndArmorProtectionIntensityBars.SetIntensityBarValue(helmAndArmorProtectionValue);
					helmAndArmorEncumbranceLabel.text = helmAndArmorEncumbranceValue.ToString();
					helmAndArmorEncumbranceIntensityBars.SetIntensityBarValue(helmAndArmorEncumbranceValue);
					helmAndArmorDeflectionLabel.text = helmAndArmorDeflectionValue.ToString();
					helmAndArmorDeflectionIntensityBars.SetIntensityBarValue(helmAndArmorDeflectionValue);
					helmAndArmorDurabilityLabel.text = helmAndArmorDurabilityValue.ToString();
				}
				break;
			default:
				// Any other item type shows its effect description in the general container, and
				// only when it has an effect.
				if (item.ItemData.HasEffect)
				{
					generalContainer.SetActive(true);
					generalEffectDescriptionLabel.text = item.EffectData.EffectDescription;
				}
				break;
			}
		}

		/// <summary>
		/// Returns every optional part to hidden or empty, so each Populate call starts from the
		/// same state. This includes the durability bar and both effect texts, so values from the
		/// previous item never carry over.
		/// </summary>
		private void ResetPopUp()
		{
			playersheetButtonsContainer.SetActive(false);
			shopButtonsContainer.SetActive(false);
			buyButton.SetActive(false);
			sellButton.SetActive(false);
			repairButton.SetActive(false);
			itemQuantityOurDurabilityLabel.text = string.Empty;
			useButton.SetActive(false);
			itemDurabilityBar.gameObject.SetActive(false);
			generalContainer.SetActive(false);
			generalEffectDescriptionLabel.text = string.Empty;
			weaponEffectDescription.text = string.Empty;
			weaponContainer.SetActive(false);
			helmAndArmorContainer.SetActive(false);
		}

		public void OnCloseButtonClick()
		{
			if (OnItemDescriptionCloseButtonClick != null)
			{
				OnItemDescriptionCloseButtonClick();
			}
		}

		public void OnEquipButtonClick()
		{
			if (OnItemDescriptionEquipButtonClick != null)
			{
				OnItemDescriptionEquipButtonClick();
			}
		}

		public void OnUseButtonClick()
		{
			if (OnItemDescriptionUseButtonClick != null)
			{
				OnItemDescriptionUseButtonClick();
			}
		}

		public void OnDropButtonClick()
		{
			if (OnItemDescriptionDropButtonClick != null)
			{
				OnItemDescriptionDropButtonClick();
			}
		}

		public void OnBuyButtonClick()
		{
			if (OnItemDescriptionBuyButtonClick != null)
			{
				OnItemDescriptionBuyButtonClick();
			}
		}

		public void OnSellButtonClick()
		{
			if (OnItemDescriptionSellButtonClick != null)
			{
				OnItemDescriptionSellButtonClick();
			}
		}

		public void OnRepairButtonClick()
		{
			if (OnItemDescriptionRepairButtonClick != null)
			{
				OnItemDescriptionRepairButtonClick();
			}
		}
	}
}
