/*
 * Runs the player sheet: it opens and closes the sheet window, turns the window's taps and drags
 * into changes to the backpack, the equipment, the four ready ki power slots and skill levels, and
 * refreshes the window after each change. Surfaces are named by single-character tokens, and each
 * callback passes a token and slot pair, so a drag arrives as a from and to pair that
 * DoInventoryItemOperation or OnKiPowerMove routes to a swap, equip, unequip or drop. The
 * description windows keep the tapped item, ki power or skill in fields, because their button
 * callbacks take no arguments. Through PersistenceManager events it writes the owned and equipped
 * ki powers, inventory slots and skill levels into the save data and restores them on load. While
 * the sheet is open the game is paused and the HUD buttons are disabled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Ui;

/// <summary>
/// The player sheet management.
/// </summary>
public class PlayerSheetManager : MonoBehaviour
{
    /// <summary>
    /// Number of ready ki power slots; equipedKiPowerIds is created with this length in Awake and
    /// again in StateDataLoaded.
    /// </summary>
    public const int EQUIPED_KIPOWERS_QUANTITY = 4;
    
	/// <summary>
	/// Tokens the player sheet window passes to name a surface: ready ki power bar, ki power list,
	/// backpack, equipment and the drop area. OnKiPowerTap and OnKiPowerAssignPointsClick compare
	/// against the literals 'K' and 'R', which equal these constants.
	/// </summary>
	public const char READYKIPOWER_TOKEN = 'R';
	public const char KIPOWER_TOKEN = 'K';
	public const char BACKPACK_TOKEN = 'B';
	public const char EQUIPMENT_TOKEN = 'E';
    public const char DROP_TOKEN = 'D';
	/// <summary>
	/// Buyer tag passed to TradeService.CalculateTransactionPrice, together with the player
	/// trader's SellTag, to price the sell value shown in the item description.
	/// </summary>
	public const float BASE_BUYER_TAG = 0.25f;
    /// <summary>
    /// Colors for durability displays: a red for durability below the break point and a blue for
    /// durability above it.
    /// </summary>
    public static readonly Color DURABILITY_BELOW_BREAK_POINT_COLOR = new Color(0.85f, 0.0f, 0.0f);
    public static readonly Color DURABILITY_ABOVE_BREAK_POINT_COLOR = new Color(0.34f, 0.52f, 0.90f);

    // Singleton instance.
    private static PlayerSheetManager instance;
    
    // Persistences.
    private List<Dictionary<string, string>> backpackPersistenceData;
    /// <summary>
    /// Copies of the saved backpack and equipment slot dictionaries, rebuilt by StateDataLoaded. A
    /// null entry stands for an empty slot, so the list index matches the slot index.
    /// </summary>
    private List<Dictionary<string, string>> equipmentPersistenceData;
    
    // Player manager objects
    private EquipmentManager playerEquipment;
    /// <summary>
    /// Filled lazily by PlayerBackpack. OnTapItem, the description handlers, EquipItem and
    /// UnequipItem read this field and playerEquipment directly, so they rely on the properties
    /// having been read first; ShowPlayerSheet reads both before any window callback can fire.
    /// </summary>
    private Backpack playerBackpack;
    /// <summary>
    /// Fetched in Awake and used only in StateDataLoaded to rebuild the inventory from saved slot
    /// data.
    /// </summary>
    private InventoryInitializer playerInventoryInitializer;
    // Equiped KiPowers
  	private KiPowers.KiPowerBase.IdEnum[] equipedKiPowerIds;

    // Shortcut to the ui windows
    private Ui.UIPlayerSheetWindow uiPlayerSheetWindow;
    private Ui.UIItemDescriptionWindow uiItemDescriptionWindow;
    private Ui.UIKiPowersDescriptionWindow uiKiPowersDescriptionWindow;
    private Ui.UISkillsDescriptionWindow uiSkillsDescriptionWindow;

    // State of the player sheet
    private Item currentItem;
    /// <summary>
    /// Set by ShowPlayerSheet, cleared by ClosePlayerSheet and read through IsPlayerSheetOpen.
    /// </summary>
    private bool isPlayerSheetOpen;

	/// <summary>
	/// Found in Start; its SellTag feeds every sell price shown in the item description.
	/// </summary>
	private Trader playerTrader;
	
	/// <summary>
	/// The surface ('K' or 'R') and slot that opened the ki power description. The assign and
	/// select button callbacks take no arguments and read these to act on the same ki power.
	/// </summary>
	private char currentKiPowerDescriptionType;
	private int currentKiPowerDescriptionSlot;
	
	/// <summary>
	/// The skill whose description is open, stored by OnTapSkill for OnSkillAssignPointsClick.
	/// </summary>
	private SkillData.IdEnum currentSkillDescriptionId;

    /// <summary>
    /// Cached in Awake; holds the power and skill points, owned ki powers with their levels, and
    /// skill values that this class reads and changes.
    /// </summary>
    private PlayerComponent playerComponent;
    
    // Events
    public Action OnPlayerSheetUiClosed;
    /// <summary>
    /// Raised by UseReadyItem after an equipment item is used; OnPlayerSheetUiClosed is raised at
    /// the end of ClosePlayerSheet. Both are null-checked before being invoked.
    /// </summary>
    public Action OnReadyItemUsed;

    /// <summary>Get singleton instance.</summary>
    public static PlayerSheetManager Instance
    {
        // Set by the first Awake and cleared in OnDestroy, so it is null before that Awake and
        // after the instance is destroyed.
        get { return instance; }
    }
    
    public EquipmentManager PlayerEquipment
    {
        get
        {
            // Fetched from the PlayerController object on first use and cached; the fetch is
            // repeated while the cached value is still null.
            if (playerEquipment == null)
            {
                playerEquipment = PlayerController.Instance.gameObject.GetComponent<EquipmentManager>();
            }
            
            return playerEquipment;
        }
    }
    
    public Backpack PlayerBackpack
    {
        get
        {
            // Same lazy fetch and cache as PlayerEquipment, for the Backpack component.
            if (playerBackpack == null)
            {
                playerBackpack = PlayerController.Instance.gameObject.GetComponent<Backpack>();
            }
            
            return playerBackpack;
        }
    }
    
    /// <summary>
    /// Stays null until StateDataLoaded runs with both saved slot lists present.
    /// </summary>
    public List<Dictionary<string, string>> BackpackPersistenceData
    {
        get { return backpackPersistenceData; }
    }
    
    public List<Dictionary<string, string>> EquipmentPersistenceData
    {
        get { return equipmentPersistenceData; }
    }
    
    /// <summary>
    /// Returns the live array, so writes through it change the ready bar directly.
    /// </summary>
    public KiPowers.KiPowerBase.IdEnum[] EquipedKiPowerIds
    {
        get { return equipedKiPowerIds; }
    }

    private void Awake()
    {
        // Only the first instance registers as singleton and subscribes to persistence; any later
        // instance just logs a warning.
        if (instance == null)
        {
            instance = this;

            // PlayerController.Instance must already exist when this Awake runs.
            playerComponent = PlayerController.Instance.getPlayerComponent();
            playerInventoryInitializer = PlayerController.Instance.GetComponent<InventoryInitializer>();
            equipedKiPowerIds = new KiPowers.KiPowerBase.IdEnum[EQUIPED_KIPOWERS_QUANTITY];
            // Every slot starts as None, which KiPowerIsEquiped, HasEmptyReadyKiPowerSlot and
            // OnKiPowerSelectButtonClick treat as an empty slot.
            for (int i = 0; i < EQUIPED_KIPOWERS_QUANTITY; i++)
            {
            	equipedKiPowerIds[i] = KiPowers.KiPowerBase.IdEnum.None;
            }
            
            // PersistenceManager calls WillSaveStateData to fill a save and StateDataLoaded to
            // restore one; OnDestroy removes both handlers.
            PersistenceManager.Instance.OnWillSaveStateData += WillSaveStateData;
            PersistenceManager.Instance.OnStateDataLoaded += StateDataLoaded;
        }
        else
        {
            Debug.LogWarning("[PlayerSheetManager] PlayerSheetManager has multiple instances and it should have only one.", this);
        }
    }

    private void Start()
    {
        playerTrader = PlayerController.Instance.gameObject.GetComponent<Trader>();
        
        // Setup equipment presets.
        for (int i = 0; i < playerComponent.Equipment.Slots.Length; i++)
        {
            // Empty slots are null and skipped, so only the items present in the slots at Start
            // get the weakened and broken notifications.
            if (playerComponent.Equipment.Slots[i] != null)
            {
                playerComponent.Equipment.Slots[i].OnWeakened += OnItemWeakend;
                playerComponent.Equipment.Slots[i].OnBroken += OnItemBroken;
            }
        }
        
        // Setup backpack presets.
        for (int i = 0; i < playerComponent.Backpack.Slots.Length; i++)
        {
            if (playerComponent.Backpack.Slots[i] != null)
            {
                playerComponent.Backpack.Slots[i].OnWeakened += OnItemWeakend;
                playerComponent.Backpack.Slots[i].OnBroken += OnItemBroken;
            }
        }
    }

    private void OnDestroy()
    {
        // The reference is cleared only if this object is the registered instance, so destroying a
        // duplicate keeps the real one.
        if (instance == this)
        {
            instance = null;
        }

        // The check skips unsubscribing when PersistenceManager is already gone during teardown.
        if (PersistenceManager.Instance != null)
        {
            PersistenceManager.Instance.OnWillSaveStateData -= WillSaveStateData;
            PersistenceManager.Instance.OnStateDataLoaded -= StateDataLoaded;
        }
    }
    
    /// <summary>
    /// Shows the player sheet.
    /// </summary>
    public void ShowPlayerSheet()
    {
        // shows the ui
        uiPlayerSheetWindow = Ui.UIManager.Instance.ShowWindow(UIEnumIdentifier.UIPlayerSheetWindow) as UIPlayerSheetWindow;

        // subscribe to the events of ui
        uiPlayerSheetWindow.OnItemMove = OnItemMove;
        // Callbacks are assigned with =, so reopening the sheet replaces the previous handlers
        // instead of adding more.
        uiPlayerSheetWindow.OnTapItem = OnTapItem;
        uiPlayerSheetWindow.OnKiPowerMove = OnKiPowerMove;
        uiPlayerSheetWindow.OnTapKiPower = OnKiPowerTap;
        uiPlayerSheetWindow.OnCloseButtonClicked = OnCloseButtonClicked;
        uiPlayerSheetWindow.OnClosedPosition = OnClosedPosition;
        uiPlayerSheetWindow.OnTapSkill = OnTapSkill;
        
        // Update UI.
        UpdatePlayerStats();
        // Capacity is set before items are filled, and stats, ki powers, points and skills are all
        // refreshed from current player data on every open.
        uiPlayerSheetWindow.SetInventoryCapacity(PlayerBackpack);
        uiPlayerSheetWindow.UpdatePlayerSheetItems(PlayerBackpack, PlayerEquipment);
        uiPlayerSheetWindow.UpdateKiPowers(KiPowers.KiPowersManager.Instance.KiPowersDictionary,PlayerController.Instance.getPlayerComponent().MyKiPowersDictionary);
 	   	uiPlayerSheetWindow.UpdateReadyKiPowers(KiPowers.KiPowersManager.Instance.KiPowersDictionary,equipedKiPowerIds);
        uiPlayerSheetWindow.UpdateKiPowersUnassignedPoints(playerComponent.PowerPoints);
        uiPlayerSheetWindow.UpdateSkills(SkillsManager.Instance.Skills);
        uiPlayerSheetWindow.UpdateSkillUnassignedPoints(playerComponent.SkillPoints);
        
        // Disabling HUD buttons, marking the sheet open and pausing time are the three steps
        // ClosePlayerSheet reverses.
        HudManager.Instance.DisableHudButtons();
        isPlayerSheetOpen = true;
        TimeScaleManager.Instance.Pause(true);
    }

    /// <summary>
    /// Closes the player sheet.
    /// </summary>
    public void ClosePlayerSheet()
    {
        Ui.UIManager.Instance.CloseWindow(UIEnumIdentifier.UIPlayerSheetWindow);
		isPlayerSheetOpen = false;
		TimeScaleManager.Instance.Pause(false);
        HudManager.Instance.EnableHudButtons();
        // The HUD ready items and ki powers are refreshed on close because equipment and the ready
        // bar may have changed while the sheet was open.
        HudManager.Instance.UpdateReadItems();
        HudManager.Instance.UpdateKiPowers();

        // Raised last, after the window is closed, time is resumed and the HUD is restored.
        if (OnPlayerSheetUiClosed != null)
        {
            OnPlayerSheetUiClosed();
        }
    }

    /// <summary>
    /// Returns if the player sheet panel is open
    /// </summary>
    public bool IsPlayerSheetOpen()
    {
        return isPlayerSheetOpen;
    }

    private void OnItemMove(char type, int slot, char surfaceType, int surfaceSlot)
    {
       	// Every item drag ends with a full refresh of the item grid and stats, since equipping or
       	// unequipping can change stats.
       	DoInventoryItemOperation(type, slot, surfaceType, surfaceSlot);
        // Update UI
    	uiPlayerSheetWindow.UpdatePlayerSheetItems(PlayerBackpack, PlayerEquipment);
		UpdatePlayerStats();
    }
    
    private void OnKiPowerMove(char type, int slot, char surfaceType, int surfaceSlot)
    {
        // List to ready bar. GetKiPowerIDBySlot turns the list slot into an id. A ki power not on
        // the bar is written into surfaceSlot, replacing whatever was there. One already on the
        // bar is swapped from its current slot, so an id never sits twice. Example: bar [A, B,
        // None, None], drag A onto slot 2: FindIndex gives 0 and the swap yields [None, B, A,
        // None].
        if (type == KIPOWER_TOKEN && surfaceType == READYKIPOWER_TOKEN)
        {
            if (!KiPowerIsEquiped(uiPlayerSheetWindow.GetKiPowerIDBySlot(slot)))
            {
                // Do equip
                DoInventoryKiPowerEquip(uiPlayerSheetWindow.GetKiPowerIDBySlot(slot), surfaceSlot);
                // Update UI
                uiPlayerSheetWindow.UpdateReadyKiPowers(KiPowers.KiPowersManager.Instance.KiPowersDictionary, equipedKiPowerIds);
            }
            else
            {
                // Update slot using an equiped ki power
                // Do swap
                DoInventoryKiPowerSwap(System.Array.FindIndex(equipedKiPowerIds, element => element == uiPlayerSheetWindow.GetKiPowerIDBySlot(slot)), surfaceSlot);
                // Update UI
                uiPlayerSheetWindow.UpdateReadyKiPowers(KiPowers.KiPowersManager.Instance.KiPowersDictionary, equipedKiPowerIds);
            }
        }
        
        // Rearranging inside the ready bar swaps the two slots. Any other token pair is ignored.
        if (type == READYKIPOWER_TOKEN && surfaceType == READYKIPOWER_TOKEN)
        {
	   		// Do swap
	    	DoInventoryKiPowerSwap(slot, surfaceSlot);
			// Update UI
        	uiPlayerSheetWindow.UpdateReadyKiPowers(KiPowers.KiPowersManager.Instance.KiPowersDictionary, equipedKiPowerIds);
        }
    }
    
    private bool KiPowerIsEquiped(KiPowers.KiPowerBase.IdEnum id)
    {
        // Linear scan that returns true at the first slot holding id. Empty slots hold None, so
        // asking about None returns true whenever a slot is empty.
        bool isEquiped = false;
        for (int i = 0; i < equipedKiPowerIds.Length; i++)
        {
            if (equipedKiPowerIds[i] != id)
            {
                isEquiped = false;
            }
            else
            {
                isEquiped = true;
                break;
            }
        }
        return isEquiped;
    }

    private void OnKiPowerTap(char type, int slot)
    {
		// Handlers are added with +=, and OnKiPowerDescriptionCloseButtonClick removes them again
		// when the window closes.
		uiKiPowersDescriptionWindow = UIManager.Instance.ShowWindow(UIEnumIdentifier.UIKiPowersDescriptionWindow) as UIKiPowersDescriptionWindow;		

        uiKiPowersDescriptionWindow.OnOutsideAssignPointsClick += OnKiPowerAssignPointsClick;
        uiKiPowersDescriptionWindow.OnOutsideCloseButtonClick += OnKiPowerDescriptionCloseButtonClick;
        
        // Stored before branching so the button callbacks act on the same ki power.
        currentKiPowerDescriptionType = type;
        currentKiPowerDescriptionSlot = slot;
				
		// A list tap on an owned ki power shows the player's level, passes true and attaches the
		// select handler. An unowned one shows level 0 and false, and gets no select handler.
		if (type == 'K')
		{
			if (PlayerController.Instance.getPlayerComponent().MyKiPowersDictionary.ContainsKey(uiPlayerSheetWindow.GetKiPowerIDBySlot(slot)))
        	{
				uiKiPowersDescriptionWindow.SetKiPowerInfo( KiPowers.KiPowersManager.Instance.KiPowersDictionary[uiPlayerSheetWindow.GetKiPowerIDBySlot(slot)] , PlayerController.Instance.getPlayerComponent().MyKiPowersDictionary[uiPlayerSheetWindow.GetKiPowerIDBySlot(slot)], true);
            	uiKiPowersDescriptionWindow.OnOutsideSelectKiPowerClick += OnKiPowerSelectButtonClick;
			}
			else
			{
				uiKiPowersDescriptionWindow.SetKiPowerInfo( KiPowers.KiPowersManager.Instance.KiPowersDictionary[uiPlayerSheetWindow.GetKiPowerIDBySlot(slot)] , 0, false);
			}
		}
		else if (type == 'R')
		{
			// A ready bar tap looks up the equipped id in MyKiPowersDictionary directly, so the
			// slot is expected to hold an owned ki power.
			uiKiPowersDescriptionWindow.SetKiPowerInfo( KiPowers.KiPowersManager.Instance.KiPowersDictionary[equipedKiPowerIds[slot]] , PlayerController.Instance.getPlayerComponent().MyKiPowersDictionary[equipedKiPowerIds[slot]], false);
		}
    }
    
    private void OnKiPowerAssignPointsClick()
    {
        if (currentKiPowerDescriptionType == 'K')
		{
			// An owned ki power from the list is upgraded, and the description is redrawn with the
			// new level.
			if (PlayerController.Instance.getPlayerComponent().MyKiPowersDictionary.ContainsKey(uiPlayerSheetWindow.GetKiPowerIDBySlot(currentKiPowerDescriptionSlot)))
        	{
        		PlayerUpgradeKiPower(uiPlayerSheetWindow.GetKiPowerIDBySlot(currentKiPowerDescriptionSlot));
        		uiKiPowersDescriptionWindow.SetKiPowerInfo( KiPowers.KiPowersManager.Instance.KiPowersDictionary[uiPlayerSheetWindow.GetKiPowerIDBySlot(currentKiPowerDescriptionSlot)] , PlayerController.Instance.getPlayerComponent().MyKiPowersDictionary[uiPlayerSheetWindow.GetKiPowerIDBySlot(currentKiPowerDescriptionSlot)], true);
				uiKiPowersDescriptionWindow.OnOutsideSelectKiPowerClick += OnKiPowerSelectButtonClick;
			}
			else
			{
				// An unowned ki power is offered for purchase. PlayerObtainKiPower can refuse for
				// missing dependencies or points, so ownership is checked again to choose the
				// view.
				PlayerObtainKiPower(uiPlayerSheetWindow.GetKiPowerIDBySlot(currentKiPowerDescriptionSlot));
				if (PlayerController.Instance.getPlayerComponent().MyKiPowersDictionary.ContainsKey(uiPlayerSheetWindow.GetKiPowerIDBySlot(currentKiPowerDescriptionSlot)))
				{
					uiKiPowersDescriptionWindow.SetKiPowerInfo( KiPowers.KiPowersManager.Instance.KiPowersDictionary[uiPlayerSheetWindow.GetKiPowerIDBySlot(currentKiPowerDescriptionSlot)] , PlayerController.Instance.getPlayerComponent().MyKiPowersDictionary[uiPlayerSheetWindow.GetKiPowerIDBySlot(currentKiPowerDescriptionSlot)], true);
					uiKiPowersDescriptionWindow.OnOutsideSelectKiPowerClick += OnKiPowerSelectButtonClick;
				}
				else
				{
					uiKiPowersDescriptionWindow.SetKiPowerInfo( KiPowers.KiPowersManager.Instance.KiPowersDictionary[uiPlayerSheetWindow.GetKiPowerIDBySlot(currentKiPowerDescriptionSlot)] , 0, false);
				}
			}
		}
		else if (currentKiPowerDescriptionType == 'R')
		{
			// On the ready bar, the assign button upgrades the equipped id, and the view keeps
			// passing false.
			PlayerUpgradeKiPower(equipedKiPowerIds[currentKiPowerDescriptionSlot]);
        	uiKiPowersDescriptionWindow.SetKiPowerInfo( KiPowers.KiPowersManager.Instance.KiPowersDictionary[equipedKiPowerIds[currentKiPowerDescriptionSlot]] , PlayerController.Instance.getPlayerComponent().MyKiPowersDictionary[equipedKiPowerIds[currentKiPowerDescriptionSlot]], false);
		}
    }
    
    private void OnKiPowerSelectButtonClick()
    {
    	// Acts only on a ki power not already on the bar, taken from the list slot stored in
    	// currentKiPowerDescriptionSlot.
    	if (!KiPowerIsEquiped(uiPlayerSheetWindow.GetKiPowerIDBySlot(currentKiPowerDescriptionSlot)))
    	{
    		if (HasEmptyReadyKiPowerSlot())
    		{
    			// Find the empty slot
    			for (int i = 0; i < equipedKiPowerIds.Length; i++)
    			{
    				// Uses the leftmost empty slot; example [A, None, B, None] equips into slot 1.
    				if (equipedKiPowerIds[i] == KiPowers.KiPowerBase.IdEnum.None)
    				{
    					DoInventoryKiPowerEquip(uiPlayerSheetWindow.GetKiPowerIDBySlot(currentKiPowerDescriptionSlot),i);
    					break;
    				}
    			}
    		}
    		else
    		{
   				// With all four slots full, slot 0 is overwritten and its ki power leaves the bar.
   				DoInventoryKiPowerEquip(uiPlayerSheetWindow.GetKiPowerIDBySlot(currentKiPowerDescriptionSlot),0);
    		}
    	}
    }

   	private bool HasEmptyReadyKiPowerSlot()
   	{
   		// Returns true at the first slot holding None; false only when all slots are filled.
   		bool hasEmptySlot = false;
		for (int i = 0; i < equipedKiPowerIds.Length; i++)
		{
			if (equipedKiPowerIds[i] == KiPowers.KiPowerBase.IdEnum.None)
			{
				hasEmptySlot = true;
				break;
			}
		}
		return hasEmptySlot;
   	}
   
    private void OnKiPowerDescriptionCloseButtonClick()
    {
        // Removes all three handlers after closing; removing the select handler when it was never
        // added has no effect in C#.
        Ui.UIManager.Instance.CloseWindow(UIEnumIdentifier.UIKiPowersDescriptionWindow);
        uiKiPowersDescriptionWindow.OnOutsideCloseButtonClick -= OnKiPowerDescriptionCloseButtonClick;
        uiKiPowersDescriptionWindow.OnOutsideAssignPointsClick -= OnKiPowerAssignPointsClick;
        uiKiPowersDescriptionWindow.OnOutsideSelectKiPowerClick -= OnKiPowerSelectButtonClick;
    }

    private void OnTapSkill(SkillData.IdEnum id)
    {
        // Ids missing from SkillsManager open nothing. The third argument is true while the
        // player's level is below the skill's maximum.
        if (SkillsManager.Instance.Skills.ContainsKey(id))
        {
            uiSkillsDescriptionWindow = UIManager.Instance.ShowWindow(UIEnumIdentifier.UISkillsDescriptionWindow) as UISkillsDescriptionWindow;
            uiSkillsDescriptionWindow.SetSkillInfo(SkillsManager.Instance.Skills[id], GetPlayerSkillLevel(id), (GetPlayerSkillLevel(id) < SkillsManager.Instance.Skills[id].GetMaxLevel()));
            uiSkillsDescriptionWindow.OnOutsideAssignPointsClick += OnSkillAssignPointsClick;
            uiSkillsDescriptionWindow.OnOutsideCloseButtonClick += OnSkillDescriptionCloseButtonClick;
    
            currentSkillDescriptionId = id;
        }
    }
    
    private void OnSkillAssignPointsClick()
    {
        // The upgrade can fail (skill locked, already at max, too few points); the description and
        // unassigned points are redrawn either way to show current values.
        PlayerUpgradeSkill(currentSkillDescriptionId);
        uiSkillsDescriptionWindow.SetSkillInfo(SkillsManager.Instance.Skills[currentSkillDescriptionId], GetPlayerSkillLevel(currentSkillDescriptionId), (GetPlayerSkillLevel(currentSkillDescriptionId) < SkillsManager.Instance.Skills[currentSkillDescriptionId].GetMaxLevel()));
        uiPlayerSheetWindow.UpdateSkillUnassignedPoints(playerComponent.SkillPoints);
    }
    
    private void OnSkillDescriptionCloseButtonClick()
    {
        Ui.UIManager.Instance.CloseWindow(UIEnumIdentifier.UISkillsDescriptionWindow);
        uiSkillsDescriptionWindow.OnOutsideAssignPointsClick -= OnSkillAssignPointsClick;
        uiSkillsDescriptionWindow.OnOutsideCloseButtonClick -= OnSkillDescriptionCloseButtonClick;
        // The whole skill list is redrawn on close, since upgrades may have been made while the
        // description was open.
        uiPlayerSheetWindow.UpdateSkills(SkillsManager.Instance.Skills);
    }

    /// <summary>
    /// user hits the X to close the inventory window.
    /// </summary>
    private void OnCloseButtonClicked()
    {
        // The close button and the window reaching its closed position both end in
        // ClosePlayerSheet.
        ClosePlayerSheet();
    }
    
    private void OnClosedPosition()
    {
        ClosePlayerSheet();
    }

    /// <summary>
    /// Updates the player stats in the UI.
    /// </summary>
    private void UpdatePlayerStats()
    {
        uiPlayerSheetWindow.UpdatePlayerMoney(playerComponent.GetMon());
        // XP bounds for the stats view: the XP needed for the current level and for the next one,
        // passed with the current XP.
        int minXp = ProgressionManager.Instance.CalculateXpRequiredForLevel(playerComponent.GetLevel());
        int nextLevelXp = ProgressionManager.Instance.CalculateXpRequiredForLevel(playerComponent.GetLevel() + 1);
        // The attack value shown is AttackPower multiplied by AttackPowerModifier.
        uiPlayerSheetWindow.SetPlayerStats(
            playerComponent.GetLevel(), playerComponent.GetHealth(), playerComponent.TotalHealth, playerComponent.GetKi(),
            playerComponent.TotalKi, playerComponent.BaseAttack,
            playerComponent.BaseDefense, playerComponent.DefensePowerWithPrimaryWeapon,
            playerComponent.AttackPower * playerComponent.AttackPowerModifier, playerComponent.CurrentWeaponDamage, 
            playerComponent.Toughness, playerComponent.GetXp(), minXp, nextLevelXp);
    }
    
    private void OnTapItem(char type, int slot)
    {
        // Button callbacks are assigned with =, so each tap replaces the previous set.
        uiItemDescriptionWindow = UIManager.Instance.ShowWindow(UIEnumIdentifier.UIItemDescriptionWindow) as UIItemDescriptionWindow;
        uiItemDescriptionWindow.OnItemDescriptionCloseButtonClick = OnItemDescriptionCloseButtonClick;
        uiItemDescriptionWindow.OnItemDescriptionEquipButtonClick = OnItemDescriptionEquipButtonClick;
        uiItemDescriptionWindow.OnItemDescriptionUseButtonClick = OnItemDescriptionUseButtonClick;
        uiItemDescriptionWindow.OnItemDescriptionDropButtonClick = OnItemDescriptionDropButtonClick;

        // A backpack item is priced for a quantity of 1 and flagged true. An equipped item is
        // priced for its whole ItemData.Quantity and flagged false.
        if (type == BACKPACK_TOKEN)
        {
            currentItem = playerBackpack.Slots[slot];
            int sellPrice = TradeService.CalculateTransactionPrice(currentItem, 1, playerTrader.SellTag, BASE_BUYER_TAG);
            uiItemDescriptionWindow.PopulatePlayerSheetItemDescription(currentItem, sellPrice, true);
        }
        else if (type == EQUIPMENT_TOKEN)
        {
            currentItem = playerEquipment.Slots[slot];
            int sellPrice = TradeService.CalculateTransactionPrice(currentItem, currentItem.ItemData.Quantity, playerTrader.SellTag, BASE_BUYER_TAG);
            uiItemDescriptionWindow.PopulatePlayerSheetItemDescription(currentItem, sellPrice, false);
        }
    }

    private void OnItemDescriptionEquipButtonClick()
    {
        // if the item is inside the backpack, equip it
        int? itemIndex = playerBackpack.GetItemIndex(currentItem);
        if (itemIndex != null)
        {
            // Slot lookup asks with true first and, if that finds none, asks again with false; the
            // first slot returned is used. EquipItem can still refuse for capacity.
            List<int> emptySlots = playerEquipment.GetSlotsAbleToHoldItem(currentItem.ItemData.SlotType, true);
            if (emptySlots.Count == 0)
            {
                emptySlots = playerEquipment.GetSlotsAbleToHoldItem(currentItem.ItemData.SlotType, false);
            }
            if (emptySlots.Count > 0)
            {
                EquipItem(itemIndex.Value, emptySlots[0]);
            }
        }
        else
        {
            int? equipmentIndex = playerEquipment.GetItemIndex(currentItem);
            if (equipmentIndex != null)
            {
                // Unequipping goes to the first empty backpack slot; with none free, only a
                // notification appears.
                int? backpackEmptyIndex = playerBackpack.TryGetEmptySlotIndex();
                if (backpackEmptyIndex != null)
                {
                    // if the item is inside the equipment, unequip it
                    UnequipItem(equipmentIndex.Value, backpackEmptyIndex.Value);
                }
                else
                {
                    NotifyManager.Instance.ShowCenterNotification("You must have free inventory slots before proceeding");
                }
            }
            else
            {
                // The item is in neither container, so only an error is logged.
                Debug.LogError("Trying to equip an item that isn't in the player's backpack or equipment");
            }
        }

        // Update UI.
        uiPlayerSheetWindow.UpdatePlayerSheetItems(PlayerBackpack, PlayerEquipment);
        UpdatePlayerStats();
        // The description window closes after every outcome, including refusals.
        CloseItemDescriptionWindow();
    }

    private void OnItemDescriptionUseButtonClick()
    {
        // Use may consume the item. If it is then null or its quantity is below 1 the window
        // closes; otherwise it is redrawn with the one-unit price and a flag for whether the item
        // is still in the backpack.
        currentItem.Use();
        if (currentItem == null || currentItem.ItemData.Quantity < 1)
        {
            CloseItemDescriptionWindow();
        }
        else
        {
            int sellPrice = TradeService.CalculateTransactionPrice(currentItem, 1, playerTrader.SellTag, BASE_BUYER_TAG);
            uiItemDescriptionWindow.PopulatePlayerSheetItemDescription(currentItem, sellPrice,
                playerBackpack.GetItemIndex(currentItem) != null);
        }
        
        // Update UI.
        uiPlayerSheetWindow.UpdatePlayerSheetItems(PlayerBackpack, PlayerEquipment);
        UpdatePlayerStats();
        
        // Every used item except the Mon subtype shows "Consumed!".
        if (currentItem.ItemData.Subtype != ItemData.SubtypeEnum.Mon)
        {
            NotifyManager.Instance.ShowCenterNotification("Consumed!");
        }
    }

    private void OnItemDescriptionDropButtonClick()
    {
        // An equipped item with extra slots is dropped only when the backpack's natural capacity
        // covers the packed items. Example: natural capacity 8 and 10 items packed means nothing
        // is dropped and no message appears.
        if (currentItem.IsInsideEquipment())
        {
            if (!currentItem.ItemData.HasExtraSlots || playerBackpack.NaturalCapacity >= playerBackpack.GetQuantityOfItemsPacked())
            {
                playerEquipment.Drop(currentItem);
            }

        }
        else
        {
            // An item that is not equipped is dropped with no capacity check.
            playerEquipment.Drop(currentItem);
        }
        
        // The window closes whether or not the drop happened.
        CloseItemDescriptionWindow();
        
        // Update UI.
        uiPlayerSheetWindow.UpdatePlayerSheetItems(PlayerBackpack, PlayerEquipment);
        UpdatePlayerStats();
    }

    private void OnItemDescriptionCloseButtonClick()
    {
        CloseItemDescriptionWindow();
    }

    private void CloseItemDescriptionWindow()
    {
        // Closes the window, then detaches the use, drop and close handlers.
        Ui.UIManager.Instance.CloseWindow(UIEnumIdentifier.UIItemDescriptionWindow);
        uiItemDescriptionWindow.OnItemDescriptionUseButtonClick -= OnItemDescriptionUseButtonClick;
        uiItemDescriptionWindow.OnItemDescriptionDropButtonClick -= OnItemDescriptionDropButtonClick;
        uiItemDescriptionWindow.OnItemDescriptionCloseButtonClick -= OnItemDescriptionCloseButtonClick;
    }

    /// <summary>
    /// Do an inventory operation.
    /// </summary>
    /// <param name="tokenFrom">From token char.</param>
    /// <param name="slotFrom">From slot index.</param>
    /// <param name="tokenTo">To token char.</param>
    /// <param name="slotTo">To slot index.</param>
    public void DoInventoryItemOperation(char tokenFrom, int slotFrom, char tokenTo, int slotTo)
    {
        // Update backpack inside backpack.
        if (tokenFrom == BACKPACK_TOKEN &&
            tokenTo == BACKPACK_TOKEN)
        {
            // Backpack to backpack swaps the slot references with no checks; either slot may be
            // null, so a move to an empty slot is a swap with null.
            Item temp = PlayerBackpack.Slots[slotFrom];
            PlayerBackpack.Slots[slotFrom] = PlayerBackpack.Slots[slotTo];
            PlayerBackpack.Slots[slotTo] = temp;
        }
        // Update equipment inside equipment.
        else if (tokenFrom == EQUIPMENT_TOKEN &&
                 tokenTo == EQUIPMENT_TOKEN)
        {
            // Equipment to equipment needs both slots unfixed and the target accepting the source
            // item's slot type; otherwise the player is told it can't be equipped there.
            if (!PlayerEquipment.IsSlotFixed(slotTo) &&
                !PlayerEquipment.IsSlotFixed(slotFrom) &&
                PlayerEquipment.CanTheSlotHold(slotTo, PlayerEquipment.Slots[slotFrom].ItemData.SlotType))
            {
                // An empty target takes the item directly. An occupied target is swapped only if
                // the source slot can also hold the target's item. Example: a weapon dragged onto
                // a slot holding an item the weapon slot cannot take is refused.
                if (PlayerEquipment.IsSlotEmpty(slotTo))
                {
                    PlayerEquipment.Slots[slotTo] = PlayerEquipment.Slots[slotFrom];
                    PlayerEquipment.Slots[slotFrom] = null;
                }
                else if (PlayerEquipment.CanTheSlotHold(slotFrom, PlayerEquipment.Slots[slotTo].ItemData.SlotType))
                {
                    Item temp = PlayerEquipment.Slots[slotFrom];
                    PlayerEquipment.Slots[slotFrom] = PlayerEquipment.Slots[slotTo];
                    PlayerEquipment.Slots[slotTo] = temp;
                }
                else
                {
                    NotifyManager.Instance.ShowCenterNotification("This item can't be equipped here");
                    Debug.Log("[PlayerSheetManager] Cant Swap Equipment");
                }
            }
            else
            {
                NotifyManager.Instance.ShowCenterNotification("This item can't be equipped here");
                Debug.Log("[PlayerSheetManager] Cant Swap Equipment");
            }
        }
        // Update backpack into equipment.
        else if (tokenFrom == BACKPACK_TOKEN && 
                 tokenTo == EQUIPMENT_TOKEN)
        {
            // Backpack to equipment and equipment to backpack go through EquipItem and
            // UnequipItem, which do the capacity checks.
            EquipItem(slotFrom, slotTo);
        }
        // Update equipment into backpack.
        else if (tokenFrom == EQUIPMENT_TOKEN && 
            tokenTo == BACKPACK_TOKEN)
        {
             UnequipItem(slotFrom, slotTo);
        }
        // Equipment to swipe.
        else if (tokenFrom == EQUIPMENT_TOKEN &&
                 tokenTo == DROP_TOKEN)
        {
            // Fixed slots are never dropped, and an item with extra slots follows the same natural
            // capacity rule as the description's drop button.
            if (!PlayerEquipment.IsSlotFixed(slotFrom))
            {
                Item itemToBeDrop = playerEquipment.Slots[slotFrom];
                if (!itemToBeDrop.ItemData.HasExtraSlots ||
                    playerBackpack.NaturalCapacity >= playerBackpack.GetQuantityOfItemsPacked())
                {
                    PlayerEquipment.DropFromEquipment(slotFrom);
                }
            }
        }
        // Backpack to swipe.
        else if (tokenFrom == BACKPACK_TOKEN &&
                 tokenTo == DROP_TOKEN)
        {
            // Backpack to the drop area goes through the equipment manager's DropFromBackpack with
            // no further checks.
            PlayerEquipment.DropFromBackpack(slotFrom);
        }
    }
    
    /// <summary>
    /// Use the ready item selected
    /// </summary>
    public void UseReadyItem(char tokenFrom, int slot)
    {
   		// Only the equipment token is handled, and the slot must hold an item; other tokens do
   		// nothing.
   		if (tokenFrom == EQUIPMENT_TOKEN)
   		{
            PlayerEquipment.Slots[slot].Use();
            HudManager.Instance.UpdateReadItems();
            if (OnReadyItemUsed != null)
            {
                OnReadyItemUsed();
            }
   		}
    }
    
    private void EquipItem(int slotFrom, int slotTo)
    {
        // The target equipment slot must be unfixed and accept the backpack item's slot type.
        if (!PlayerEquipment.IsSlotFixed(slotTo) &&
            PlayerEquipment.CanTheSlotHold(slotTo, PlayerBackpack.Slots[slotFrom].ItemData.SlotType))
        {
            const int MINIMUN_ALLOW_BACKPACK_AMOUNT = 0;
            
            Item itemToEquip = playerBackpack.Slots[slotFrom];
            Item itemInEquipment = playerEquipment.Slots[slotTo];
            
            // Empty slots are projected for after the swap: minus the extra slots the displaced
            // equipped item provides, plus those of the incoming item. Example: 2 empty, equipped
            // bag gives 4, new bag gives 1: 2 - 4 + 1 = -1, refused; if the new bag gives 3, the
            // result is 1 and it is allowed.
            int newBackpackEmptySlotsAmount = playerBackpack.GetQuantityOfEmptySlots();
            
            if (itemInEquipment != null && 
                itemInEquipment.ExtraSlotsData != null)
            {
                newBackpackEmptySlotsAmount -= itemInEquipment.ExtraSlotsData.ExtraSlots;
            }
            
            if (itemToEquip.ExtraSlotsData != null)
            {
                newBackpackEmptySlotsAmount += itemToEquip.ExtraSlotsData.ExtraSlots;
            }
            
            // Zero is accepted here (>=), while UnequipItem needs more than zero.
            if (newBackpackEmptySlotsAmount >= MINIMUN_ALLOW_BACKPACK_AMOUNT)
            {
                // The order is unpack the new item, unequip the old, equip the new, then pack the
                // old.
                playerBackpack.Unpack(itemToEquip);
                if (itemInEquipment != null)
                {
                    playerEquipment.Unequip(itemInEquipment);
                }
                playerEquipment.Equip(itemToEquip, slotTo);
                if (itemInEquipment != null)
                {
                    // Capacity can change after the swap, so slotFrom is clamped into range before
                    // reuse; capacity 6 and slotFrom 8 gives 5. If that slot is taken, Pack
                    // without an index chooses a slot.
                    slotFrom = Mathf.Clamp(slotFrom, 0, playerBackpack.GetTotalCapacity() - 1);
                    
                    if (playerBackpack.SlotIsEmpty(slotFrom))
                    {
                        playerBackpack.Pack(itemInEquipment, slotFrom);
                    }
                    else
                    {
                        playerBackpack.Pack(itemInEquipment);
                    }
                }
            }
            else
            {
                NotifyManager.Instance.ShowCenterNotification("You must have free inventory slots before proceeding");
            }
        }
        else
        {
            NotifyManager.Instance.ShowCenterNotification("This item can't be equipped here");
            Debug.Log("[PlayerSheetManager] Cant equip from backpack.");
        }
    }
    
    private void UnequipItem(int slotFrom, int slotTo)
    {
        // Items in fixed slots cannot be unequipped; only a log line results.
        if (!playerEquipment.IsSlotFixed(slotFrom))
        {
            const int MINIMUN_ALLOW_BACKPACK_AMOUNT = 0;
            
            Item itemToBackpack = playerEquipment.Slots[slotFrom];
            Item itemInBackpack = playerBackpack.Slots[slotTo];
            
            // Empty slots are projected for after the move: minus the extra slots of the item
            // being unequipped, plus one and any extra slots for a backpack item swapped out.
            // Example: 1 empty and an outgoing bag with 2 extra slots gives -1, so the free slots
            // message shows.
            int newBackpackEmptySlotsAmount = playerBackpack.GetQuantityOfEmptySlots();
            
            // Remove item that will be packed slot amount.
            if (itemToBackpack.ExtraSlotsData != null)
            {
                newBackpackEmptySlotsAmount -= itemToBackpack.ExtraSlotsData.ExtraSlots;
            }
            
            // Add slots in item to be removed from backpack.
            if (itemInBackpack != null)
            {
                newBackpackEmptySlotsAmount += 1;
                if (itemInBackpack.ExtraSlotsData != null)
                {
                    newBackpackEmptySlotsAmount += itemInBackpack.ExtraSlotsData.ExtraSlots;
                }
            }
            
            // The result must be above zero, leaving room for itemToBackpack, which is packed
            // last. A backpack item being swapped out must also fit the freed equipment slot.
            if (newBackpackEmptySlotsAmount > MINIMUN_ALLOW_BACKPACK_AMOUNT &&
                ((itemInBackpack == null ||
                    PlayerEquipment.CanTheSlotHold(slotFrom, itemInBackpack.ItemData.SlotType))))
            {
                if (itemInBackpack != null)
                {
                    playerBackpack.Unpack(itemInBackpack);
                }

                playerEquipment.Unequip(itemToBackpack);
                
                // Clamped because the backpack capacity may have shrunk when the item was
                // unequipped.
                slotTo = Mathf.Clamp(slotTo, 0, playerBackpack.GetTotalCapacity() - 1);
                
                if (itemInBackpack != null) 
                {
                    // The swapped-out backpack item is equipped without a slot index, so the
                    // equipment manager chooses the slot.
                    playerEquipment.Equip(itemInBackpack);
                }
                
                if (playerBackpack.SlotIsEmpty(slotTo))
                {
                    playerBackpack.Pack(itemToBackpack, slotTo);
                }
                else
                {
                    playerBackpack.Pack(itemToBackpack);
                }
            }
            else
            {
                // The notification names the failed condition: capacity first, otherwise slot
                // type.
                if (newBackpackEmptySlotsAmount <= MINIMUN_ALLOW_BACKPACK_AMOUNT)
                {
                    NotifyManager.Instance.ShowCenterNotification("You must have free inventory slots before proceeding");
                }
                else
                {
                    NotifyManager.Instance.ShowCenterNotification("This item can't be equipped here");
                }
            }
        }
        else
        {
            Debug.Log("[PlayerSheetManager] Cant pack from equipment.");
        }
    }

    /// <summary>
    /// The player obtains a ki power and its related potential KiPower
    /// </summary>
    public void PlayerObtainKiPower(KiPowers.KiPowerBase.IdEnum id)
    {
        // An already owned ki power is ignored. Otherwise dependencies must be met and PowerPoints
        // must cover the price; the ki power is added at level 1. With too few points nothing
        // changes and no message appears.
        if (!playerComponent.HasKiPower(id))
        {
            if (HasKiPowerDependence(KiPowers.KiPowersManager.Instance.KiPowersDictionary[id], PlayerController.Instance.getPlayerComponent().MyKiPowersDictionary))
            {
                int price = KiPowers.KiPowersManager.Instance.GetPrice(id);
                
                if (playerComponent.PowerPoints >= price)
                {
                    playerComponent.PowerPoints -= price;
                    playerComponent.MyKiPowersDictionary.Add(id, 1);
                    uiPlayerSheetWindow.UpdateKiPowers(KiPowers.KiPowersManager.Instance.KiPowersDictionary, PlayerController.Instance.getPlayerComponent().MyKiPowersDictionary);
                    uiPlayerSheetWindow.UpdateKiPowersUnassignedPoints(playerComponent.PowerPoints);
                }
            }
            else
            {
                NotifyManager.Instance.ShowCenterNotification("You don't have Ki Power dependences!");
            }
        }
    }
    
    /// <summary>
    /// Player upgrade ki power.
    /// </summary>
    public void PlayerUpgradeKiPower(KiPowers.KiPowerBase.IdEnum id)
    {
        if (playerComponent.HasKiPower(id))
        {
            int level = playerComponent.MyKiPowersDictionary[id];
            
            // Upgrades stop at level 5; at that level nothing happens. The price is for level + 1.
            if (level < 5)
            {
                int price = KiPowers.KiPowersManager.Instance.GetUpgradePrice(id, level + 1);
                
                if (playerComponent.PowerPoints >= price)
                {
                    playerComponent.PowerPoints -= price;
                    playerComponent.MyKiPowersDictionary[id] += 1;
                    uiPlayerSheetWindow.UpdateKiPowers(KiPowers.KiPowersManager.Instance.KiPowersDictionary, PlayerController.Instance.getPlayerComponent().MyKiPowersDictionary);
                    uiPlayerSheetWindow.UpdateKiPowersUnassignedPoints(playerComponent.PowerPoints);
                }
                else
                {
                    NotifyManager.Instance.ShowCenterNotification("You don't have enough points!");
                }
            }
        }
    }

    private bool HasKiPowerDependence(KiPowers.KiPowerBase kiPowerToUpgrade, Dictionary<KiPowers.KiPowerBase.IdEnum, int> playerKiPowers)
    {
        // Null dependencies mean true. Without IsSingleDependency every non-None entry must be
        // owned at its required level, and the loop stops at the first failure. With
        // IsSingleDependency one met entry is enough, and None entries are skipped. Example:
        // dependencies (X,2) and (Y,1), player has X at 2 and no Y: all-mode gives false,
        // single-mode gives true. An empty or all-None list gives true.
        bool result = true;
        if (kiPowerToUpgrade.KiPowersDependence != null)
        {
            for (int i = 0; i < kiPowerToUpgrade.KiPowersDependence.Length; i++)
            {
                if (!kiPowerToUpgrade.IsSingleDependency)
                {
                    if (kiPowerToUpgrade.KiPowersDependence[i].id != KiPowers.KiPowerBase.IdEnum.None)
                    {
                        if (playerKiPowers.ContainsKey(kiPowerToUpgrade.KiPowersDependence[i].id))
                        {
                            if (playerKiPowers[kiPowerToUpgrade.KiPowersDependence[i].id] >= kiPowerToUpgrade.KiPowersDependence[i].level)
                            {
                                result = true;
                            }
                            else
                            {
                                result = false;
                                break;
                            }
                        }
                        else
                        {
                            result = false;
                            break;
                        }
                    }
                    else
                    {
                        result = true;
                    }
                }
                else
                {
                    if (kiPowerToUpgrade.KiPowersDependence[i].id != KiPowers.KiPowerBase.IdEnum.None)
                    {
                        if (playerKiPowers.ContainsKey(kiPowerToUpgrade.KiPowersDependence[i].id))
                        {
                            if (playerKiPowers[kiPowerToUpgrade.KiPowersDependence[i].id] >= kiPowerToUpgrade.KiPowersDependence[i].level)
                            {
                                result = true;
                                break;
                            }
                            else
                            {
                                result = false;
                            }
                        }
                        else
                        {
                            result = false;
                        }
                    }
                    else
                    {
                        continue;
                    }
                }
            }
        }
        else
        {
            result = true;
        }
        return result;
    }
    
    /// <summary>
    /// Do an inventory ki power equip.
    /// </summary>
    /// <param name="id">The id of the equipped ki power.</param>
    /// <param name="slotTo">To slot index.</param>
    public void DoInventoryKiPowerEquip(KiPowers.KiPowerBase.IdEnum id, int slotTo)
    {
   		// Check if the player has the ki power
   		if (playerComponent.HasKiPower(id))
   		{
   			// Do equip
   			equipedKiPowerIds[slotTo] = id;
   			// Update UI
			uiPlayerSheetWindow.UpdateReadyKiPowers(KiPowers.KiPowersManager.Instance.KiPowersDictionary, equipedKiPowerIds);
   		}
    }
    
	/// <summary>
	/// Do a ready ki power swap.
	/// </summary>
	/// <param name="slotFrom">From slot index.</param>
	/// <param name="slotTo">To slot index.</param>
    public void DoInventoryKiPowerSwap(int slotFrom, int slotTo)
    {
   		// Swap kipowers
   		KiPowers.KiPowerBase.IdEnum temp = equipedKiPowerIds[slotTo];
   		// A plain swap with no ownership check and no UI refresh; callers redraw. Example: [A, B,
   		// None, None] with (0, 2) gives [None, B, A, None].
   		equipedKiPowerIds[slotTo] = equipedKiPowerIds[slotFrom];
   		equipedKiPowerIds[slotFrom] = temp;
    }
    
    /// <summary>
    /// Invokes the player ki power.
    /// </summary>
    /// <param name="slot">Selected slot.</param>
    public void PlayerInvokeKiPower(int slot)
    {
        // An empty slot or an unowned id does nothing.
        if (playerComponent.HasKiPower(equipedKiPowerIds[slot]))
        {
            playerComponent.InvokeKiPower(equipedKiPowerIds[slot]);
        }
    }

    /// <summary>
    /// Player upgrade skill.
    /// </summary>
    public void PlayerUpgradeSkill(SkillData.IdEnum id)
    {
        // A skill upgrade needs the skill unlocked, its level below SkillsManager's maximum and
        // enough SkillPoints for level + 1; the points are deducted before the level rises.
        if (playerComponent.UnlockedSkillsIds.Contains(id))
        {
            int level = GetPlayerSkillLevel(id);
        
            if (level < SkillsManager.Instance.GetMaxLevelOfSkill(id))
            {
                int price = SkillsManager.Instance.GetUpgradePrice(id, level + 1);
                
                if (playerComponent.SkillPoints >= price)
                {
                    playerComponent.SkillPoints -= price;
                    PlayerIncrementSkill(id);
                }
                else
                {
                    NotifyManager.Instance.ShowCenterNotification("You don't have enough points!");
                }
            }
        }
        else
        {
            NotifyManager.Instance.ShowCenterNotification("You haven't unlocked this skill!");
        }
    }
    
    public int GetPlayerSkillLevel(SkillData.IdEnum id)
    {
        int level = 0;
        
        // Maps five skill ids to their fields on the player component; any other id reads as 0. A
        // new skill must be added here, in PlayerIncrementSkill and in the save and load copies.
        switch (id)
        {
            case SkillData.IdEnum.DeflectArrows:
                level = playerComponent.DeflectArrows;
                break;
            
            case SkillData.IdEnum.QuickDraw:
                level = playerComponent.QuickDraw;
                break;
            
            case SkillData.IdEnum.Swimming:
                level = playerComponent.Swimming;
                break;
            
            case SkillData.IdEnum.Lightfooted:
                level = playerComponent.Lightfooted;
                break;

            case SkillData.IdEnum.NimbleLegs:
                level = playerComponent.NimbleLegs;
                break;

            default:
                level = 0;
                break;
        }

        return level;
    }
    
    private void PlayerIncrementSkill(SkillData.IdEnum id)
    {

        // Mirrors GetPlayerSkillLevel; an id outside the five cases changes no field.
        switch (id)
        {
            case SkillData.IdEnum.DeflectArrows:
                playerComponent.DeflectArrows += 1;
                break;
            
            case SkillData.IdEnum.QuickDraw:
                playerComponent.QuickDraw += 1;
                break;
            
            case SkillData.IdEnum.Swimming:
                playerComponent.Swimming += 1;
                break;
            
            case SkillData.IdEnum.Lightfooted:
                playerComponent.Lightfooted += 1;
                break;
            
            case SkillData.IdEnum.NimbleLegs:
                playerComponent.NimbleLegs += 1;
                break;
        }
    }

    private void WillSaveStateData(PersistenceStateData data)
    {
        int i;

        // Setup quest item data
        for (i = 0; i < PlayerBackpack.QuestSlots.Length; i++)
        {
            // Only occupied quest slots are saved, by item id. Items are appended to lists already
            // on data, so those lists must exist.
            if (PlayerBackpack.QuestSlots[i] != null)
            {
                data.QuestItemsPersistenceData.Add(PlayerBackpack.QuestSlots[i].ItemData.Id);
            }
        }

		// Setup Ki Powers liked by the player
		foreach(var keyValuePair in playerComponent.MyKiPowersDictionary)
		{
			// Each owned ki power becomes a dictionary with "Id" (through EnumUtils) and "Level";
			// StateDataLoaded reads the same keys back.
			data.PlayerKiPowersPersistenceData.Add(new Dictionary<string, string>()
			{
				{ "Id", EnumUtils.ParseToString(keyValuePair.Key) },
				{ "Level", Convert.ToString(keyValuePair.Value) }
			});
		}
		
		// Setup equited ki powers
        data.EquipedKiPowerIds = new KiPowers.KiPowerBase.IdEnum[equipedKiPowerIds.Length];
        // Copied into a new array, so later changes to the ready bar do not alter the saved data.
        for (i = 0; i < equipedKiPowerIds.Length; i++)
        {
        	data.EquipedKiPowerIds[i] = equipedKiPowerIds[i];
        }

        // Setup backpack slots data.
        data.BackpackPersistenceData = PlayerBackpack.Slots.Select(item => item != null ? item.GeneratePersistenceData() : null).ToList();
        
        // Setup equipment slots data.
        data.EquipmentPersistenceData = PlayerEquipment.Slots.Select(item => item != null ? item.GeneratePersistenceData() : null).ToList();
        
        // Save skills.
        data.UnlockedSkillsIds = playerComponent.UnlockedSkillsIds;
        // Skill levels are saved as the five fields GetPlayerSkillLevel reads. The backpack and
        // equipment lists above hold one entry per slot with null for empty ones, so positions
        // survive a reload.
        data.DeflectArrows = playerComponent.DeflectArrows;
        data.QuickDraw = playerComponent.QuickDraw;
        data.Swimming = playerComponent.Swimming;
        data.Lightfooted = playerComponent.Lightfooted;
        data.NimbleLegs = playerComponent.NimbleLegs;
    }

    private void StateDataLoaded(PersistenceStateData data)
    {
        // Load Ki Powers
        for (int i = 0; i < data.PlayerKiPowersPersistenceData.Count; i++)
        {
			// Each saved entry is read back by the "Id" and "Level" keys that WillSaveStateData
			// wrote.
			KiPowers.KiPowerBase.IdEnum id = DictionaryUtils.SafeCastSelectValue<KiPowers.KiPowerBase.IdEnum, string>(data.PlayerKiPowersPersistenceData[i], "Id");
			int level = DictionaryUtils.SafeCastSelectValue<int, string>(data.PlayerKiPowersPersistenceData[i], "Level");
			
			// Adding at 1 and then assigning means the saved level wins whether or not the ki
			// power was already owned.
			if (!playerComponent.MyKiPowersDictionary.ContainsKey(id))
			{
				playerComponent.MyKiPowersDictionary.Add(id, 1);
			}
			playerComponent.MyKiPowersDictionary[id] = level;
        }
        
        // A new array replaces the old one, and saved ids are copied by index. Slots with no saved
        // entry keep the enum's default value.
        equipedKiPowerIds = new KiPowers.KiPowerBase.IdEnum[EQUIPED_KIPOWERS_QUANTITY];
   		// Load equiped ki powers
   		if (data.EquipedKiPowerIds != null)
   		{
   			for (int i = 0; i < data.EquipedKiPowerIds.Length; i++)
   			{
   				equipedKiPowerIds[i] = data.EquipedKiPowerIds[i];
   			}
   		}
        
        // Load quest items.
        if (data.QuestItemsPersistenceData != null &&
            data.QuestItemsPersistenceData.Count > 0)
        {
            for (int i = 0; i < data.QuestItemsPersistenceData.Count; i++)
            {
                // Null or empty ids are skipped; each other id is instantiated and packed into a
                // quest slot.
                if (!string.IsNullOrEmpty(data.QuestItemsPersistenceData[i]))
                {
                    Item quest = ItemsManager.Instance.InstantiateItem(data.QuestItemsPersistenceData[i]);
                    PlayerBackpack.PackQuestItem(quest);
                }
            }
        }
        
        // Load inventory.
        if (data.BackpackPersistenceData != null &&
            data.EquipmentPersistenceData != null)
        {
            // The inventory is restored only when both lists were saved. Each dictionary is
            // cloned, and nulls are kept so indexes still match slots. The initializer is cleared
            // before Setup rebuilds both containers.
            backpackPersistenceData = new List<Dictionary<string, string>>();
            equipmentPersistenceData = new List<Dictionary<string, string>>();
            
            for (int i = 0; i < data.BackpackPersistenceData.Count; i++)
            {
                if (data.BackpackPersistenceData[i] != null)
                {
                    backpackPersistenceData.Add(DictionaryUtils.CloneDictionaryCloningValues(data.BackpackPersistenceData[i]));
                }
                else
                {
                    backpackPersistenceData.Add(null);
                }
            }
            
            for (int i = 0; i < data.EquipmentPersistenceData.Count; i++)
            {
                if (data.EquipmentPersistenceData[i] != null)
                {
                    equipmentPersistenceData.Add(DictionaryUtils.CloneDictionaryCloningValues(data.EquipmentPersistenceData[i]));
                }
                else
                {
                    equipmentPersistenceData.Add(null);
                }
            }
            
            playerInventoryInitializer.ClearListOfItems();
            playerInventoryInitializer.Setup(backpackPersistenceData, equipmentPersistenceData);
        }

        // Load skills.
        playerComponent.UnlockedSkillsIds = data.UnlockedSkillsIds;
        // Skill state is restored into the same five fields that WillSaveStateData copied out.
        playerComponent.DeflectArrows = data.DeflectArrows;
        playerComponent.QuickDraw = data.QuickDraw;
        playerComponent.Swimming = data.Swimming;
        playerComponent.Lightfooted = data.Lightfooted;
        playerComponent.NimbleLegs = data.NimbleLegs;
    }
    
    private void OnItemWeakend(Item item)
    {
        // Weapons get their own message; every other item type gets the generic one.
        switch (item.ItemData.Type)
        {
            case ItemData.TypeEnum.Weapon:
                NotifyManager.Instance.ShowSimplePushNotification("Weapon Weakened!", UISimplePushNotification.SimpleNotificationStartPosition.Left);
                break;
            default:
                NotifyManager.Instance.ShowSimplePushNotification("Item Weakened!", UISimplePushNotification.SimpleNotificationStartPosition.Left);
                break;
        }
    }
    
    private void OnItemBroken(Item item)
    {
        switch (item.ItemData.Type)
        {
            case ItemData.TypeEnum.Weapon:
                NotifyManager.Instance.ShowSimplePushNotification("Weapon Broken!", UISimplePushNotification.SimpleNotificationStartPosition.Left);
                break;
            default:
                NotifyManager.Instance.ShowSimplePushNotification("Item Broken!", UISimplePushNotification.SimpleNotificationStartPosition.Left);
                break;
        }
    }

    public static string GetItemQualityFrameSpriteName(ItemData.QualityEnum quality)
    {
        // Builds the sprite name from the quality enum's name; a member named Q gives
        // "GUI_Frame_Slot_Q".
        return "GUI_Frame_Slot_" + quality;
    }
}
