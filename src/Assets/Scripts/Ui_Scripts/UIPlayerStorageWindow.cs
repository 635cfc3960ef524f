/*
 * Shows two scrollable grids of item slots, one for an interactor's desk and one for the player's
 * storage, and turns drags out of them into callbacks. UpdateItemDesks is the entry point: it
 * first grows each slot list by instantiating the slot prefab until the list is at least as long
 * as its item list, then fills the leading slots and hides the rest. While an item is dragged, the
 * store area appears for interactor items and the carry area for storage items. A drop on either
 * area raises OnDropItemOnStoreArea or OnDropItemOnCarryArea with the slot index. Scroll-view drag
 * handlers keep two flags that tell whether each list is being scrolled.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Ui
{
    public class UIPlayerStorageWindow: UIBaseWindow
    {
        /// <summary>
        /// Interactor and Storage tag the two slot lists, and Store and Carry tag the drop
        /// surfaces; OnItemMove and the drag handlers branch on these values.
        /// </summary>
        public enum PlayerStorageSlotTypeEnum
        {
            Interactor,
            Storage,
            Store,
            Carry
        }
		
#region UI Reference Setup
        [SerializeField] private GameObject itemSlotPrefab;

        [SerializeField] UILabel playerLevelLabel;

        [SerializeField][Header("InteractorSetup: ")] private UIScrollView interactorScrollView;
        [SerializeField] private UIDragScrollView interactorDragScrollView;
        [SerializeField] private UIGrid interactorItemsGrid;

        [SerializeField][Header("Storage Setup: ")] UIScrollView storageScrollView;
        [SerializeField] private UIDragScrollView storageDragScrollView;
        [SerializeField] UIGrid storageItemsGrid;
			
		[SerializeField][Header("Pack and Store Areas Setup")] private GameObject carryArea;
        [SerializeField] private GameObject storeArea;
#endregion
		
        /// <summary>
        /// Slot lists only ever grow, and a slot's position matches the position of the item it
        /// shows in the desk list, because each new slot takes the list count as its index.
        /// </summary>
        private List<UIPlayerStorageDragAndDropItem> interactorItemSlots;
        private List<UIPlayerStorageDragAndDropItem> storageItemSlots;

        /// <summary>
        /// Set to true when the matching scroll view starts a drag and back to false when the drag
        /// finishes; read from outside only through the properties below.
        /// </summary>
        private bool isMovingInteractorScrollView = false;
        private bool isMovingStorageScrollView = false;

        /// <summary>
        /// Each callback is invoked only when something has subscribed to it; if it is unset, the
        /// matching button or drop does nothing.
        /// </summary>
        public System.Action OnOutsideCloseButtonClicked;
        public System.Action<int> OnDropItemOnCarryArea;
        public System.Action<int> OnDropItemOnStoreArea;
		
        public bool IsMovingInteractorScrollView
        {
            get { return isMovingInteractorScrollView; }
        }

        public bool IsMovingStorageScrollView
        {
            get { return isMovingStorageScrollView; }
        }

        /// <summary>
        /// Interaction is disabled before the panel is hidden and deactivated. Show runs the same
        /// steps in reverse, so input comes back only once the panel is active and visible.
        /// </summary>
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

        /// <summary>
        /// The lists are created in Awake, before Start and before any later UpdateItemDesks call,
        /// so slot creation never adds to a null list.
        /// </summary>
        private void Awake()
        {
            interactorItemSlots = new List<UIPlayerStorageDragAndDropItem>();
            storageItemSlots = new List<UIPlayerStorageDragAndDropItem>();
        }

        private void Start()
        {
            // Assign the scrollView events to know if players are trying to scroll, despite they drag items.
            if (interactorScrollView != null)
            {
                interactorScrollView.onDragStarted += OnInteractorScrollViewDragStart;
                interactorScrollView.onDragFinished += OnInteractorScrollViewDragFinish;
            }

            // Either scroll view may be unassigned; its moving flag then stays false.
            if (storageScrollView != null)
            {
                storageScrollView.onDragStarted += OnStorageScrollViewDragStart;
                storageScrollView.onDragFinished += OnStorageScrollViewDragFinish;
            }
        }

        public void UpdatePlayerLevel(int level)
        {
            playerLevelLabel.text = level.ToString();
        }

        /// <summary>
        /// Both lists must be non-null, because their counts are read first. Example: with 5
        /// interactor slots and a desk of 3 items, no slots are made, slots 0-2 show items 0-2 and
        /// slots 3-4 are hidden. With a desk of 7, two slots are added first and then all seven are
        /// shown.
        /// </summary>
        public void UpdateItemDesks(List<Item> interactorItemsDesk, List<Item> storageItemsDesk)
        {
            FixUiItemsSlotsCapacities(interactorItemsDesk.Count, storageItemsDesk.Count);

            for (int i = 0; i < interactorItemSlots.Count; i++)
            {
                if (i < interactorItemsDesk.Count)
                { 
                    interactorItemSlots[i].ParentGameObject.SetActive(true);
                    interactorItemSlots[i].UpdateSlot(interactorItemsDesk[i]);
                }
                else
                {
                    interactorItemSlots[i].ParentGameObject.SetActive(false);                    
                }
            }
            
            
            for (int i = 0; i < storageItemSlots.Count; i++)
            {
                if (i < storageItemsDesk.Count)
                { 
                    storageItemSlots[i].ParentGameObject.SetActive(true);
                    storageItemSlots[i].UpdateSlot(storageItemsDesk[i]);
                }
                else
                {
                    storageItemSlots[i].ParentGameObject.SetActive(false);
                }
            }
        }
        
        /// <summary>
        /// Only adds slots and never removes them. A negative difference skips the loop and leaves
        /// the surplus slots for UpdateItemDesks to hide.
        /// </summary>
        private void FixUiItemsSlotsCapacities(int interactorDeskCapacity, int storageDeskCapacity)
        {
            // INTERACTOR UI
            int interactorSlotsToGenerate = interactorDeskCapacity - interactorItemSlots.Count;
            while (interactorSlotsToGenerate > 0)
            {
                InstantiateAndInsertUiItemSlot(PlayerStorageSlotTypeEnum.Interactor);
                interactorSlotsToGenerate--;
            }

            // STORAGE UI
            int storageSlotsToGenerate = storageDeskCapacity - storageItemSlots.Count;
            while (storageSlotsToGenerate > 0)
            {
                InstantiateAndInsertUiItemSlot(PlayerStorageSlotTypeEnum.Storage);
                storageSlotsToGenerate--;
            }
        }
        
        /// <summary>
        /// Carry and Store fall through without creating anything. For the two list types, the
        /// list's own scroll views are wired into the new slot, so that slot's drag scrolling
        /// targets the list it belongs to.
        /// </summary>
        private void InstantiateAndInsertUiItemSlot(PlayerStorageSlotTypeEnum slotType)
        {
            if (slotType == PlayerStorageSlotTypeEnum.Interactor || slotType == PlayerStorageSlotTypeEnum.Storage)
            {
                int startingSlot;
                UIDragScrollView finalDragScrollView;
                UIScrollView finalScrollView;
                UIGrid finalSlotsGrid;
                List<UIPlayerStorageDragAndDropItem> finalSlotsList;

                if (slotType == PlayerStorageSlotTypeEnum.Interactor)
                {
                    startingSlot = interactorItemSlots.Count;
                    finalDragScrollView = interactorDragScrollView;
                    finalScrollView = interactorScrollView;
                    finalSlotsGrid = interactorItemsGrid;
                    finalSlotsList = interactorItemSlots;
                }
                else
                {
                    startingSlot = storageItemSlots.Count;
                    finalDragScrollView = storageDragScrollView;
                    finalScrollView = storageScrollView;
                    finalSlotsGrid = storageItemsGrid;
                    finalSlotsList = storageItemSlots;
                }

                var item = Instantiate<GameObject>(itemSlotPrefab);
                item.SetActive(true);

                var dragAndDropItem = item.GetComponentInChildren<UIPlayerStorageDragAndDropItem>();
                dragAndDropItem.Type = slotType;
                // The index is the list count before Add, so the first slot gets 0 and matches the
                // item at index 0 of its desk.
                dragAndDropItem.SlotIndex = startingSlot;
                dragAndDropItem.DragCustomScrollview = finalDragScrollView;
                dragAndDropItem.DragScrollView.scrollView = finalScrollView;

                finalSlotsList.Add(item.GetComponentInChildren<UIPlayerStorageDragAndDropItem>());
                finalSlotsGrid.AddChild(item.transform);
                // Scale is reset after parenting under the grid, so the slot keeps unit scale
                // whatever the grid's own scale is.
                item.transform.localScale = Vector3.one;
            }
        }
        
        public void OnCloseButtonClick()
        {
            if (OnOutsideCloseButtonClicked != null)
            {
                OnOutsideCloseButtonClicked();
            }
        }

        /// <summary>
        /// Only the drop surface decides the outcome. Carry raises OnDropItemOnCarryArea and Store
        /// raises OnDropItemOnStoreArea, each with the dragged slot index. A drop on an Interactor
        /// or Storage surface does nothing.
        /// </summary>
        public void OnItemMove(PlayerStorageSlotTypeEnum itemType, int itemSlot, PlayerStorageSlotTypeEnum surfaceType)
        {
            if (surfaceType == PlayerStorageSlotTypeEnum.Carry)
            {
                if (OnDropItemOnCarryArea != null)
                {
                    OnDropItemOnCarryArea(itemSlot);
                }
            }
            else if(surfaceType == PlayerStorageSlotTypeEnum.Store)
            {
                if (OnDropItemOnStoreArea != null)
                {
                    OnDropItemOnStoreArea(itemSlot);
                }
            }
        }

        /// <summary>
        /// Reveals the drop area for the item's list: a drag from the interactor shows the store
        /// area and a drag from storage shows the carry area. OnDragReleaseItem hides the same area
        /// for the same type.
        /// </summary>
        public void OnStartDragItem(int slot, PlayerStorageSlotTypeEnum type)
        {
            if (type == PlayerStorageSlotTypeEnum.Interactor)
            {
                ShowStoreArea(slot);
            }
            else if (type == PlayerStorageSlotTypeEnum.Storage)
            {
                ShowCarryArea(slot);
            }
        }

        public void OnDragReleaseItem(PlayerStorageSlotTypeEnum type)
        {
            if (type == PlayerStorageSlotTypeEnum.Interactor)
            {
                storeArea.SetActive(false);
            }
            else if (type == PlayerStorageSlotTypeEnum.Storage)
            {
                carryArea.SetActive(false);
            }
        }

        private void ShowStoreArea(int itemIndex)
        {
            storeArea.SetActive(true);
        }

        private void ShowCarryArea(int itemIndex)
        {
            carryArea.SetActive(true);
        }

        /// <summary>
        /// The scroll drag start and finish handlers are paired per scroll view and are subscribed
        /// in Start.
        /// </summary>
        private void OnInteractorScrollViewDragStart()
        {
            isMovingInteractorScrollView = true;
        }


        private void OnInteractorScrollViewDragFinish()
        {
            isMovingInteractorScrollView = false;
        }


        private void OnStorageScrollViewDragStart()
        {
            isMovingStorageScrollView = true;
        }


        private void OnStorageScrollViewDragFinish()
        {
            isMovingStorageScrollView = false;
        }
    }
}
