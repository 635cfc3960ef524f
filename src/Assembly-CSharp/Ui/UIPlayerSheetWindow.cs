/*
 * Drives the player sheet panel: showing and hiding it, filling stat and money labels from raw
 * character values, and refreshing backpack and equipment slots. Slot drags and taps are turned
 * into callbacks that carry the first letter of the slot type's enum name plus a slot index. A
 * move is forwarded only when the target type appears in the source type's move-possibility list.
 * Close starts a countdown that Update finishes by hiding the panel, and Show cancels any pending
 * close.
 */
using System;
using System.Collections.Generic;
using KiPowers;
using UnityEngine;


namespace Ui
{
    public class UIPlayerSheetWindow : UIBaseWindow
    {
        /// <summary>
        /// Seconds of unscaled time between Close and the panel actually being hidden.
        /// </summary>
        private const float TIME_TO_CLOSE = 0.6f;

        /// <summary>
        /// Divisors that turn raw character values into the attribute scores shown by
        /// SetPlayerStats.
        /// </summary>
        private const int MIGHT_DIVISOR = 5;
        private const int DEXTERITY_DIVISOR = 10;
        private const int VITALITY_DIVISOR = 20;
        private const int SPIRIT_DIVISOR = 20;

        /// <summary>
        /// Constants for the attack, defense, parry and armor lines of SetPlayerStats; the worked
        /// examples are there.
        /// </summary>
        private const int ATTACK_DIVISOR = 5;
        private const int DEFENSE_DIVISOR = 5;
        private const int DEFENSE_ADDITION = 25;
        private const int PARRY_DIVISOR = 1;
        private const int PARRY_SUBSTRACT = 1;
        private const int PARRY_MULTIPLIER_1 = 100;
        private const int PARRY_MULTIPLIER_2 = -1;
        private const int ARMOR_SUBSTRACT = 1;
        private const int ARMOR_MULTIPLIER = 100;


        /// <summary>
        /// Only the first letter of each name reaches the move and tap callbacks. So Deprecated and
        /// D both arrive as 'D', and E and Emblem both arrive as 'E'.
        /// </summary>
        public enum PlayerSheetSlotTypeEnum : int
        {
            R, K, B, E, Deprecated, D, Emblem
        }

        [SerializeField, Header("Foward Sprites and Buttons: ")]
        private GameObject closeButton;
        [SerializeField]
        private GameObject dropItemsBox;
        [SerializeField]
        private UIPlayerSheetButton containerButtons;
        [SerializeField]
        private UILabel monLabel;

        [SerializeField, Header("Scroll Views: ")]
        private UIScrollView mainScrollView;
        [SerializeField]
        private UIScrollView inventoryScrollView;
        [SerializeField]
        private UIScrollView kipowersScrollView;
        [SerializeField]
        private UIScrollView questScrollView;

        [Header("Character Stats: ")]
        [SerializeField]
        private UILabel levelLabel;
        [SerializeField]
        private UILabel healthLabel;
        [SerializeField]
        private UILabel kiLabel;
        [SerializeField]
        private UILabel mightLabel;
        [SerializeField]
        private UILabel dexterityLabel;
        [SerializeField]
        private UILabel vitalityLabel;
        [SerializeField]
        private UILabel spiritLabel;
        [SerializeField]
        private UILabel attackLabel;
        [SerializeField]
        private UILabel defenseLabel;
        [SerializeField]
        private UILabel parryLabel;
        [SerializeField]
        private UILabel damageLabel;
        [SerializeField]
        private UILabel armorLabel;
        [SerializeField]
        private UILabel totalXpLabel;
        [SerializeField]
        private UIProgressBar nextLevelProgressBar;
        [SerializeField]
        private UILabel nextLevelXpLabel;

        [Header("Inventory: ")]
        [SerializeField]
        private UILabel backpackCapacityLabel;
        [SerializeField]
        private UIGrid itemSlotGrid;
        [SerializeField]
        private UIPlayerSheetItemAndKiPower[] itemReadySlot;
        [SerializeField]
        private UIPlayerSheetItemAndKiPower[] itemEquipSlot;
        [SerializeField]
        private UIPlayerSheetItemAndKiPower[] itemSlot;
        [SerializeField]
        private GameObject[] itemSlotBackground;

        [Header("Ki Powers: ")]
        [SerializeField]
        private GameObject kiPowerGrid;
        [SerializeField]
        private UIPlayerSheetItemAndKiPower[] kiPowerSlot;
        [SerializeField]
        private UIPlayerSheetItemAndKiPower[] kiPowerReadySlot;
        [SerializeField]
        private UILabel kiPowersUnassignedPoitsLabel;

        [Header("Skills: ")]
        [SerializeField]
        private GameObject skillGrid;
        [SerializeField]
        private UIPlayerSheetSkill[] skillSlot;
        [SerializeField]
        private UILabel skillsUnassignedPoitsLabel;


        [Header("Move Possibilities: ")]
        [SerializeField]
        private List<PlayerSheetSlotTypeEnum> kiPowerMovePossibilities;
        [SerializeField]
        private List<PlayerSheetSlotTypeEnum> kiPowerReadyMovePossibilities;
        [SerializeField]
        private List<PlayerSheetSlotTypeEnum> itemSlotMovePossibilities;
        [SerializeField]
        private List<PlayerSheetSlotTypeEnum> itemEquipSlotMovePossibilities;
        [SerializeField]
        private List<PlayerSheetSlotTypeEnum> itemReadyMovePossibilities;

        private UISprite[] kiPowerSlotSprite;
        private UISprite[] kiPowerReadySlotSprite;

        /// <summary>
        /// Set by Close; cleared by Show or when the countdown in Update ends.
        /// </summary>
        private bool delayToClose;
        /// <summary>
        /// Seconds left before a pending close hides the panel. It is reset to TIME_TO_CLOSE on
        /// Show and after each completed close.
        /// </summary>
        private float delayCounter;

        /// <summary>
        /// Each flag is true between its scroll view's drag-start and drag-finish handlers.
        /// </summary>
        private bool isMovingMainScrollView;
        private bool isMovingInventoryScrollView;
        private bool isMovingKiPowersScrollView;
        private bool isMovingQuestScrollView;

        public bool IsMovingMainScrollView
        {
            get { return isMovingMainScrollView; }
        }

        public bool IsMovingInventoryScrollView
        {
            get { return isMovingInventoryScrollView; }
        }

        public bool IsMovingKiPowersScrollView
        {
            get { return isMovingKiPowersScrollView; }
        }

        public bool IsMovingQuestScrollView
        {
            get { return isMovingQuestScrollView; }
        }

        public override void Initialize()
        {
            // Leaves the panel invisible, inactive and without its navigation buttons, so nothing
            // shows until Show is called.
            SetStartPosition();
            DisableInteraction();
            Panel.alpha = 0;
            Deactivate();
            DisablePlayerSheetFoward();
            containerButtons.Init();
        }

        public override void Show()
        {
            Activate();
            Panel.alpha = 1;
            EnableInteraction();
            EnablePlayerSheetFoward();
            // Clearing the flag cancels a close that is still counting down, so reopening quickly
            // is not undone by the earlier Close.
            delayToClose = false;
            delayCounter = TIME_TO_CLOSE;

        }

        public override void Close()
        {
            SetStartPosition();
            DisablePlayerSheetFoward();
            DisableInteraction();
            // The panel stays visible until the countdown in Update runs out; only then is it set
            // to alpha 0 and deactivated.
            delayToClose = true;
        }

        public Action OnClosedPosition;
        public Action OnCloseButtonClicked;
        public Action<char, int, char, int> OnKiPowerMove;
        public Action<char, int, char, int> OnItemMove;
        public Action<char, int> OnTapKiPower;
        public Action<char, int> OnTapItem;
        public Action<SkillData.IdEnum> OnTapSkill;

        void Start()
        {
            if (mainScrollView != null)
            {
                mainScrollView.onDragStarted += OnMainScrollViewDragStart;
                mainScrollView.onDragFinished += OnMainScrollViewDragFinish;
            }

            if (inventoryScrollView != null)
            {
                inventoryScrollView.onDragStarted += OnInventoryScrollViewDragStart;
                inventoryScrollView.onDragFinished += OnInventoryScrollViewDragFinish;
            }
        }

        void Update()
        {
            if (delayToClose)
            {
                if (delayCounter > 0)
                {
                    // Unscaled time keeps the countdown running even when Time.timeScale is 0. For
                    // example, at 60 fps (about 0.0167 s per frame) the 0.6 s delay ends after
                    // roughly 36 frames.
                    delayCounter -= Time.unscaledDeltaTime;
                }
                else if (delayCounter <= 0)
                {
                    // Runs on the first frame after the counter reaches zero or below, then resets
                    // the counter for the next Close.
                    this.Panel.alpha = 0;
                    Deactivate();
                    delayToClose = false;
                    delayCounter = TIME_TO_CLOSE;
                }
            }
        }

        void EnablePlayerSheetFoward()
        {
            this.containerButtons.gameObject.SetActive(true);
            this.containerButtons.enabled = true;
            this.closeButton.SetActive(true);
            this.containerButtons.SetCurrentButton(0);       
        }

        void DisablePlayerSheetFoward()
        {
            this.containerButtons.enabled = false;
            this.containerButtons.gameObject.SetActive(false);
            this.closeButton.SetActive(false); 
            // The drop-items box is only hidden here; EnablePlayerSheetFoward does not show it
            // again.
            this.dropItemsBox.SetActive(false); 
        }

        void UpdateEquipmentAndReadySlots(EquipmentManager equipment)
        {
            // The loop bound comes from the equipment, so itemEquipSlot needs at least that many
            // entries; null entries are skipped.
            for (int i = 0; i < equipment.Slots.Length; i++)
            {
                if (itemEquipSlot[i] != null)
                {
                    itemEquipSlot[i].UpdateSlotItem(equipment.Slots[i]);
                }                
            }
        }

        void UpdateItemSlots(Backpack backpack)
        {
            // The label reads packed over total capacity, e.g. "12/20".
            backpackCapacityLabel.text = backpack.GetQuantityOfItemsPacked() + "/" + backpack.GetTotalCapacity();

            // itemSlot needs a non-null entry for every backpack slot.
            for (int i = 0; i < backpack.Slots.Length; i++)
            {
                itemSlot[i].UpdateSlotItem(backpack.Slots[i]);
            }
        }

        public void UpdateKiPowers(Dictionary<KiPowerBase.IdEnum, KiPowerBase> kiPowers, Dictionary<KiPowerBase.IdEnum, int> playerKiPowersLevel)
        {
        }

        public void UpdateReadyKiPowers(Dictionary<KiPowerBase.IdEnum, KiPowerBase> kiPowers, KiPowerBase.IdEnum[] readyKipowers)
        {
        }

        public void UpdateSkills(Dictionary<SkillData.IdEnum, SkillData> skills)
        {
        }

        public void UpdateSkillUnassignedPoints(int quantity)
        {
        }

        public void UpdatePlayerMoney(int money)
        {
            // "#,###0" groups thousands with the current culture's separator. For example, 1234567
            // prints as "1,234,567" and 0 prints as "0".
            this.monLabel.text = money.ToString("#,###0");
        }

        public void SetPlayerStats(int level, float currentHealth, float normalHealth, float currentKi, float normalKi,
            int baseAttack, int baseDefense, float defensePower, float attackPower, float weaponDamage, float toughness, 
            float totalXp, int currentLevelXp, int nextLevelXp)
        {
            // Might uses float division: attackPower 23 gives 4.6, floored to 4. Dexterity divides
            // two ints first, so baseAttack 47 becomes 4 before FloorToInt. Vitality works like
            // might: normalHealth 250 gives 12.5, floored to 12.
            mightLabel.text = Mathf.FloorToInt(attackPower/MIGHT_DIVISOR).ToString();
            dexterityLabel.text = Mathf.FloorToInt(baseAttack/DEXTERITY_DIVISOR).ToString();
            vitalityLabel.text = Mathf.FloorToInt(normalHealth/VITALITY_DIVISOR).ToString();
            spiritLabel.text = Mathf.FloorToInt(normalKi/SPIRIT_DIVISOR).ToString();

            levelLabel.text = level.ToString();
            // Current values are rounded to whole numbers; maximums print as their float text.
            healthLabel.text = Mathf.RoundToInt(currentHealth).ToString() + "/" + normalHealth;
            kiLabel.text = Mathf.RoundToInt(currentKi).ToString() + "/" + normalKi;

            // Both lines use integer division. Examples: baseAttack 47 gives 9, and baseDefense 10
            // gives (10 + 25) / 5 = 7.
            attackLabel.text = Mathf.FloorToInt(baseAttack / ATTACK_DIVISOR).ToString();
            defenseLabel.text = Mathf.FloorToInt((baseDefense + DEFENSE_ADDITION) / DEFENSE_DIVISOR).ToString();
            // This works out to (1 - 1/defensePower) × 100. For example, defensePower 1.25 gives
            // 1/1.25 = 0.8; minus 1 is -0.2; times 100 and then -1 gives 20, shown as "20%".
            parryLabel.text = Mathf.FloorToInt((((PARRY_SUBSTRACT/defensePower)-PARRY_DIVISOR) * PARRY_MULTIPLIER_1 * PARRY_MULTIPLIER_2)).ToString() + "%";
            // Example: attackPower 12 times weaponDamage 1.5 shows 18.
            damageLabel.text = Mathf.FloorToInt(attackPower * weaponDamage).ToString();
            // Example: toughness 1.5 gives (1.5 - 1) × 100 = "50%".
            armorLabel.text = Mathf.FloorToInt((toughness - ARMOR_SUBSTRACT) * ARMOR_MULTIPLIER).ToString() + "%";

            totalXpLabel.text = Mathf.FloorToInt(totalXp).ToString("#,###0");
            // XP still needed for the next level. For example, nextLevelXp 2000 and totalXp 1500
            // show "500".
            nextLevelXpLabel.text = Mathf.CeilToInt(nextLevelXp - totalXp).ToString("#,###0");
            // Fraction of the current level completed. With currentLevelXp 1000, nextLevelXp 2000
            // and totalXp 1500, the bar gets (1500 - 1000) / (2000 - 1000) = 0.5.
            nextLevelProgressBar.value = (totalXp - currentLevelXp) / (nextLevelXp - currentLevelXp);
        }

        public void UpdateKiPowersUnassignedPoints(int quantity)
        {
        }

        public KiPowerBase.IdEnum GetKiPowerIDBySlot(int index)
        {
            // index must lie within kiPowerSlot.
            return kiPowerSlot[index].KiPowerID;
        }

        /// <summary>
        /// The ki power chain and the item chain are tested separately, but each source type
        /// matches at most one branch, so at most one callback fires. Types D and Emblem match no
        /// branch.
        /// </summary>
        public void KiPowerOurItemMove(PlayerSheetSlotTypeEnum type, int slot, PlayerSheetSlotTypeEnum surfaceType, int surfaceSlot)
        {
            if (type == PlayerSheetSlotTypeEnum.K)
            {
                if (kiPowerMovePossibilities.Contains(surfaceType))
                {
                    if (OnKiPowerMove != null)
                    {
                        // Source and target are sent as first letters with their indices. For
                        // example, K slot 3 dropped onto R slot 0 becomes ('K', 3, 'R', 0).
                        OnKiPowerMove((type.ToString())[0], slot, surfaceType.ToString()[0], surfaceSlot);
                    }
                }
            }
            else if (type == PlayerSheetSlotTypeEnum.R)
            {
                if (kiPowerReadyMovePossibilities.Contains(surfaceType))
                {
                    if (OnKiPowerMove != null)
                    {
                        OnKiPowerMove((type.ToString())[0], slot, surfaceType.ToString()[0], surfaceSlot);
                    }
                }
            }


            if (type == PlayerSheetSlotTypeEnum.B)
            {
                if (itemSlotMovePossibilities.Contains(surfaceType))
                {
                    if (OnItemMove != null)
                    {
                        OnItemMove((type.ToString())[0], slot, surfaceType.ToString()[0], surfaceSlot);
                    }
                }
            }
            else if (type == PlayerSheetSlotTypeEnum.E)
            {
                if (itemEquipSlotMovePossibilities.Contains(surfaceType))
                {
                    if (OnItemMove != null)
                    {
                        OnItemMove((type.ToString())[0], slot, surfaceType.ToString()[0], surfaceSlot);
                    }
                }
            }
            else if (type == PlayerSheetSlotTypeEnum.Deprecated)
            {
                if (itemReadyMovePossibilities.Contains(surfaceType))
                {
                    if (OnItemMove != null)
                    {
                        OnItemMove((type.ToString())[0], slot, surfaceType.ToString()[0], surfaceSlot);
                    }
                }
            }
        }

        public void SetInventoryCapacity(Backpack backpack)
        {
            for (int i = 0; i < backpack.Slots.Length; i++)
            {
                // Backgrounds up to the backpack size are shown and the rest hidden, so
                // itemSlotBackground needs at least Slots.Length entries. For example, 20 slots
                // with 30 backgrounds turns on indices 0–19 and turns off 20–29.
                itemSlotBackground[i].SetActive(true);
            }

            for (int i = backpack.Slots.Length; i < itemSlotBackground.Length; i++)
            {
                itemSlotBackground[i].SetActive(false);
            }
        }

        public void UpdatePlayerSheetItems(Backpack backpack, EquipmentManager equipment)
        {
            // Refreshes backgrounds, backpack contents and equipment in one call; each step reads
            // only its own argument.
            SetInventoryCapacity(backpack);
            UpdateItemSlots(backpack);
            UpdateEquipmentAndReadySlots(equipment);
        }

        public void OnItemOurKiPowerStarDrag(PlayerSheetSlotTypeEnum type)
        {
            if (type == PlayerSheetSlotTypeEnum.B)
            {
            }

            else if (type == PlayerSheetSlotTypeEnum.E)
            {
            }
        }

        public void OnItemOurKiPowerDragRelease(PlayerSheetSlotTypeEnum type)
        {
            if (type == PlayerSheetSlotTypeEnum.B)
            {
            }

            else if (type == PlayerSheetSlotTypeEnum.E)
            {
            }
        }

        public void onTapKiPower(PlayerSheetSlotTypeEnum type, int slot)
        {
            if (OnTapKiPower != null)
            {
                // Tap callbacks also receive only the first letter of the slot type, as moves do.
                OnTapKiPower((type.ToString())[0], slot);
            }
        }

        public void onTapItem(PlayerSheetSlotTypeEnum type, int slot)
        {
            if (OnTapItem != null)
            {
                OnTapItem((type.ToString())[0], slot);
            }
        }

        public void onTapSkill(SkillData.IdEnum id)
        {
            if (OnTapSkill != null)
            {
                OnTapSkill(id);
            }
        }

        public void OnCloseButtonClick()
        {
            // This method does not call Close; it only raises OnCloseButtonClicked.
            if (OnCloseButtonClicked != null)
            {
                OnCloseButtonClicked();
            }
        }

        public void IsOnClosedPosition()
        {
            // Returns nothing and only raises OnClosedPosition.
            if (OnClosedPosition != null)
            {
                OnClosedPosition();
            }
        }

        public void SetStartPosition()
        {
            // Called by both Initialize and Close to reset the container buttons.
            containerButtons.SetStartPosition();
        }




        private void OnMainScrollViewDragStart()
        {
            // Cleared by OnMainScrollViewDragFinish; Start hooks both handlers to mainScrollView
            // when it is assigned.
            this.isMovingMainScrollView = true;
        }

        private void OnMainScrollViewDragFinish()
        {
            this.isMovingMainScrollView = false;
        }

        private void OnInventoryScrollViewDragStart()
        {
            // Cleared by OnInventoryScrollViewDragFinish; Start hooks both handlers to
            // inventoryScrollView when it is assigned.
            this.isMovingInventoryScrollView = true;
        }

        private void OnInventoryScrollViewDragFinish()
        {
            this.isMovingInventoryScrollView = false;
        }

        private void OnKiPowersScrollViewDragStart()
        {
            this.isMovingKiPowersScrollView = true;
        }

        private void OnKiPowersScrollViewDragFinish()
        {
            this.isMovingKiPowersScrollView = false;
        }

        private void OnQuestScrollViewDragStart()
        {
            this.isMovingQuestScrollView = true;
        }

        private void OnQuestScrollViewDragFinish()
        {
            this.isMovingQuestScrollView = false;
        }

    }
}
