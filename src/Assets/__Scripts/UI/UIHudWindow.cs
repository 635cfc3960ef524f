/*
 * Drives the in-game heads-up display window. It shows and hides the panel, switches single
 * buttons and colliders on and off, keeps the money and charm labels current, and spawns
 * short-lived UI objects from prefabs: floating text, combat sprites, money popups, dialogue
 * boxes, interaction and item icons, and active-effect badges. Clicks on its buttons and on the
 * slidable ready item and Ki power selectors are passed on to the public Action fields that
 * outside code assigns, and most handlers skip a null delegate. Initialize must run first, because
 * it fills fields that later methods use and subscribes to the selectors' events. World positions
 * reach the UI through the main camera's viewport and then the UI camera. Parry icons are kept per
 * owning GameObject, so each owner has at most one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using KiPowers;
using UnityEngine;

namespace Ui {
    public class UIHudWindow : UIBaseWindow {
        /// <summary>
        /// The serialized references below are set in the Unity inspector. Most methods use them
        /// without null checks, so every reference a method touches must be assigned in the scene
        /// or prefab.
        /// </summary>
        [SerializeField]
        [Header("References:")]
        private UIWidget containerCombat = null;
        [SerializeField]
        private UIWidget containerInteractionIcons = null;
        [SerializeField]
        private UIWidget container3dItemIcons = null;
        [SerializeField]
        private TweenPosition containerResources = null;
        [SerializeField]
        private UIWidget containerCoins = null;
        [SerializeField]
        private UILabel labelMoney = null;
        [SerializeField]
        private UILabel labelCharm = null;
        [SerializeField]
        private GameObject moneyEarnedPrefab = null;
        [SerializeField]
        private UIWidget moneyEarnedContainer = null;
        [SerializeField]
        private UIAtlas kipowersAtlas = null;
        [SerializeField]
        private UIButton buttonExiteCombat = null;
        [SerializeField]
        private UIButton buttonChangeWeapon = null;
        /// <summary>
        /// These colliders are switched off and on by SetupPlayerSheetOpenMode and
        /// SetupPlayerSheetClosedMode. A disabled collider leaves the button's object active but
        /// stops NGUI from delivering touches to it.
        /// </summary>
        [SerializeField]
        [Header("Hud Colliders References:")]
        private Collider buttonHackCollider = null;
        [SerializeField]
        private Collider buttonPauseCollider = null;
        [SerializeField]
        private Collider buttonChangeWeaponCollider = null;
        [SerializeField]
        private Collider buttonPlayerSheetCollider = null;
        [SerializeField]
        private Collider buttonExitCombatCollider = null;
        [SerializeField]
        [Header("Floating Text Reference:")]
        private GameObject floatingTextPrefab = null;
        [SerializeField]
        [Header("Combat Sprite Reference:")]
        private GameObject combatSpritePrefab = null;
        /// <summary>
        /// Added to the target's viewport y in CombatSprite, so it is a fraction of the screen
        /// height: 0.1 lifts the sprite by a tenth of the screen.
        /// </summary>
        [SerializeField]
        private float spriteOffset = 0.0f;
        [SerializeField]
        private string criticalSpriteName = null;
        [SerializeField]
        private string stealthSpriteName = null;
        [SerializeField]
        [Header("Strike Counter References")]
        private GameObject strikeCounterContainer = null;
        [SerializeField]
        private UIWidget strikeCounterCaracterContainer = null;
        [SerializeField]
        private UISprite firstCaracter = null;
        [SerializeField]
        private UISprite secondCaracter = null;
        [SerializeField]
        private UISprite strikeCounterBackground = null;
        [SerializeField]
        private TweenAlpha strikeCounterCaracterContainerTweenAlpha = null;
        [SerializeField]
        private TweenAlpha strikeCounterBackgroundTweenAlpha = null;
        /// <summary>
        /// Digit sprite names indexed by digit value. ShowStrikeCounter reads indexes 0 to 9, so
        /// the array needs at least ten entries.
        /// </summary>
        [SerializeField]
        private string[] numberSpriteName = null;
        [SerializeField]
        private UILabel strikeCounterTextLabel = null;
        [SerializeField]
        private TweenAlpha strikeCounterTextTweenAlpha = null;
        /// <summary>
        /// Parallel to strikeCounterTexts: the text at index i is shown when the counter equals the
        /// number at index i. strikeCounterTexts therefore needs an entry for every index that can
        /// match here.
        /// </summary>
        [SerializeField]
        private int[] strikeCounterTextNumbers = null;
        [SerializeField]
        private string[] strikeCounterTexts = null;
        [SerializeField]
        [Header("Ready Items Reference:")]
        private GameObject readyItemsContainer = null;
        [SerializeField]
        private UISlidableButton readyItemsSlidableButton = null;
        /// <summary>
        /// Index into EquipmentManager.Slots of the first ready item slot; selector option i maps
        /// to slot firstReadyItemSlot + i.
        /// </summary>
        [SerializeField]
        private int firstReadyItemSlot = 0;
        [SerializeField]
        [Header("KiPowers Reference:")]
        private GameObject kiPowersContainer = null;
        [SerializeField]
        private UISlidableButton kipowersSlidableButton = null;
        [Header("Fps Label Reference:")]
        [SerializeField]
        private GameObject fps = null;
        [SerializeField]
        [Header("Parry Icon:")]
        private GameObject parryIconPrefab = null;
        [SerializeField]
        private GameObject duelParryIconPrefab = null;
        [Header("Block Icon:")]
        [SerializeField]
        private UIBlockIcon blockIcon = null;
        [Header("Dialogue Reference:")]
        [SerializeField]
        private Transform simpleDialoguePanel = null;
        [SerializeField]
        private GameObject simpleDialoguePrefab = null;
        [SerializeField]
        private GameObject extendedDialogue = null;
        [SerializeField]
        [Header("SmartObject Icon:")]
        private GameObject smartObjectIconPrefab = null;
        [SerializeField]
        [Header("Ui Item Icon:")]
        private GameObject ui3dItemIconPrefab = null;
        [SerializeField]
        [Header("Ui Active Effects:")]
        private UIGrid uiActiveEffectsGrid = null;
        [SerializeField]
        private GameObject uiActiveEffectPrefab = null;
        [SerializeField]
        [Header("Level Up:")]
        private GameObject levelUpContainer = null;
        [SerializeField]
        private UILabel levelLabel = null;
        [SerializeField]
        [Header("CinematicBars")]
        private UICinematicBarComponent uiCinematicsBarComponent = null;
        [SerializeField]
        [Header("Ako Vendors")]
        private GameObject akoVendorsContainer = null;
        [SerializeField]
        private GameObject smithButton = null;
        [SerializeField]
        private GameObject merchantButton = null;
        [SerializeField]
        private GameObject cookButton = null;
        [SerializeField]
        private GameObject priestButton = null;
        [SerializeField]
        private GameObject worldMapButton = null;
        [SerializeField]
        private GameObject iapVendorButton = null;

        /// <summary>
        /// Callbacks assigned by outside code. The click and selection handlers further down invoke
        /// them.
        /// </summary>
        public Action OnOutsideButtonPlayerBustClick = null;
        public Action OnOutsideButtonPauseClick = null;
        public Action OnOutsideButtonHackClick = null;
        public Action<char, int> OnOutsideReadyItemReadyItemOptionConfirmed = null;
        public Action<int> OnOutsideKipowerOptionConfirmed = null;
        public Action<GameObject> OnOutsideParryIconClick;
        public Action OnOutsideChangeWeaponButtonClick = null;
        public Action OnExitCombatButtonClick = null;
        public Action OnReadyItemCooldownEnd = null;
        public Action OnOutsideSmithButtonClick = null;
        public Action OnOutsideMerchantButtonClick = null;
        public Action OnOutsideCookButtonClick = null;
        public Action OnOutsidePriestButtonClick = null;
        public Action OnOutsideWorldMapButtonClick = null;
        public Action OnOutsideIAPVendorButtonClick = null;
        
        private const float READY_ITEMS_AND_KIPOWER_COOLDOWN_TIME = 1.5f;

        private Vector3 spritePositon = Vector3.zero;
        private Vector3 instancePosition = Vector3.zero;
        /// <summary>
        /// Number of equipment slots that IsAllReadyItemsSlotsEmpty scans, starting at
        /// firstReadyItemSlot.
        /// </summary>
        private int NUMBER_OF_READY_ITEMS_SLOTS = 4;

        private int currentItemReady = 0;
        private int currentKiPower = 0;

        /// <summary>
        /// Local position of the tens digit, captured in Initialize. The two-digit layouts restore
        /// it after the one-digit layout has moved that sprite to the origin.
        /// </summary>
        private Vector3 strikeCounterFirstCaracterStartPosition = Vector3.zero;

        private UIHudExtendedDialogueComponent extendedDialogueComponent = null;
        /// <summary>
        /// Atlas holding the "GUI_inventory_none" sprite. It is looked up once in Initialize and
        /// used by UpdateReadyItemSprite when an item's own sprite is in no item atlas.
        /// </summary>
        private UIAtlas inventoryNoneAtlas = null;
        
        /// <summary>
        /// Maps each owning GameObject to its live parry icon. An owner with no entry has no icon,
        /// and CreateParryIcon checks exactly this before spawning one.
        /// </summary>
        private Dictionary<GameObject, UIParryIcon> parryIconsDictionary = null;

        private Vector3 activeEffectsNormalPosition;
        private bool isOnDuelMode = false;

        /// <summary>
        /// Must run once before the window is used, since it fills fields that other methods
        /// dereference. A second call would add a second subscription to each selector event, and
        /// the handlers would then fire twice.
        /// </summary>
        public override void Initialize() {
            extendedDialogueComponent = extendedDialogue.GetComponent<UIHudExtendedDialogueComponent>();
            // The window starts hidden and non-interactive; Show undoes these three steps in
            // reverse order.
            DisableInteraction();
            Panel.alpha = 0;
            Deactivate();
            parryIconsDictionary = new Dictionary<GameObject, UIParryIcon>();
            strikeCounterFirstCaracterStartPosition = firstCaracter.transform.localPosition;
            this.activeEffectsNormalPosition = this.uiActiveEffectsGrid.transform.localPosition;
            this.inventoryNoneAtlas = NguiUtils.FindAtlasThatContainsSprite("GUI_inventory_none", UIManager.Instance.ItemAtlas);
            kipowersSlidableButton.OnOptionConfirmed += OnKipowerOptionConfirmed;
            readyItemsSlidableButton.OnOptionConfirmed += OnReadyItemOptionConfirmed;
            readyItemsSlidableButton.OnCooldownOverForAllOptions += OnReadyItemsCooldownOver;
        }

        /// <summary>
        /// Order here is activate, make visible, then accept input. Close reverses it and drops
        /// input before the panel is hidden.
        /// </summary>
        public override void Show() {
                Activate();
                Panel.alpha = 1;
                EnableInteraction();
        }

        public override void Close() {
            DisableInteraction();
            Panel.alpha = 0;
            Deactivate();
        }
        
        /// <summary>
        /// Hides the HUD by alpha only and leaves its objects active. The colliders and selector
        /// inputs are therefore switched off explicitly, so the invisible buttons do not catch
        /// touches meant for the player sheet.
        /// </summary>
        public void SetupPlayerSheetOpenMode() {
            this.Panel.alpha = 0;
            this.buttonHackCollider.enabled = false;
            this.buttonPauseCollider.enabled = false;
            this.buttonChangeWeaponCollider.enabled = false;
            this.buttonPlayerSheetCollider.enabled = false;
            this.buttonExitCombatCollider.enabled = false;
            this.kipowersSlidableButton.DisableInput();
            this.readyItemsSlidableButton.DisableInput();
        }
        
        /// <summary>
        /// Exact inverse of SetupPlayerSheetOpenMode: alpha goes back to 1, and the same five
        /// colliders and two selector inputs are re-enabled.
        /// </summary>
        public void SetupPlayerSheetClosedMode() {
            this.Panel.alpha = 1;
            this.buttonHackCollider.enabled = true;
            this.buttonPauseCollider.enabled = true;
            this.buttonChangeWeaponCollider.enabled = true;
            this.buttonPlayerSheetCollider.enabled = true;
            this.buttonExitCombatCollider.enabled = true;
            this.kipowersSlidableButton.EnableInput();
            this.readyItemsSlidableButton.EnableInput();
        }

        /// <summary>
        /// Deactivates, rather than fades, the pause and player sheet buttons and both selectors.
        /// The hack, change weapon and exit combat buttons are left as they are. ShowHud turns the
        /// same four objects back on.
        /// </summary>
        public void HoverHud() {
            this.buttonPauseCollider.gameObject.SetActive(false);
            this.buttonPlayerSheetCollider.gameObject.SetActive(false);
            this.kipowersSlidableButton.gameObject.SetActive(false);
            this.readyItemsSlidableButton.gameObject.SetActive(false);
        }
        
        public void ShowHud() {
            this.buttonPauseCollider.gameObject.SetActive(true);
            this.buttonPlayerSheetCollider.gameObject.SetActive(true);
            this.kipowersSlidableButton.gameObject.SetActive(true);
            this.readyItemsSlidableButton.gameObject.SetActive(true);
        }

        public void SetActivePlayerSheetButton(bool active) {
            buttonPlayerSheetCollider.gameObject.SetActive(active);
        }

        public void SetActivePauseButton(bool active) {
            buttonPauseCollider.gameObject.SetActive(active);
        }
        
        /// <summary>
        /// Slides the resources panel with its position tween: it plays forward toward the tween's
        /// end position to show the panel, and in reverse back to its start to hide it.
        /// </summary>
        public void SetActiveResourcesUi(bool active) {
            if (active) {
                containerResources.PlayForward();
            } else {
                containerResources.PlayReverse();
            }
        }

        /// <summary>
        /// The custom format groups thousands with the current culture's separator. Its final 0
        /// makes a zero amount print as "0" rather than an empty string. For example, 1234567
        /// becomes "1,234,567" under an English culture.
        /// </summary>
        public void UpdateMoney(int money) {
            labelMoney.text = money.ToString("#,###0");
        }

        /// <summary>
        /// Spawns a "+quantity" popup anchored on the money label and parents it under
        /// moneyEarnedContainer. Zero or negative amounts spawn nothing.
        /// </summary>
        public void ShowMoneyEarned(int quantity) {
            if (quantity > 0) {
                UIMoneyEarnedComponent moneyPopup = Instantiate(moneyEarnedPrefab).GetComponent<UIMoneyEarnedComponent>();
                moneyPopup.gameObject.SetActive(true);
                moneyPopup.PopulateMoneyText("+"+quantity, Color.white, labelMoney.gameObject.transform);
                moneyPopup.transform.parent = moneyEarnedContainer.transform;
            }
        }
        
        /// <summary>
        /// Same popup as ShowMoneyEarned, but anchored on the charm label and with no check on
        /// quantity, so every call spawns one.
        /// </summary>
        public void ShowCharmEarned(int quantity) {
            UIMoneyEarnedComponent moneyPopup = Instantiate(moneyEarnedPrefab).GetComponent<UIMoneyEarnedComponent>();
            moneyPopup.gameObject.SetActive(true);
            moneyPopup.PopulateMoneyText("+"+quantity, Color.white, labelCharm.gameObject.transform);
            moneyPopup.transform.parent = moneyEarnedContainer.transform;
        }

        public void UpdateCharm(int quantity){
            labelCharm.text = quantity.ToString();
        }

        /// <summary>
        /// These three handlers forward a click only while the window's interaction is enabled and
        /// a callback is assigned. The change weapon, exit combat and vendor handlers further down
        /// check only the callback.
        /// </summary>
        public void ButtonPlayerBustOnClick() {
            if (InteractionEnabled && OnOutsideButtonPlayerBustClick != null) {
                OnOutsideButtonPlayerBustClick();
            }
        }

        public void ButtonPauseOnClick() {
            if (InteractionEnabled && OnOutsideButtonPauseClick != null) {
                OnOutsideButtonPauseClick();
            }
        }

        public void ButtonHackOnClick() {
            if (InteractionEnabled && OnOutsideButtonHackClick != null) {
                OnOutsideButtonHackClick();
            }
        }
        
        public void ShowCinematicBars() {
           this.uiCinematicsBarComponent.ShowCinematicBars();
        }

        public void CloseCinematicBars() {
            this.uiCinematicsBarComponent.CloseCinematicBars();
        }
        
        /// <summary>
        /// Places text above a character. Its head pivot goes from the main camera's world space to
        /// viewport coordinates (0 to 1 on each axis), then back out through the UI camera. The
        /// target must carry a CharacterComponent.
        /// </summary>
        public void FloatingText(GameObject target, string argText, Color argColor,
            HudManager.FloatingTextType argType, float viewportOffsetY = 0, bool clampWithinViewport = false) {
            
            Transform targetTransform = target.GetComponent<CharacterComponent>().HeadPivot;
            Vector3 targetViewportPoint = Camera.main.WorldToViewportPoint(targetTransform.position);
            targetViewportPoint.y = targetViewportPoint.y + viewportOffsetY;
            // Clamping keeps the text away from the screen edges: a head at viewport (0.9, 0.95)
            // is drawn at (0.775, 0.8).
            if (clampWithinViewport) {
                targetViewportPoint.x = Mathf.Clamp(targetViewportPoint.x, 0.225f, 0.775f);
                targetViewportPoint.y = Mathf.Clamp(targetViewportPoint.y, 0.2f, 0.8f);
            }
            
            // WorldToViewportPoint stores the distance from the main camera in z. Zeroing it keeps
            // that depth out of the UI camera conversion.
            targetViewportPoint.z = 0;
            GameObject floatingText = Instantiate(floatingTextPrefab);
            // Assigning transform.parent keeps the world transform. That is why the world position
            // is set after parenting, and why localScale is reset to one to undo the scale change
            // caused by reparenting.
            floatingText.transform.parent = transform;
            floatingText.transform.position = UIManager.Instance.UiCamera.ViewportToWorldPoint(targetViewportPoint);
            floatingText.transform.localScale = Vector3.one;
            floatingText.SetActive(true);
            // Besides text, colour and type, the component receives the final world position and
            // the offset used.
            floatingText.GetComponent<UIHudFloatingText>().PopulateFloatingText(argText, argColor, argType, floatingText.transform.position, viewportOffsetY);
        }

        /// <summary>
        /// Same viewport mapping as FloatingText, but with the fixed spriteOffset and no clamping.
        /// Only Critical and StealthKill pick a sprite name; any other type leaves the spawned
        /// sprite unconfigured.
        /// </summary>
        public void CombatSprite(GameObject target, HudManager.CombatSpriteType argType) {
            Transform targetTransform = target.GetComponent<CharacterComponent>().HeadPivot;
            Vector3 targetViewportPoint = Camera.main.WorldToViewportPoint(targetTransform.position);
            targetViewportPoint.y = targetViewportPoint.y + spriteOffset;
            targetViewportPoint.z = 0;
            GameObject combatSprite = Instantiate(combatSpritePrefab);
            combatSprite.transform.parent = transform;
            combatSprite.transform.position = UIManager.Instance.UiCamera.ViewportToWorldPoint(targetViewportPoint);
            combatSprite.transform.localScale = Vector3.one;
            combatSprite.SetActive(true);
            if (argType == HudManager.CombatSpriteType.Critical) {
                combatSprite.GetComponent<UIHudCombatSprites>().StartConfigureSprite(criticalSpriteName);
            } else if (argType == HudManager.CombatSpriteType.StealthKill) {
                combatSprite.GetComponent<UIHudCombatSprites>().StartConfigureSprite(stealthSpriteName);
            }
        }

        /// <summary>
        /// Shows the counter as one or two digit sprites. It also stops the fade tweens that
        /// HideStrikeCounter starts and forces both alphas back to 1.
        /// </summary>
        public void ShowStrikeCounter(int value) {
            // Show string
            if (value < 100) {
                // value - value % 10 is the value with its units dropped, which is positive only
                // from 10 upward. For 47 it is 40, so the tens sprite gets numberSpriteName[4] and
                // the units sprite numberSpriteName[7]. For 7 it is 0, so the one-digit branch
                // runs.
                if (value - (value % 10) > 0) {
                    // Caso passe de 10
                    strikeCounterCaracterContainerTweenAlpha.enabled = false;
                    strikeCounterBackgroundTweenAlpha.enabled = false;
                    strikeCounterCaracterContainer.alpha = 1;
                    strikeCounterBackground.alpha = 1;
                    secondCaracter.gameObject.SetActive(true);
                    secondCaracter.spriteName = numberSpriteName[value % 10];
                    firstCaracter.gameObject.SetActive(true);
                    firstCaracter.transform.localPosition = strikeCounterFirstCaracterStartPosition;
                    firstCaracter.spriteName = numberSpriteName[value / 10];
                } else {
                    // Caso só tenha um caracter
                    strikeCounterCaracterContainerTweenAlpha.enabled = false;
                    strikeCounterBackgroundTweenAlpha.enabled = false;
                    strikeCounterCaracterContainer.alpha = 1;
                    strikeCounterBackground.alpha = 1;
                    secondCaracter.gameObject.SetActive(false);
                    firstCaracter.gameObject.SetActive(true);
                    // A single digit is centred by moving the first sprite to the container
                    // origin. The two-digit branches put it back at the position captured in
                    // Initialize.
                    firstCaracter.transform.localPosition = Vector3.zero;
                    firstCaracter.spriteName = numberSpriteName[value];
                }
            } else {
                // Caso > 99
                strikeCounterCaracterContainerTweenAlpha.enabled = false;
                strikeCounterBackgroundTweenAlpha.enabled = false;
                strikeCounterCaracterContainer.alpha = 1;
                strikeCounterBackground.alpha = 1;
                secondCaracter.gameObject.SetActive(true);
                // Values of 100 or more are shown as 99, with both sprites set to the nine.
                secondCaracter.spriteName = numberSpriteName[9];
                firstCaracter.gameObject.SetActive(true);
                firstCaracter.transform.localPosition = strikeCounterFirstCaracterStartPosition;
                firstCaracter.spriteName = numberSpriteName[9];
            }
        }

        /// <summary>
        /// Re-enables the two fade tweens and restarts them from their start values, so hiding the
        /// counter again fades it from the beginning. A later ShowStrikeCounter disables them and
        /// restores full alpha.
        /// </summary>
        public void HideStrikeCounter() {
            strikeCounterCaracterContainerTweenAlpha.enabled = true;
            strikeCounterBackgroundTweenAlpha.enabled = true;
            strikeCounterCaracterContainerTweenAlpha.ResetToBeginning();
            strikeCounterCaracterContainerTweenAlpha.PlayForward();
            strikeCounterBackgroundTweenAlpha.ResetToBeginning();
            strikeCounterBackgroundTweenAlpha.PlayForward();
        }

        /// <summary>
        /// Looks up value in strikeCounterTextNumbers. On the first match it sets the matching text
        /// and restarts that text's fade; a value with no entry changes nothing.
        /// </summary>
        public void ShowStrikeCounterText(int value) {
            for (int i = 0; i < strikeCounterTextNumbers.Length; i++) {
                if (strikeCounterTextNumbers[i] == value) {
                    strikeCounterTextLabel.text = strikeCounterTexts[i];
                    strikeCounterTextTweenAlpha.ResetToBeginning();
                    strikeCounterTextTweenAlpha.PlayForward();
                    break;
                }
            }
        }

        /// <summary>
        /// Fired by the ready item selector. It passes the first character of the name of enum
        /// member E, which is 'E', plus the equipment slot for the option: with firstReadyItemSlot
        /// 6, option 2 maps to slot 8.
        /// </summary>
        public void OnReadyItemOptionConfirmed(int index) {
            OnOutsideReadyItemReadyItemOptionConfirmed (UIPlayerSheetWindow.PlayerSheetSlotTypeEnum.E.ToString()[0], firstReadyItemSlot + index);
        }

        /// <summary>
        /// For each selector option i this reads equipment slot firstReadyItemSlot + i, so Slots
        /// must reach that far.
        /// </summary>
        public void UpdateReadyItemSprite (EquipmentManager playerEquipment) {
            for (int i = 0; i < readyItemsSlidableButton.OptionsQuantity; i++) {
                if (playerEquipment.Slots[i + firstReadyItemSlot] != null) {
                    string spriteName = playerEquipment.Slots[i + firstReadyItemSlot].ItemData.SpriteIconName;
                    // The item's sprite may live in any of the item atlases, so the code searches
                    // for the one holding it. If none does, the option shows the placeholder
                    // sprite with quantity 0 but is still turned on.
                    UIAtlas atlas = NguiUtils.FindAtlasThatContainsSprite(spriteName, UIManager.Instance.ItemAtlas);
                    int quantity = playerEquipment.Slots[i + firstReadyItemSlot].ItemData.Quantity;
                    if (atlas != null) {
                        readyItemsSlidableButton.SetupOption(i, atlas, spriteName, quantity);
                    } else {
                        readyItemsSlidableButton.SetupOption(
                                i,
                                this.inventoryNoneAtlas,
                                "GUI_inventory_none",
                                0
                        );
                    }
                    readyItemsSlidableButton.TurnOnOption(i);
                } else if (!readyItemsSlidableButton.IsOptionInCooldown(i)) {
                    readyItemsSlidableButton.TurnOffOption(i);
                }
            }
        }

        /// <summary>
        /// Scans the four slots from firstReadyItemSlot through firstReadyItemSlot + 3 and stops at
        /// the first filled one. With firstReadyItemSlot 6, that is slots 6 to 9.
        /// </summary>
        public bool IsAllReadyItemsSlotsEmpty (EquipmentManager playerEquipment) {
            bool isEmpty = true;
            for (int i = firstReadyItemSlot; i < firstReadyItemSlot + NUMBER_OF_READY_ITEMS_SLOTS; i++) {
                if (playerEquipment.Slots[i] != null) {
                    isEmpty = false;
                    break;
                }
            }
            return isEmpty;
        }

        /// <summary>
        /// Relays the selector's all-cooldowns-over event to OnReadyItemCooldownEnd when a callback
        /// is assigned.
        /// </summary>
        private void OnReadyItemsCooldownOver() {
            if (OnReadyItemCooldownEnd != null) {
                OnReadyItemCooldownEnd();
            }
        }

        public void ActiveReadyItems(bool active) {
            readyItemsContainer.SetActive(active);
        }

        /// <summary>
        /// equipedKiPowersIds needs at least one entry per selector option. An id of None turns
        /// that option off; any other id sets the option's active sprite and turns it on.
        /// </summary>
        public void UpdateKiPowerSprite (KiPowerBase.IdEnum[] equipedKiPowersIds) {
            for (int i = 0; i < kipowersSlidableButton.OptionsQuantity; i++) {
                if (equipedKiPowersIds[i] != KiPowerBase.IdEnum.None) {
                    kipowersSlidableButton.SetupOption(
                        i,
                        KiPowers.KiPowersManager.Instance.GetActiveSpriteName(equipedKiPowersIds[i])
                    );
                    kipowersSlidableButton.TurnOnOption(i);
                } else {
                    kipowersSlidableButton.TurnOffOption(i);
                }
            }
        }

        /// <summary>
        /// Unlike the ready item check, this scans the whole array it is given rather than a fixed
        /// count.
        /// </summary>
        public bool IsAllEquipedKiPowersSlotsEmpty (KiPowerBase.IdEnum[] equipedKiPowersIds) {
            bool isEmpty = true;
            for (int i = 0; i < equipedKiPowersIds.Length; i++) {
                if (equipedKiPowersIds[i] != KiPowerBase.IdEnum.None) {
                    isEmpty = false;
                    break;
                }
            }
            return isEmpty;
        }

        /// <summary>
        /// Forwards the chosen option index unchanged.
        /// </summary>
        public void OnKipowerOptionConfirmed(int index) {
            OnOutsideKipowerOptionConfirmed(index);
        }

        public void ActiveKiPowers(bool active) {
            kiPowersContainer.SetActive(active);
        }

        /// <summary>
        /// Each call creates a new dialogue object under simpleDialoguePanel and returns its
        /// component. The window keeps no reference to it, so the caller holds the only handle.
        /// </summary>
        public UIHudSimpleDialogueComponent ConfigureSimpleDialogue(HudManager.DialogLineStruct[] speechs, bool canSkip) {
            GameObject dialogue = Instantiate(simpleDialoguePrefab);
            dialogue.transform.parent = simpleDialoguePanel;
            dialogue.transform.localScale = Vector3.one;
            dialogue.SetActive(true);
            UIHudSimpleDialogueComponent comp = dialogue.GetComponent<UIHudSimpleDialogueComponent>();
            comp.ConfigureSimpleDialogue(speechs, canSkip);

            return comp;
        }

        /// <summary>
        /// The extended dialogue, unlike the simple one, is a single reused object that is
        /// activated and reconfigured on each call.
        /// </summary>
        public void ConfigureExtendedDialogue(HudManager.DialogLineStruct[] speechs, bool canAdvanceWithTap) {
            extendedDialogueComponent.gameObject.SetActive(true);
            extendedDialogueComponent.ConfigureExtendedDialogue(speechs, canAdvanceWithTap);
        }

        public void AdvanceExtendedDialog() {
            extendedDialogueComponent.AdvanceExtendedDialog();
        }

        /// <summary>
        /// Returns false until Initialize has cached the component.
        /// </summary>
        public bool IsPlayingExtendedDialogue() {
            return extendedDialogueComponent != null && !extendedDialogueComponent.IsDone();
        }

        /// <summary>
        /// Toggles the fps label. activeInHierarchy is also false when a parent is inactive; in
        /// that case the label is switched on even if it was already active itself.
        /// </summary>
        public void ShowFps() {
            if (fps.activeInHierarchy) {
                fps.SetActive(false);
            } else {
                fps.SetActive(true);
            }
        }

        /// <summary>
        /// Keeps at most one icon per owner: a second call for an owner that already has one does
        /// nothing, and a different target is ignored.
        /// </summary>
        public void CreateParryIcon(GameObject owner, Transform targetTranform, bool followTarget) {
            // Caso ainda não haja um ícone ativo para essa entidade
            if (!parryIconsDictionary.ContainsKey(owner)) {
                // Instantiate
                GameObject parryIcon = Instantiate(parryIconPrefab);
                parryIcon.transform.parent = containerCombat.transform;
                parryIcon.transform.localPosition = Vector3.zero;
                parryIcon.transform.localScale = Vector3.one;
                parryIcon.transform.rotation = Quaternion.identity;
                parryIcon.SetActive(true);
                parryIconsDictionary[owner] = parryIcon.GetComponent<UIParryIcon>();

                // With followTarget the icon is given the transform to track. Otherwise it is
                // positioned from the target once, here.
                if (followTarget) {
                    parryIconsDictionary[owner].SetTargetToFollow(targetTranform);
                } else {
                    parryIconsDictionary[owner].UpdatePositionBasedOnTarget(targetTranform);
                }
 
            }
        }
        
        public void ChangeParryIconToPerfect(GameObject owner) {
            if (parryIconsDictionary.ContainsKey(owner)) {
                parryIconsDictionary[owner].SetupPerfectState();
            }
        }
        
        /// <summary>
        /// Removes the entry at once while the icon's own destruction is delayed. As a result,
        /// CreateParryIcon can give the same owner a new icon before the old one is gone.
        /// </summary>
        public void ConfirmParryIcon(GameObject owner) {
            if (parryIconsDictionary.ContainsKey(owner)) {
                parryIconsDictionary[owner].ConfirmAndDestroyInADelayedTime();
                parryIconsDictionary[owner] = null;
                parryIconsDictionary.Remove(owner);
            }
        }

        /// <summary>
        /// Destroys the icon through its own method and forgets the owner; owners with no entry are
        /// ignored.
        /// </summary>
        public void DestroyParryIconOf(GameObject owner) {
            if (parryIconsDictionary.ContainsKey(owner)) {
                parryIconsDictionary[owner].DestroyParryIcon();
                parryIconsDictionary[owner] = null;
                parryIconsDictionary.Remove(owner);
            }
        }

        /// <summary>
        /// The clicked icon's collider is switched off first, so further taps on it are ignored.
        /// The owner is found by searching the dictionary for the entry whose icon is this object.
        /// If none matches, FirstOrDefault yields a default pair and the callback receives a null
        /// owner.
        /// </summary>
        public void ParryIconOnClick(GameObject parryIconClicked) {
            parryIconClicked.GetComponent<Collider>().enabled = false;
            if (OnOutsideParryIconClick != null) {
                OnOutsideParryIconClick(parryIconsDictionary.FirstOrDefault(item => item.Value.gameObject == parryIconClicked).Key);
            }
        }
        
        /// <summary>
        /// The single block icon is shared, so showing it again only retargets it.
        /// </summary>
        public void ShowBlockIcon(Transform targetTranform) {
            this.blockIcon.gameObject.SetActive(true);
            this.blockIcon.SetTargetToFollow(targetTranform);
        }
        
        public void DisableBlockIcon() {
            this.blockIcon.gameObject.SetActive(false);
        }

        /// <summary>
        /// Returns a new icon parented to containerInteractionIcons at its origin, with unit scale
        /// and no rotation. The window keeps no reference to it.
        /// </summary>
        public UISmartObjectIcon CreateUiSmartObjectIcon() {
            GameObject uiSmartObject = Instantiate(smartObjectIconPrefab);
            uiSmartObject.transform.parent = containerInteractionIcons.transform;
            uiSmartObject.transform.localPosition = Vector3.zero;
            uiSmartObject.transform.localScale = Vector3.one;
            uiSmartObject.transform.rotation = Quaternion.identity;
            uiSmartObject.SetActive(true);
            
            return uiSmartObject.GetComponent<UISmartObjectIcon>();
        }

        /// <summary>
        /// Same steps as CreateUiSmartObjectIcon, but under container3dItemIcons.
        /// </summary>
        public UI3dItemIcon CreateUi3dItemIcon() {
            GameObject ui3dItemIcon = Instantiate(ui3dItemIconPrefab);
            ui3dItemIcon.transform.parent = container3dItemIcons.transform;
            ui3dItemIcon.transform.localPosition = Vector3.zero;
            ui3dItemIcon.transform.localScale = Vector3.one;
            ui3dItemIcon.transform.rotation = Quaternion.identity;
            ui3dItemIcon.SetActive(true);
            
            return ui3dItemIcon.GetComponent<UI3dItemIcon>();
        }

        /// <summary>
        /// Ki power effect sprites come straight from kipowersAtlas, while item effects search the
        /// item atlases.
        /// </summary>
        public void CreateKipowerUiActiveEffect(string spriteName, float targetTime) {
            this.CreateUiActiveEffect(this.kipowersAtlas, spriteName, targetTime);
        }

        /// <summary>
        /// If no item atlas holds the sprite, no effect is created.
        /// </summary>
        public void CreateItemUiActiveEffect(string spriteName, float targetTime) {
            UIAtlas atlas = NguiUtils.FindAtlasThatContainsSprite(spriteName, UIManager.Instance.ItemAtlas);
            if (atlas != null) {
                this.CreateUiActiveEffect(atlas, spriteName, targetTime);
            }
        }
        
        /// <summary>
        /// Instantiates the effect prefab and sets it up with the atlas, sprite and target time. It
        /// then copies the prefab's local scale onto the new instance before activating it.
        /// </summary>
        private void CreateUiActiveEffect(UIAtlas atlas, string spriteName, float targetTime) {
            GameObject activeEffect = Instantiate(uiActiveEffectPrefab);
            UIActiveEffect uiActiveEffect = activeEffect.GetComponent<UIActiveEffect>();
            uiActiveEffect.Setup(
                atlas,
                spriteName,
                targetTime
            );
            activeEffect.transform.localScale = uiActiveEffectPrefab.transform.localScale;
            activeEffect.SetActive(true);
        }

        public void SetActiveChangeWeaponButton(bool active) {
            this.buttonChangeWeapon.gameObject.SetActive(active);
        }
        
        public void OnChangeWeaponButtonClick() {
            if (this.OnOutsideChangeWeaponButtonClick != null) {
                this.OnOutsideChangeWeaponButtonClick();
            }
        }

        public void SetActiveExitCombatButton(bool active) {
            this.buttonExiteCombat.gameObject.SetActive(active);
        }
        
        public void OnExitCombatButtonClicked() {
            if (this.OnExitCombatButtonClick != null) {
                this.OnExitCombatButtonClick();
            }
        }
        
        /// <summary>
        /// Activates the level up container and writes the level. CloseLevelUpNotification only
        /// hides the container, so the label keeps the last level shown.
        /// </summary>
        public void ShowLevelUpNotification(int level) {
            this.levelUpContainer.SetActive(true);
            this.levelLabel.text = level.ToString();
        }

        public void CloseLevelUpNotification() {
            this.levelUpContainer.SetActive(false);
        }
        
        /// <summary>
        /// Toggles the whole vendors container. The button setters below change only their own
        /// object, so a button switched on stays hidden while the container is off.
        /// </summary>
        public void SetVendorsButtonsActive(bool active) {
            this.akoVendorsContainer.SetActive(active);
        }
        
        public void SetSmithButtonActive(bool active) {
            this.smithButton.SetActive(active);
        }
        
        public void SetMerchantButtonActive(bool active) {
            this.merchantButton.SetActive(active);
        }
        
        public void SetCookButtonActive(bool active) {
            this.cookButton.SetActive(active);
        }
        
        public void SetPriestButtonActive(bool active) {
            this.priestButton.SetActive(active);
        }
        
        public void SetWorldMapButtonActive(bool active) {
            this.worldMapButton.SetActive(active);
        }
        
        public void SetIAPVendorButtonActive(bool active) {
            this.iapVendorButton.SetActive(active);
        }
        
        /// <summary>
        /// The vendor click handlers forward to their callbacks when one is assigned, with no
        /// interaction check.
        /// </summary>
        public void OnSmithButtonClick() {
            if (this.OnOutsideSmithButtonClick != null) {
                this.OnOutsideSmithButtonClick();
            }
        }
        
        public void OnMerchantButtonClick() {
            if (this.OnOutsideMerchantButtonClick != null) {
                this.OnOutsideMerchantButtonClick();
            }
        }
        
        public void OnCookButtonClick() {
            if (this.OnOutsideCookButtonClick != null) {
                this.OnOutsideCookButtonClick();
            }
        }
        
        public void OnPriestButtonClick() {
            if (this.OnOutsidePriestButtonClick != null) {
                this.OnOutsidePriestButtonClick();
            }
        }
        
        public void OnWorldMapButtonClick() {
            if (this.OnOutsideWorldMapButtonClick != null) {
                this.OnOutsideWorldMapButtonClick();
            }
        }
        
        public void OnIAPVendorButtonClick() {
            if (this.OnOutsideIAPVendorButtonClick != null) {
                this.OnOutsideIAPVendorButtonClick();
            }
        }
    }
}
