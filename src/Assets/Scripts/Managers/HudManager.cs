/*
 * Drives the player's on-screen HUD: the first instance becomes the static singleton in Awake and
 * opens the HUD window, wiring the window's button callbacks to handlers here, and Start then
 * subscribes to player, backpack and level-up events and draws the initial money, charm,
 * ready-item and ki-power state. Most public methods forward straight to the HUD window. The rest
 * batch incoming changes before showing them: health gains over one-second windows, money gains
 * into a debounced total, and charm quantities as a difference from the last shown count. A
 * self-restarting one-second coroutine toggles the resources panel, using strict "stopped"
 * conditions normally and looser "walking" conditions while a recent money or charm update holds a
 * two-second delay flag. Vendor and map buttons are shown only while both their permission flag
 * and their activation flag are true.
 */
using System.Collections;
using UnityEngine;

public class HudManager : MonoBehaviour {

	#region public enums
	public enum FloatingTextType {
		NONE,
		DamegeText,
		Parry,
		Block
	}

	public enum CombatSpriteType {
		NONE,
		Critical,
		StealthKill
	}

	/// <summary>
	/// One line of dialogue, passed in arrays to PlayExtendedDialog and PlaySimpleDialog; the two
	/// byte constants are the values declared for side.
	/// </summary>
	public struct DialogLineStruct {
		public const byte RIGHT_SIDE = 0;
		public const byte LEFT_SIDE = 1;
		public CharacterComponent owner;
		public string text;
		public float time;
		public byte side;
	}
	#endregion

	// Events
	public System.Action OnSmithButtonClick;
	/// <summary>
	/// Like OnSmithButtonClick, each of these actions is invoked by a private click handler below
	/// only when it is non-null, so a click with no subscriber does nothing.
	/// </summary>
	public System.Action OnMerchantButtonClick;
	public System.Action OnCookButtonClick;
	public System.Action OnPriestButtonClick;
	public System.Action OnWorldMapButtonClick;
	public System.Action OnIAPVendorButtonClick;
	public System.Action OnPauseButtonClick;

	// Public properties
	public bool CanShowExitCombatButton { get { return canShowExitCombatButton; } set { canShowExitCombatButton = value; } }
	public bool CanShowReadyKipower { get { return canShowReadyKipower; } set { canShowReadyKipower = value; } }
	/// <summary>
	/// Unlike the vendor properties below, these setters only store the flag: ready items and the
	/// change-weapon button change on the next RefreshCombatHud, and the resources panel changes on
	/// the next one-second check.
	/// </summary>
	public bool CanShowReadyItems { get { return canShowReadyItems; } set { canShowReadyItems = value; } }
	public bool CanShowChangeWeaponButton { get { return canShowChangeWeaponButton; } set { canShowChangeWeaponButton = value; } }
	public bool CanShowResourcesUiPropertie { get { return canShowResourcesUi; } set { canShowResourcesUi = value; } }
	/// <summary>
	/// Setting any CanShow vendor or map property re-applies the stored activation flag, so the
	/// window updates at once with permission &amp;&amp; activation; setting CanShowSmithButton to
	/// false hides the smith button while isSmithButtonActivated stays true, and setting it back to
	/// true shows it again.
	/// </summary>
	public bool CanShowVendorsButtons { get { return canShowVendorsButtons; } set { canShowVendorsButtons = value; SetVendorsButtonsActive(isVendorsButtonsActivated); } }
	public bool CanShowSmithButton { get { return canShowSmithButton; } set { canShowSmithButton = value; SetSmithButtonActive(isSmithButtonActivated); } }
	public bool CanShowMerchantButton { get { return canShowMerchantButton; } set { canShowMerchantButton = value; SetMerchantButtonActive(isMerchantButtonActivated); } }
	public bool CanShowCookButton { get { return canShowCookButton; } set { canShowCookButton = value; SetCookButtonActive(isCookButtonActivated); } }
	public bool CanShowPriestButton { get { return canShowPriestButton; } set { canShowPriestButton = value; SetPriestButtonActive(isPriestButtonActivated); } }
	public bool CanShowWorldMapButton { get { return canShowWorldMapButton; } set { canShowWorldMapButton = value; SetWorldMapButtonActive(isWorldMapButtonActivated); } }
	public bool CanShowIAPVendorButton { get { return canShowIAPVendorButton; } set { canShowIAPVendorButton = value; SetIAPVendorButtonActive(isIAPVendorButtonActivated); } }
	/// <summary>
	/// Read only by RefreshCombatHud: the right flag hides the exit-combat and change-weapon
	/// buttons, the left flag hides the ready items.
	/// </summary>
	public bool OnSideTutorialRight { get { return onSideTutorialRight; } set { onSideTutorialRight = value; } }
	public bool OnSideTutorialLeft { get { return onSideTutorialLeft; } set { onSideTutorialLeft = value; } }
	/// <summary>
	/// Gates ShowBlockIcon only; DisableBlockIcon forwards regardless.
	/// </summary>
	public bool CanShowBlockIcon { get { return canShowBlockIcon; } set { canShowBlockIcon = value; } }

	// Const
	private const float LEVELUP_DESTROY_TIME = 1.5f;
	/// <summary>
	/// Length of each health-gain batch window in seconds.
	/// </summary>
	private const float TIME_PER_KI_CHANGE_UPDATES = 1f;
	/// <summary>
	/// Minimum batched health gain worth a floating text; a window totalling 0.7 shows nothing and
	/// is discarded.
	/// </summary>
	private const float MIN_LIFE_TO_SHOW_FLOATINGTEXT = 1f;
	/// <summary>
	/// Item id whose quantity the charm counter tracks, matched against packed items and looked up
	/// in equipment.
	/// </summary>
	private const string CHARM_ID = "C_Charm_Ressurect";

	// Serializable Fields
	[SerializeField] private Color healthAddedFloatingColor;

	// Header Can bools
	[Header("Can Show Combat HUD")]
	[SerializeField] private bool canShowExitCombatButton;
	/// <summary>
	/// canShowExitCombatButton comes from the Inspector, while these start as true.
	/// </summary>
	private bool canShowReadyItems = true;
	private bool canShowReadyKipower = true;
	private bool canShowChangeWeaponButton = true;
	private bool canShowResourcesUi = true;
	private bool canShowVendorsButtons = true;
	private bool canShowSmithButton = true;
	private bool canShowMerchantButton = true;
	private bool canShowCookButton = true;
	private bool canShowPriestButton = true;
	private bool canShowWorldMapButton = true;
	private bool canShowIAPVendorButton = true;

	// Static
	private static HudManager instance;

	// Other references
	private Ui.UIHudWindow uiHudWindow;
	private Ui.UIPauseWindow uiPauseWindow;
	private Ui.UIDebugWindow uiDebugWindow;
	private EquipmentManager equipment;
	private GameObject levelUpFX;

	// Player
	private PlayerComponent playerComponent;

	// Boss
	private CharacterComponent bossComponent;

	// Other
	private bool onDuelMode;
	/// <summary>
	/// Handle of the repeating health-batch coroutine, kept so CloseHudWindow can stop the chain.
	/// </summary>
	private Coroutine kiUpdateCoroutine;
	/// <summary>
	/// Sum of positive health gains in the current batch window.
	/// </summary>
	private float totalPlayerKiAdded;
	/// <summary>
	/// Sum of positive money changes not yet shown, reset after UpdateMoneyDelay displays it.
	/// </summary>
	private int totalMoneyEarned;
	private Coroutine moneyUpdateCoroutine;
	private Coroutine resourcesDelayCoroutine;
	private Coroutine levelUpCoroutine;
	/// <summary>
	/// Charm item whose OnUse this class is subscribed to, or null when none is tracked.
	/// </summary>
	private Item charmItem;
	/// <summary>
	/// Charm quantity last shown, the baseline for the "earned" difference.
	/// </summary>
	private int lastUpdateCharmQuantity;

	/// <summary>
	/// Mirrors what was last sent to SetActiveResourcesUi, so show and hide calls are sent only on
	/// a change.
	/// </summary>
	private bool isShowingResourcesUi;
	private bool canShowBlockIcon;

	/// <summary>
	/// Activation requests recorded by the Set...Active methods; each is combined with its matching
	/// permission flag.
	/// </summary>
	private bool isVendorsButtonsActivated;
	private bool isSmithButtonActivated;
	private bool isMerchantButtonActivated;
	private bool isCookButtonActivated;
	private bool isPriestButtonActivated;
	private bool isWorldMapButtonActivated;
	private bool isIAPVendorButtonActivated;
	/// <summary>
	/// True for two seconds after the latest money or charm update (ResourcesDelay clears it);
	/// while set, the resources check uses the walking conditions.
	/// </summary>
	private bool isOnResorcesUpdateDelay;

	private bool onSideTutorialRight;
	private bool onSideTutorialLeft;


	//============================================================ GETTERS & SETTERS
	public static HudManager Instance {
		get {
			return instance;
		}
	}

	//============================================================ UNITY CALLBACKS
	void Awake ()
	{
		// Only the first instance becomes the singleton and opens the window; any later one just
		// logs a warning.
		if (instance == null)
		{
			instance = this;
			// Opening the window here, before Start, gives Start a uiHudWindow to update.
			ShowHudWindow();
		}
		else
			Debug.LogWarning("[HudManager] HudManager has multiple instances and it should have only one.", this);
	}

	// Use this for initialization
	void Start () {
		// Start runs after every Awake in the scene, so singletons assigned in Awake are available
		// here.
		playerComponent = PlayerController.Instance.getPlayerComponent ();
		playerComponent.OnPlayerLevelUp += OnLevelUp;

		// UpdateReadItems and RefreshCombatHud read equipment, so it is set before the calls at
		// the end of Start.
		equipment = PlayerSheetManager.Instance.PlayerEquipment;

		uiHudWindow.UpdateMoney (
			PlayerController.Instance.getPlayerComponent ().GetMon ());

		playerComponent.Backpack.OnItemPacked += OnPlayerPackItem;

		// Initial charm count, found by looking the charm up in equipment.
		UpdatePlayerCharm ();

		// Starts the endless one-second resources-panel check.
		StartCoroutine (CheckCanShowResourcesUi ());

		UpdateReadItems ();
		UpdateKiPowers ();
	}

	void OnDestroy()
	{
		// Clears the singleton only when it points at this object, so destroying a duplicate
		// leaves the real instance registered.
		if (instance == this)
			instance = null;
	}

	//============================================================ PUBLIC METHODS


	public void ShowHudWindow()
	{
		// Show HUD
		uiHudWindow = Ui.UIManager.Instance.ShowWindow(Ui.UIEnumIdentifier.UIHudWindow) as Ui.UIHudWindow;

		// Set callbacks for HUD buttons
		uiHudWindow.OnOutsideButtonPlayerBustClick = PlayerBustClickAction;
		// These callbacks are plain assignments, so they replace whatever handler the window held
		// rather than adding to it.
		uiHudWindow.OnOutsideButtonPauseClick = PauseClickAction;
		uiHudWindow.OnOutsideButtonHackClick = HackClickAction;
		uiHudWindow.OnOutsideParryIconClick = ParryIconClicked;
		uiHudWindow.OnOutsideReadyItemReadyItemOptionConfirmed = OnReadyItemClick;
		uiHudWindow.OnOutsideChangeWeaponButtonClick = OnChangeWeaponButtonClick;
		uiHudWindow.OnExitCombatButtonClick = OnExitCombatButtonClick;
		uiHudWindow.OnOutsideKipowerOptionConfirmed = OnKipowerClick;
		uiHudWindow.OnReadyItemCooldownEnd = OnReadyItemCooldownEnd;
		uiHudWindow.OnOutsideSmithButtonClick = OnOutsideSmithButtonClick;
		uiHudWindow.OnOutsideMerchantButtonClick = OnOutsideMerchantButtonClick;
		uiHudWindow.OnOutsideCookButtonClick = OnOutsideCookButtonClick;
		uiHudWindow.OnOutsidePriestButtonClick = OnOutsidePriestButtonClick;
		uiHudWindow.OnOutsideWorldMapButtonClick = OnOutsideWorldMapButtonClick;
		uiHudWindow.OnOutsideIAPVendorButtonClick = OnOutsideIAPVendorButtonClick;

		// Player
		PlayerComponent.Instance.OnPlayerMonChange += OnPlayerMoneyChange;
		// Health gains feed totalPlayerKiAdded, which the batch coroutine started next flushes
		// every second.
		PlayerComponent.Instance.OnHealthAdded += OnPlayerKiAdded;
		kiUpdateCoroutine = StartCoroutine (UpdateKiChanged ());
		PlayerController.Instance.OnSheatheWeapon += OnPlayerSheatheWeapon;
		PlayerComponent.Instance.OnCombatModeChange += OnPlayerCombatModeChange;
	}

	/// <summary>
	/// Entering combat hides the player-sheet button; it returns when the weapon is sheathed, not
	/// when combat ends.
	/// </summary>
	private void OnPlayerCombatModeChange (bool combatOn) {
		if (combatOn)
			SetActivePlayerSheetButton (false);
	}

	private void OnPlayerSheatheWeapon () {
		SetActivePlayerSheetButton (true);
	}

	/// <summary>
	/// Every TIME_PER_KI_CHANGE_UPDATES seconds, shows the batched health gain above the player as
	/// one floor-rounded text; gains of 0.4 and 0.9 total 1.3 and show "+1". It then starts a fresh
	/// copy of itself and stores the new handle.
	/// </summary>
	private IEnumerator UpdateKiChanged() {
		yield return new WaitForSeconds (TIME_PER_KI_CHANGE_UPDATES);
		if (totalPlayerKiAdded >= MIN_LIFE_TO_SHOW_FLOATINGTEXT) {
			CreateFloatingText (PlayerController.Instance.gameObject, "+"+Mathf.FloorToInt(totalPlayerKiAdded), healthAddedFloatingColor , HudManager.FloatingTextType.DamegeText);
		}
		totalPlayerKiAdded = 0f;

		if (kiUpdateCoroutine != null) {
			StopCoroutine (kiUpdateCoroutine);
		}
			
		kiUpdateCoroutine = StartCoroutine (UpdateKiChanged ());
	}
		
	/// <summary>
	/// Zero or negative amounts are ignored, so damage never reduces the batched gain.
	/// </summary>
	private void OnPlayerKiAdded(float amount) {
		if (amount > 0f)
			totalPlayerKiAdded += amount;
	}

	/// <summary>
	/// Closes the window, detaches the click handlers and player subscriptions listed here, and
	/// stops the health-batch chain.
	/// </summary>
	public void CloseHudWindow()
	{
		Ui.UIManager.Instance.CloseWindow(Ui.UIEnumIdentifier.UIHudWindow);
		uiHudWindow.OnOutsideButtonPlayerBustClick -= PlayerBustClickAction;
		uiHudWindow.OnOutsideButtonPauseClick -= PauseClickAction;
		uiHudWindow.OnOutsideButtonHackClick -= HackClickAction;
		uiHudWindow.OnOutsideParryIconClick -= ParryIconClicked;
		uiHudWindow.OnOutsideReadyItemReadyItemOptionConfirmed -= OnReadyItemClick;
		uiHudWindow.OnOutsideKipowerOptionConfirmed -= OnKipowerClick;

		PlayerController.Instance.getPlayerComponent().OnPlayerMonChange -= OnPlayerMoneyChange;
		playerComponent.Backpack.OnItemPacked -= OnPlayerPackItem;
		PlayerComponent.Instance.OnHealthAdded -= OnPlayerKiAdded;
		PlayerController.Instance.OnSheatheWeapon -= OnPlayerSheatheWeapon;
		PlayerComponent.Instance.OnCombatModeChange -= OnPlayerCombatModeChange;
		if (kiUpdateCoroutine != null) {
			StopCoroutine (kiUpdateCoroutine);
			kiUpdateCoroutine = null;
		}
	}

	/// <summary>
	/// Cinematic bars are paired with HoverHud, and closing them with ShowHud.
	/// </summary>
	public void ShowCinematicBars()
	{
		uiHudWindow.ShowCinematicBars();
		uiHudWindow.HoverHud();
	}

	public void CloseCinematicBars()
	{
		uiHudWindow.CloseCinematicBars();
		uiHudWindow.ShowHud();
	}

	//============================================================ PRIVATE METHODS
	private void PlayerBustClickAction()
	{
		// Acts as a toggle: an open sheet is closed; otherwise the sheet opens unless the player
		// is idle in combat, in a combat animation or holding a wielded melee weapon.
		if (PlayerSheetManager.Instance.IsPlayerSheetOpen()) 
		{
			PlayerSheetManager.Instance.ClosePlayerSheet();
			return;
		}
		if (PlayerController.Instance.isIdleCombat () || PlayerController.Instance.IsInCombatAnimation() || PlayerComponent.Instance.IsCurrentMeleeWeaponWielded())
			return;
		PlayerSheetManager.Instance.ShowPlayerSheet();
	}

	private void PauseClickAction()
	{
        if (OnPauseButtonClick != null) {
            OnPauseButtonClick();
        }
	}

	private void HackClickAction()
	{
		// Toggles the debug window, keeping the reference ShowWindow returns so the next click can
		// check isOpen.
		if (uiDebugWindow != null && uiDebugWindow.isOpen)
			Ui.UIManager.Instance.CloseWindow(Ui.UIEnumIdentifier.UIDebugWindow);
		else
			uiDebugWindow = Ui.UIManager.Instance.ShowWindow(Ui.UIEnumIdentifier.UIDebugWindow) as Ui.UIDebugWindow;
	}

	/// <summary>
	/// Once a second decides panel visibility. Outside the delay, stopped conditions apply and
	/// showing takes two more seconds through ShowResourcesUiStoped; during the delay, walking
	/// conditions apply and the panel shows at once. Hiding is immediate in both cases.
	/// </summary>
	private IEnumerator CheckCanShowResourcesUi () {
		yield return new WaitForSeconds (1f);
		if (!isOnResorcesUpdateDelay) {
			if (CanShowResourcesUiStoped ()) {
				if (!isShowingResourcesUi) {
					// While the panel stays hidden, each tick starts another of these; the recheck
					// and guard inside mean only the first to fire shows it. If the player stops
					// just before a tick, that tick's copy shows the panel two seconds later.
					StartCoroutine (ShowResourcesUiStoped());
				}
			} else {
				if (isShowingResourcesUi) {
					uiHudWindow.SetActiveResourcesUi (false);
					isShowingResourcesUi = false;
				}
			}
		} else {
			if (CanShowResourcesUiWalking()) {
				if (!isShowingResourcesUi) {
					ShowResourcesUiWalking ();
				}
			} else {
				if (isShowingResourcesUi) {
					uiHudWindow.SetActiveResourcesUi (false);
					isShowingResourcesUi = false;
				}
			}
		}
		StartCoroutine (CheckCanShowResourcesUi ());
	}

	/// <summary>
	/// Callers stop the previous copy before starting one, so the flag stays set until two seconds
	/// after the latest update.
	/// </summary>
	private IEnumerator ResourcesDelay() {
		yield return new WaitForSeconds (2f);
		isOnResorcesUpdateDelay = false;
	}

	/// <summary>
	/// The stopped conditions must still hold after the two-second wait, so moving during it
	/// cancels the show.
	/// </summary>
	private IEnumerator ShowResourcesUiStoped () {
		yield return new WaitForSeconds (2f);
		if (CanShowResourcesUiStoped() && !isShowingResourcesUi) {
			uiHudWindow.SetActiveResourcesUi (true);
			isShowingResourcesUi = true;
		}
	}

	private void ShowResourcesUiWalking() {
		if (CanShowResourcesUiWalking() && !isShowingResourcesUi) {
			uiHudWindow.SetActiveResourcesUi (true);
			isShowingResourcesUi = true;
		}
	}

	/// <summary>
	/// Gains accumulate and restart a one-second debounce: +5 then +10 half a second apart show a
	/// single "15" about a second after the second. Zero or negative changes refresh the displayed
	/// total at once, with no earned popup.
	/// </summary>
	public void OnPlayerMoneyChange (int quantity) {
		if (quantity > 0) {
			totalMoneyEarned += quantity;
			if (moneyUpdateCoroutine != null) {
				StopCoroutine (moneyUpdateCoroutine);
			}
			moneyUpdateCoroutine = StartCoroutine (UpdateMoneyDelay ());
		} else {
			UpdatePlayerMoney ();
		}
	}

	/// <summary>
	/// After a quiet second, sets the delay flag so the panel may show while walking, opens it if
	/// hidden and waits half a second so it is on screen before the figure changes, then refreshes
	/// the total, shows the earned sum and resets it.
	/// </summary>
	private IEnumerator UpdateMoneyDelay () {
		yield return new WaitForSeconds (1f);
		isOnResorcesUpdateDelay = true;

		if (resourcesDelayCoroutine != null) {
			StopCoroutine (resourcesDelayCoroutine);
		}
		resourcesDelayCoroutine = StartCoroutine (ResourcesDelay ());

		if (!isShowingResourcesUi) {
			ShowResourcesUiWalking ();
			yield return new WaitForSeconds (0.5f);
		}

		UpdatePlayerMoney ();
		if (totalMoneyEarned > 0) {
			uiHudWindow.ShowMoneyEarned (totalMoneyEarned);
		}
		totalMoneyEarned = 0;
	}

	/// <summary>
	/// Shows the player's current amount as returned by GetMon.
	/// </summary>
	public void UpdatePlayerMoney () {
		uiHudWindow.UpdateMoney (PlayerController.Instance.getPlayerComponent ().GetMon ());
	}

		
	/// <summary>
	/// Only packed charms trigger a charm update; other items are ignored.
	/// </summary>
	private void OnPlayerPackItem(Item item) {
		if (item.ItemData.Id == CHARM_ID) {
			StartCoroutine (UpdatePlayerCharm (item));
		}
	}

	/// <summary>
	/// Runs the charm update with no new item, re-reading the tracked charm or searching equipment.
	/// </summary>
	public void UpdatePlayerCharm () {
		StartCoroutine (UpdatePlayerCharm (null));
	}

	/// <summary>
	/// Unhooks the previously tracked charm and drops it if it no longer belongs to the player,
	/// then adopts any given item. With a charm, opens the panel through the delay path and shows
	/// the gain over the last shown count: from 2 to 5 shows "+3", while from 5 to 4 shows no popup
	/// but the count still updates.
	/// </summary>
	public IEnumerator UpdatePlayerCharm (Item item) {
		if (charmItem != null) {
			// Removing the handler before it is re-added below keeps repeated runs on the same
			// item from stacking subscriptions.
			charmItem.OnUse -= UpdatePlayerCharm;
			if (charmItem.OwnerCharacterComponent == null || charmItem.OwnerCharacterComponent.IsPlayer == false)
				charmItem = null;
		}

		if (item != null) {
			charmItem = item;
		}

		if (charmItem != null) {
			isOnResorcesUpdateDelay = true;
			if (resourcesDelayCoroutine != null) {
				StopCoroutine (resourcesDelayCoroutine);
			}
			resourcesDelayCoroutine = StartCoroutine (ResourcesDelay ());

			if (!isShowingResourcesUi) {
				ShowResourcesUiWalking ();
				yield return new WaitForSeconds (0.5f);
			}

			int charmDiference = charmItem.ItemData.Quantity - lastUpdateCharmQuantity;
			if (charmDiference > 0) {
				uiHudWindow.ShowCharmEarned (charmDiference);
			}
			lastUpdateCharmQuantity = charmItem.ItemData.Quantity;

			uiHudWindow.UpdateCharm (charmItem.ItemData.Quantity);
			charmItem.OnUse += UpdatePlayerCharm;

		} else if (PlayerController.Instance.getPlayerComponent().Equipment.TryGetItemById(CHARM_ID, out charmItem)) {
			lastUpdateCharmQuantity = charmItem.ItemData.Quantity;
			uiHudWindow.UpdateCharm (charmItem.ItemData.Quantity);
			charmItem.OnUse += UpdatePlayerCharm;
		} else {
			lastUpdateCharmQuantity = 0;
			uiHudWindow.UpdateCharm (0);
		}
	}

	public void EnableHudButtons ()
	{
		uiHudWindow.SetupPlayerSheetClosedMode();
	}

	public void DisableHudButtons ()
	{
		uiHudWindow.SetupPlayerSheetOpenMode();
	}

	public void ShowHudFps()
	{
		uiHudWindow.ShowFps();
	}

	public void SetActivePlayerSheetButton(bool active) {
		uiHudWindow.SetActivePlayerSheetButton (active);
	}

	public void SetActivePauseButton(bool active) {
		uiHudWindow.SetActivePauseButton (active);
	}
		
	/// <summary>
	/// Stopped conditions: the panel is allowed, the player is not auto-moving, is stopped and
	/// idle, is not in a combat animation, and the gameplay state is neither cinematic nor
	/// interaction.
	/// </summary>
	public bool CanShowResourcesUiStoped () {
		return canShowResourcesUi && !PlayerController.Instance.IsInAutoMove() && PlayerController.Instance.IsStopped () && PlayerController.Instance.isIdle() && !PlayerController.Instance.IsInCombatAnimation () && GameManager.GetGameplayState() != GameManager.GameplayState.CINEMATIC && GameManager.GetGameplayState ()!= GameManager.GameplayState.PLAYER_ON_INTERACTION;
	}

	/// <summary>
	/// Same as the stopped conditions without the movement and idle checks, so the panel can show
	/// while walking.
	/// </summary>
	public bool CanShowResourcesUiWalking () {
		return canShowResourcesUi && !PlayerController.Instance.IsInCombatAnimation() && GameManager.GetGameplayState() != GameManager.GameplayState.CINEMATIC && GameManager.GetGameplayState ()!= GameManager.GameplayState.PLAYER_ON_INTERACTION;
	}

	/// <summary>
	/// Overload that uses white as the text color.
	/// </summary>
	public void CreateFloatingText(GameObject target, string argText, FloatingTextType argType = FloatingTextType.DamegeText, float viewportOffsetY = 0f, bool clampWithinViewport = false) {
		CreateFloatingText (target, argText, Color.white, argType, viewportOffsetY, clampWithinViewport);
	}

	public void CreateFloatingText(GameObject target, string argText, Color argColor, FloatingTextType argType = FloatingTextType.DamegeText, float viewportOffsetY = 0f, bool clampWithinViewport = false) {
		uiHudWindow.FloatingText (target, argText, argColor, argType, viewportOffsetY, clampWithinViewport);
	}

	public void CreateCombateSprite (GameObject target, CombatSpriteType argType) {
		uiHudWindow.CombatSprite (target, argType);
	}

	public void ShowStrikeCounter(int value)
	{
		uiHudWindow.ShowStrikeCounter (value);
	}

	public void HideStrikeCounter()
	{
		uiHudWindow.HideStrikeCounter ();
	}

	public void ShowStrikeCounterText(int value) {
		uiHudWindow.ShowStrikeCounterText (value);
	}

	private void OnReadyItemClick (char tokenFrom, int slot) {
		PlayerSheetManager.Instance.UseReadyItem (tokenFrom, slot);
	}

	private void OnReadyItemCooldownEnd () {
		UpdateReadItems ();
	}

    /// <summary>
    /// Sprites are updated before RefreshCombatHud, since its ready-item visibility checks whether
    /// every slot is empty.
    /// </summary>
    public void UpdateReadItems () {
        uiHudWindow.UpdateReadyItemSprite(equipment);
        RefreshCombatHud();
    }

	private void OnKipowerClick (int slot) {
		PlayerSheetManager.Instance.PlayerInvokeKiPower (slot);
	}

	public void UpdateKiPowers () {
		uiHudWindow.UpdateKiPowerSprite (PlayerSheetManager.Instance.EquipedKiPowerIds);
		RefreshCombatHud ();
	}
		
	public void CreateParryIcon (GameObject owner, Transform targetTransform, bool followTarget) {
		uiHudWindow.CreateParryIcon (owner, targetTransform, followTarget);
	}

	public void ChangeParryIconToPerfect (GameObject owner) {
		uiHudWindow.ChangeParryIconToPerfect (owner);
	}

	public void ConfirmParryIcon (GameObject owner) {
		uiHudWindow.ConfirmParryIcon (owner);
	}

	public void DestroyParryIconOf (GameObject fromOwner) {
		uiHudWindow.DestroyParryIconOf (fromOwner);
	}

	/// <summary>
	/// Tapping an attacker's parry icon locks onto that attacker if it is not already locked and
	/// not dead, then parries, choosing perfect parry when the attacker can receive one. A null
	/// owner only logs an error.
	/// </summary>
	public void ParryIconClicked (GameObject theOwner) {
		if (theOwner != null) {
			CharacterComponent theOwnerChar = theOwner.GetComponent<CharacterComponent>();
			CharacterComponent player = PlayerController.Instance.getPlayerComponent ();

			if (!player.HasLockTargetOf(theOwnerChar) && !theOwnerChar.IsDead ())
				player.SetLockTarget (theOwnerChar);
			
			player.SetParryTo(theOwnerChar, theOwnerChar.CanReceivePerfectParry());
		} else {
			Debug.LogError ("[HudManager] theOwner given is null!", this);
		}
	}

	/// <summary>
	/// Shown only while canShowBlockIcon is set.
	/// </summary>
	public void ShowBlockIcon (Transform targetTranform) {
		if (canShowBlockIcon) {
			uiHudWindow.ShowBlockIcon (targetTranform);
		}
	}

	public void DisableBlockIcon () {
		uiHudWindow.DisableBlockIcon ();
	}

	public UISmartObjectIcon CreateUiSmartObjectIcon () {
		return uiHudWindow.CreateUiSmartObjectIcon ();
	}

	public UI3dItemIcon CreateUi3dItemIcon () {
		return uiHudWindow.CreateUi3dItemIcon ();
	}

	public void CreateUiKipowerEffectActivated (string spriteName, float targetTime) {
		uiHudWindow.CreateKipowerUiActiveEffect (spriteName, targetTime);
	}

	public void CreateUiItemEffectActivated (string spriteName, float targetTime) {
		uiHudWindow.CreateItemUiActiveEffect (spriteName, targetTime);
	}

	/// <summary>
	/// Virtual joysticks are turned off when an extended dialogue starts.
	/// </summary>
	public void PlayExtendedDialog (DialogLineStruct[] dialogSpeechs, bool canAdvanceWithTap = true) {
		uiHudWindow.ConfigureExtendedDialogue (dialogSpeechs, canAdvanceWithTap);
		InputManager.Instance.TurnVirtualJoysticksOn (false);
	}

	public void AdvanceExtendedDialog () {
		uiHudWindow.AdvanceExtendedDialog();
	}

	/// <summary>
	/// Returns the dialogue component so the caller can keep track of it.
	/// </summary>
	public UIHudSimpleDialogueComponent PlaySimpleDialog (DialogLineStruct[] dialogSpeechs, bool canSkip) {
		return uiHudWindow.ConfigureSimpleDialogue (dialogSpeechs, canSkip);
	}

	public bool IsPlayingExtendedDialogue () {
		return uiHudWindow.IsPlayingExtendedDialogue ();
	}

	/// <summary>
	/// Recomputes all three visibilities from current state: exit combat needs no right-side
	/// tutorial, permission and combat mode; change weapon also needs all melee weapons available;
	/// ready items need no left-side tutorial, permission and at least one filled slot.
	/// </summary>
	public void RefreshCombatHud() {
        uiHudWindow.SetActiveExitCombatButton(!onSideTutorialRight && canShowExitCombatButton && playerComponent.InCombatMode);
        uiHudWindow.SetActiveChangeWeaponButton(!onSideTutorialRight && canShowChangeWeaponButton && playerComponent.InCombatMode && playerComponent.HasAllMeleeWeaponsAvailable());
        uiHudWindow.ActiveReadyItems(!onSideTutorialLeft && canShowReadyItems && !uiHudWindow.IsAllReadyItemsSlotsEmpty(equipment));
	}

	private void OnChangeWeaponButtonClick () {
		PlayerController.Instance.TryToAlternateBetweenMeleeWeapons ();
	}

	/// <summary>
	/// Exiting combat from the HUD just clears the player's lock target.
	/// </summary>
	private void OnExitCombatButtonClick () {
		PlayerController.Instance.getPlayerComponent().SetLockTarget(null);
	}

	// --------------------------------------------------- LEVEL UP
	private void OnLevelUp(int level) {
		// The first level-up creates the particle effect, parented to the player at local origin
		// and unit scale; later level-ups reactivate the same object.
		if (levelUpFX == null) {
			// Level UP particle effect
			levelUpFX = ParticlesController.Instance.CreateParticle (ParticlesController.ParticleType.LEVELUP, false);
			levelUpFX.transform.parent = PlayerController.Instance.transform;
			levelUpFX.transform.localPosition = Vector3.zero;
			levelUpFX.transform.localScale = Vector3.one;
		} else {
			levelUpFX.SetActive (true);
		}

		uiHudWindow.ShowLevelUpNotification(level);

		// Restarting the timer keeps the notification up for LEVELUP_DESTROY_TIME after the latest
		// of several quick level-ups.
		if (levelUpCoroutine != null) {
			StopCoroutine (levelUpCoroutine);
		}
		levelUpCoroutine = StartCoroutine (CloseLevelUpNotification());
	}

	/// <summary>
	/// Hides the notification and deactivates the effect without destroying it, so OnLevelUp can
	/// reuse it.
	/// </summary>
	private IEnumerator CloseLevelUpNotification() {
		yield return new WaitForSeconds (LEVELUP_DESTROY_TIME);
		uiHudWindow.CloseLevelUpNotification();
		levelUpFX.SetActive(false);
	}

	// UI WORLD MAP
	public void SetVendorsButtonsActive (bool active) {
		// Records the request and shows the buttons only if permission also allows it; a true
		// request while CanShowVendorsButtons is false stays hidden until the property is set to
		// true, which re-applies this flag.
		isVendorsButtonsActivated = active;
		uiHudWindow.SetVendorsButtonsActive (canShowVendorsButtons && isVendorsButtonsActivated);
	}

	/// <summary>
	/// Same request-and-permission pattern as SetVendorsButtonsActive, repeated for each single
	/// button below.
	/// </summary>
	public void SetSmithButtonActive (bool active) {
		isSmithButtonActivated = active;
		uiHudWindow.SetSmithButtonActive (canShowSmithButton && isSmithButtonActivated);
	}

	public void SetMerchantButtonActive (bool active) {
		isMerchantButtonActivated = active;
		uiHudWindow.SetMerchantButtonActive (canShowMerchantButton && isMerchantButtonActivated);
	}

	public void SetCookButtonActive (bool active) {
		isCookButtonActivated = active;
		uiHudWindow.SetCookButtonActive (canShowCookButton && isCookButtonActivated);
	}

	public void SetPriestButtonActive (bool active) {
		isPriestButtonActivated = active;
		uiHudWindow.SetPriestButtonActive (canShowPriestButton && isPriestButtonActivated);
	}

	public void SetWorldMapButtonActive (bool active) {
		isWorldMapButtonActivated = active;
		uiHudWindow.SetWorldMapButtonActive (canShowWorldMapButton && isWorldMapButtonActivated);
	}

	public void SetIAPVendorButtonActive (bool active) {
		isIAPVendorButtonActivated = active;
		uiHudWindow.SetIAPVendorButtonActive (canShowIAPVendorButton && isIAPVendorButtonActivated);
	}

	/// <summary>
	/// The private handlers below are the callbacks given to the HUD window; each re-raises its
	/// public action when subscribed.
	/// </summary>
	private void OnOutsidePriestButtonClick () {
		if (OnPriestButtonClick != null) {
			OnPriestButtonClick ();
		}
	}

	private void OnOutsideCookButtonClick  () {
		if (OnCookButtonClick != null) {
			OnCookButtonClick ();
		}
	}

	private void OnOutsideMerchantButtonClick () {
		if (OnMerchantButtonClick != null) {
			OnMerchantButtonClick ();
		}
	}

	private void OnOutsideSmithButtonClick () {
		if (OnSmithButtonClick != null) {
			OnSmithButtonClick();
		}
	}

	private void OnOutsideWorldMapButtonClick () {
		if (OnWorldMapButtonClick != null) {
			OnWorldMapButtonClick ();
		}
	}

	private void OnOutsideIAPVendorButtonClick () {
		if (OnIAPVendorButtonClick != null) {
			OnIAPVendorButtonClick ();
		}
	}
}
