/*
 * Runs a single storage chest for the scene: interacting plays the character's and the chest's
 * opening animations, then opens the storage window and pauses time. While the window is open,
 * items the player drops into its areas move between the interactor's EquipmentManager and the
 * equipment held by PlayerStorageDataManager. Window events are subscribed when it opens and
 * removed when it closes; the close then plays the clip backwards and releases the SmartObject.
 * Item desks are rebuilt after every transfer, so the slot indexes the UI sends refer to the
 * current lists.
 */
using System.Collections.Generic;
using System.Collections;

using UnityEngine;
using Ui;

namespace SmartObjects
{
    [AddComponentMenu("SmartObjects/MainLogic/PlayerStorage")]
    [RequireComponent(typeof(SmartObject))]
    public class PlayerStorage : MonoBehaviour
    {
        private const string OPEN_CLIP_NAME = "openning";

        /// <summary>
        /// Set by the first Awake; OnDestroy clears it only when it still points to this component.
        /// </summary>
        private static PlayerStorage instance = null;

        [SerializeField]
        private AbstractCharacterController.InteractionType interactionType = AbstractCharacterController.InteractionType.Undefined;

        [SerializeField]
        private AnimationClip openClip = null;

        private Animation theAnimation = null;
        private SmartObject smartObject = null;

        // interaction only
        private EquipmentManager interactorEquipment = null;
        /// <summary>
        /// Lists the UI slot indexes point into; they are rebuilt by RefreshItemDesks.
        /// </summary>
        private List<Item> interactorItemsDesk = null;
        private List<Item> storageItemsDesk = null;
        private UIPlayerStorageWindow uiPlayerStorageWindow = null;

        public static PlayerStorage Instance
        {
            get { return instance; }
        }

        public SmartObject SmartObject
        {
            get { return smartObject; }
        }

        private void Awake()
        {

            // A second component only logs an error, so its SmartObject never gets PlayInteraction
            // and its own fields stay null.
            if (instance == null)
            {
                instance = this;

                smartObject = GetComponent<SmartObject>();
                smartObject.OnPlayInteraction += PlayInteraction;

                theAnimation = GetComponent<Animation>();
                // Added once here, then played forward on open and at negative speed on close.
                theAnimation.AddClip(openClip, OPEN_CLIP_NAME);
            }
            else
            {
                Debug.LogError("[PlayerStorage] The scene has more than 1 PlayerStorage, this will cause errors and unexpected behavior.");
            }
        }

        private void OnDestroy()
        {
            if (instance == this)
                instance = null;
        }

        #region interaction

        public void PlayInteraction()
        {
            StartCoroutine(CoroutinePlayInteracion());
        }

        /// <summary>
        /// Waits 0.5 s before the character animation, 0.5 s before the chest clip and 0.8 s before
        /// showing the window.
        /// </summary>
        IEnumerator CoroutinePlayInteracion()
        {
            yield return new WaitForSeconds(0.5f);
            // play anim for character
            smartObject.GetInteractor().GetComponent<AbstractCharacterController>().PlayInteractionAnimation(interactionType);
            yield return new WaitForSeconds(0.5f);
            // play own anim
            theAnimation[OPEN_CLIP_NAME].speed = 1f;
            theAnimation.Play(OPEN_CLIP_NAME);
            yield return new WaitForSeconds(0.8f);

            uiPlayerStorageWindow = UIManager.Instance.ShowWindow(UIEnumIdentifier.UIPlayerStorageWindow) as UIPlayerStorageWindow;
            uiPlayerStorageWindow.UpdatePlayerLevel(PlayerComponent.Instance.GetLevel());
            // subscribe for events, and update carried items desk
            uiPlayerStorageWindow.OnDropItemOnCarryArea += OnPlayerCarryItem;
            uiPlayerStorageWindow.OnDropItemOnStoreArea += OnPlayerStoreItem;
            uiPlayerStorageWindow.OnOutsideCloseButtonClicked += OnUiWindowCloseClicked;

            // prepare data
            interactorEquipment = smartObject.GetInteractor().GetComponent<EquipmentManager>();
            // refresh
            RefreshItemDesks();
            // Pauses only after setup; the close path unpauses before its WaitForSeconds, which
            // runs on scaled time and would otherwise stall.
            TimeScaleManager.Instance.Pause(true);
        }

        /// <summary>
        /// Unsubscribing keeps the next interaction's += from stacking duplicate handlers on a
        /// window that is shown again.
        /// </summary>
        void OnUiWindowCloseClicked()
        {
            UIManager.Instance.CloseWindow(UIEnumIdentifier.UIPlayerStorageWindow);
            uiPlayerStorageWindow.OnDropItemOnCarryArea -= OnPlayerCarryItem;
            uiPlayerStorageWindow.OnDropItemOnStoreArea -= OnPlayerStoreItem;
            uiPlayerStorageWindow.OnOutsideCloseButtonClicked -= OnUiWindowCloseClicked;

            StartCoroutine(CoroutineEndInteraction());
        }

        IEnumerator CoroutineEndInteraction()
        {
            HudManager.Instance.UpdateReadItems();
            HudManager.Instance.UpdatePlayerCharm();
            TimeScaleManager.Instance.Pause(false);
            // stop anim for character
            smartObject.GetInteractor().GetComponent<AbstractCharacterController>().StopInteractionAnimation();
            // play own anim
            theAnimation[OPEN_CLIP_NAME].speed = -1f;
            theAnimation.Play(OPEN_CLIP_NAME);
            yield return new WaitForSeconds(0.8f);
            smartObject.FreeInteraction();
            smartObject.EndInteraction();
        }

        void OnPlayerCarryItem(int slotIndex)
        {
            // Only carrying is checked against backpack space; storing transfers with no capacity
            // test here.
            if (interactorEquipment.Backpack.CanPack(storageItemsDesk[slotIndex]))
            {
                EquipmentManager.TransferItem(storageItemsDesk[slotIndex], PlayerStorageDataManager.Instance.Equipment, interactorEquipment);
                PlayerStorageDataManager.Instance.RefreshInfinitude();
                // refresh
                RefreshItemDesks();
            }
            else
            {
                NotifyManager.Instance.ShowCenterNotification("You can't carry it, your inventory is full!");
            }

        }

        void OnPlayerStoreItem(int slotIndex)
        {
            EquipmentManager.TransferItem(interactorItemsDesk[slotIndex], interactorEquipment, PlayerStorageDataManager.Instance.Equipment);
            PlayerStorageDataManager.Instance.RefreshInfinitude();
            // refresh
            RefreshItemDesks();

        }

        /// <summary>
        /// Both desks are rebuilt with the same arguments and pushed to the window together, so the
        /// two sides stay in step.
        /// </summary>
        private void RefreshItemDesks()
        {
            interactorItemsDesk = interactorEquipment.GenerateItemsDesk(null, false);
            storageItemsDesk = PlayerStorageDataManager.Instance.Equipment.GenerateItemsDesk(null, false);
            uiPlayerStorageWindow.UpdateItemDesks(interactorItemsDesk, storageItemsDesk);
        }

        #endregion
    }
}
