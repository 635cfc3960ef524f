/*
 * Fills one in-app shop card, either from an Item or from pack details, and reports taps to the
 * window with a string id. For an Item it shows one of three stat blocks: weapon stats scaled by
 * constant multipliers, helm and armor stats derived from the numeric arguments of an "Armor"
 * effect, or a general effect description. Both update paths run as coroutines. Each waits for
 * frame end, writes the labels and texture, waits for another frame end and then calls
 * Resources.UnloadUnusedAssets, so replaced textures can be freed.
 */
using Ui;
using System.Collections;
using System.Globalization;
using UnityEngine;

namespace Ui
{
    public class UIShopInAppItem : MonoBehaviour
    {
        /// <summary>
        /// Scale factors that turn raw item data into the numbers shown on the card; all of them
        /// are used only in CoroutineUpdateSlot.
        /// </summary>
        const int RANGER_MULTIPLIER = 4;
        const int DAMEGE_MULTIPLIER = 5;
        const int SPEED_MULTIPLIER = 5;
        const int DEFENSE_MULTIPLIER = 5;
        const int CRITICAL_MULTIPLIER = 3;
        const int PROTECTION_MULTIPLIER = 10;
        const int PROTECTION_SUBSTRACTION = 1;
        const float ENCUMBRANCE_DIVIDER = .05f;
        const int ENCUMBRANCE_SUBSTRACTION = 1;
        const int DEFLECTION_DIVISOR = 2;

        /// <summary>
        /// Holds an item id string, not a numeric index, and is passed unchanged to
        /// OnInAppItemTaped.
        /// </summary>
        [SerializeField] private string slot;
        [SerializeField] private UIShopWindow window;
        [SerializeField] private UILabel nameLabel;
        [SerializeField] private UITexture texture;
        [SerializeField] private UILabel inAppDescription;
        [SerializeField] private UILabel priceLabel;
        [SerializeField] private GameObject bestDealContainer;
        [SerializeField] private GameObject topSellerConatiner;
        [SerializeField] private GameObject takeALookContainer;
        [SerializeField] private GameObject percentConatiner;
        [SerializeField] private UILabel percentLabel;

        [Header("Weapon")]
        [SerializeField] private GameObject weaponContainer;
        [SerializeField] private UILabel weaponRangeLabel;
        [SerializeField] private UILabel weaponDamageLabel;
        [SerializeField] private UILabel weaponSpeedLabel;
        [SerializeField] private UILabel weaponDefenseLabel;
        [SerializeField] private UILabel weaponCriticalLabel;
        [SerializeField] private UILabel weaponDurabilityLabel;

        [Header("Helm and Armor")]
        [SerializeField] private GameObject helmAndArmorContainer;
        [SerializeField] private UILabel helmAndArmorProtectionLabel;
        [SerializeField] private UILabel helmAndArmorEncumbranceLabel;
        [SerializeField] private UILabel helmAndArmorDeflectionLabel;
        [SerializeField] private UILabel helmAndArmorDurabilityLabel;

        [Header("General")]
        [SerializeField] private GameObject generalContainer;
        [SerializeField] private UILabel generalEffectDescriptionLabel;


        public void SetSlot(string itemId)
        {
            slot = itemId;
        }

        public void OnTap()
        {
            window.OnInAppItemTaped(slot);
        }

        public void UpdateSlot(Item item, string price)
        {
            StartCoroutine(CoroutineUpdateSlot(item, price));
        }

        private IEnumerator CoroutineUpdateSlot(Item item, string price)
        {
            yield return new WaitForEndOfFrame();
            if (item != null)
            {
                nameLabel.text = item.ItemData.Name;
                texture.mainTexture = ItemsManager.GetItemResourcesTexture(item);
                // The price label is optional and is skipped when it is unassigned.
                if (priceLabel != null)
                {
                    priceLabel.text = price;
                }
                // Each branch turns on its own stat block and hides the other two. A helm or armor
                // without an "Armor" effect, or any other type without an effect, changes none of
                // the blocks, so they keep their previous visibility.
                switch (item.ItemData.Type)
                {
                    case ItemData.TypeEnum.Weapon:
                        weaponContainer.SetActive(true);
                        helmAndArmorContainer.SetActive(false);
                        generalContainer.SetActive(false);
                        // Floor and Ceil make every weapon stat a whole number. Example: range 9
                        // gives floor(3 * 4) = 12, damage 2.3 gives floor(11.5) = 11, speed 1.1
                        // gives ceil(5.5) = 6, and critical 0.5 gives ceil(1.5) = 2.
                        float weaponRangeValue = Mathf.Floor(Mathf.Sqrt(item.WeaponData.Range) * RANGER_MULTIPLIER);
                        float weaponDamageValue = Mathf.Floor(item.WeaponData.Damage * DAMEGE_MULTIPLIER);
                        float weaponSpeedValue = Mathf.Ceil(item.WeaponData.Speed * SPEED_MULTIPLIER);
                        float weaponDefenseValue = Mathf.Floor(item.WeaponData.Defense * DEFENSE_MULTIPLIER);
                        float weaponCriticalValue = Mathf.Ceil(item.WeaponData.Critical * CRITICAL_MULTIPLIER);
                        weaponRangeLabel.text = weaponRangeValue.ToString();
                        weaponDamageLabel.text = weaponDamageValue.ToString();
                        weaponSpeedLabel.text = weaponSpeedValue.ToString();
                        weaponDefenseLabel.text = weaponDefenseValue.ToString();
                        weaponCriticalLabel.text = weaponCriticalValue.ToString();
                        weaponDurabilityLabel.text = item.AttritionData.Durability.ToString();
                        break;
                    case ItemData.TypeEnum.Helm:
                    case ItemData.TypeEnum.Armor:
                        if (item.ItemData.HasEffect)
                        {
                            if (item.EffectData.EffectId == "Armor")
                            {
                                helmAndArmorContainer.SetActive(true);
                                weaponContainer.SetActive(false);
                                generalContainer.SetActive(false);
                                // Arg0 to Arg2 are parsed with the invariant culture, so a '.'
                                // decimal point works whatever the device locale; a string that
                                // does not parse throws and ends the coroutine before the unload
                                // step. Example: Arg0 "1.25" gives ceil(0.25 * 10) = 3, Arg1
                                // "0.75" gives (0.75 - 1) / -0.05, about 5, and Arg2 "5" gives
                                // floor(2.5) = 2. Encumbrance alone is not rounded, so it can show
                                // a fraction.
                                float helmAndArmorProtectionValue = Mathf.CeilToInt((float.Parse(item.EffectData.Arg0, CultureInfo.InvariantCulture) - PROTECTION_SUBSTRACTION) * PROTECTION_MULTIPLIER);
                                float helmAndArmorEncumbranceValue = (float.Parse(item.EffectData.Arg1, CultureInfo.InvariantCulture) - ENCUMBRANCE_SUBSTRACTION) / -ENCUMBRANCE_DIVIDER;
                                float helmAndArmorDeflectionValue = Mathf.FloorToInt(float.Parse(item.EffectData.Arg2, CultureInfo.InvariantCulture) / DEFLECTION_DIVISOR);
                                helmAndArmorProtectionLabel.text = helmAndArmorProtectionValue.ToString();
                                helmAndArmorEncumbranceLabel.text = helmAndArmorEncumbranceValue.ToString();
                                helmAndArmorDeflectionLabel.text = helmAndArmorDeflectionValue.ToString();
                                helmAndArmorDurabilityLabel.text = item.AttritionData.Durability.ToString();
                            }
                        }
                        break;
                    default:
                        if (item.ItemData.HasEffect)
                        {
                            generalContainer.SetActive(true);
                            weaponContainer.SetActive(false);
                            helmAndArmorContainer.SetActive(false);
                            generalEffectDescriptionLabel.text = item.EffectData.EffectDescription;
                        }
                        break;
                }
            }
            else
            {
                texture.mainTexture = null;
                weaponContainer.SetActive(false);
                helmAndArmorContainer.SetActive(false);
                generalContainer.SetActive(false);
            }
            yield return new WaitForEndOfFrame();
            Resources.UnloadUnusedAssets();
        }



        public void UpdatePackSlot(string packName, string textureName, string description, string price, bool useTakeALook, bool bestDeal, bool topSeller, bool useMore, bool useOff, int percent)
        {
            StartCoroutine(CoroutineUpdatePackSlot(packName, textureName, description, price, useTakeALook, bestDeal, topSeller, useMore, useOff, percent));
        }

        /// <summary>
        /// Unlike the item path, this path writes nameLabel, texture and the badges
        /// unconditionally, so every one of those references must be assigned.
        /// </summary>
        private IEnumerator CoroutineUpdatePackSlot(string packName, string textureName, string description, string price, bool useTakeALook, bool bestDeal, bool topSeller, bool useMore, bool useOff, int percent)
        {
            yield return new WaitForEndOfFrame();
            nameLabel.text = packName;
            texture.mainTexture = ItemsManager.GetInAppTexture(textureName);
            if (priceLabel != null)
            {
                priceLabel.text = price;
            }
            // The badges come straight from the flags. When both useMore and useOff are true, the
            // percent container shows and the "off" text wins because it is written last. When
            // neither is set, the label keeps its old text but is hidden.
            takeALookContainer.SetActive(useTakeALook);
            bestDealContainer.SetActive(bestDeal);
            topSellerConatiner.SetActive(topSeller);
            percentConatiner.SetActive(useMore || useOff);
            if (useMore)
            {
                percentLabel.text = percent + "% more!";
            }
            if (useOff)
            {
                percentLabel.text = percent + "% off!";
            }
            inAppDescription.text = description;
            // A pack never shows an item stat block, so all three are hidden.
            generalContainer.SetActive(false);
            weaponContainer.SetActive(false);
            helmAndArmorContainer.SetActive(false);
            yield return new WaitForEndOfFrame();
            Resources.UnloadUnusedAssets();
        }
    }
}
