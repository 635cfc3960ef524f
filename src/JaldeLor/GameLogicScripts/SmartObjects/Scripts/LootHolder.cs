/*
 * Turns a SmartObject into a lootable container that may start locked and, when opened, plays the
 * character's and its own opening animations before throwing its items out as collectables. Awake
 * plugs this component's callbacks into the SmartObject and, if one is present, into a
 * KeyToActivateLogic. Start then applies the initial lock state and tops up the serialized item
 * list from a preset. The locked flag decides whether StartInteraction opens anything, and a key
 * attempt can clear it with a dice roll scaled by lockQuality. Each spawned item is thrown with
 * the force stored at its own index in possibleForces.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace SmartObjects
{
    [AddComponentMenu("SmartObjects/MainLogic/LootHolder")]
    [RequireComponent(typeof(SmartObject))]
    public class LootHolder : MonoBehaviour
    {
        [HeaderAttribute("(Items)Items set in the array will be spawned, independent of the preset.")]
        [SerializeField]
        LootPresetIdEnum presetId = LootPresetIdEnum.Undefined;

        // Lock
        [SerializeField]
        bool locked = false;
        [SerializeField]
        string normalIconSpriteName = null;
        [SerializeField]
        string lockedIconSpriteName = null;
        /// <summary>
        /// Divides the sum of pick-lock skill and key effectiveness, so a higher value lowers the
        /// unlock chance; the inspector range keeps it away from zero.
        /// </summary>
        [SerializeField, Range(2, 10)] // a number between 2 and 10
        int lockQuality = 2;

        /// <summary>
        /// Passed to the interactor's controller to choose which character animation plays while
        /// the container opens.
        /// </summary>
        [SerializeField]
        AbstractCharacterController.InteractionType interactionType = AbstractCharacterController.InteractionType.Undefined;

        //Items
        [SerializeField]
        List<string> items = null;

        /// <summary>
        /// Each entry is a local-space throw vector (x along right, y along up, z along forward);
        /// the number of entries also caps how many preset items Start may add.
        /// </summary>
        [HeaderAttribute("(Spawn, Force)")]
        [SerializeField]
        List<Vector3> possibleForces = null;

        // Declarations for refrences
        [HeaderAttribute("(Others)")]
        [SerializeField]
        Collider inputReceiverCollider;
        [SerializeField]
        AnimationClip openning = null;
        [SerializeField]
        AnimationClip cantOpen = null;

        // Own variables
        Animation ownAnimation = null; // this object animation
        /// <summary>
        /// Set on the first unlocked interaction and never cleared here, so
        /// IsInteractionEnabledTest turns interaction off for good once the container is opened.
        /// </summary>
        bool opened = false;

        // components refrences:
        SmartObject smartObject = null;
        KeyToActivateLogic keyToActivateLogic = null;

        /// <summary>
        /// OnPlayInteraction and IsInteractionEnabledTest are assigned, replacing any earlier
        /// delegate, while the key events are added with +=.
        /// </summary>
        public void Awake()
        {
            // outside
            smartObject = GetComponent<SmartObject>();
            smartObject.OnPlayInteraction = StartInteraction;
            smartObject.IsInteractionEnabledTest = IsInteractionEnabledTest;

            // own
            ownAnimation = GetComponent<Animation>();

            // key logic
            keyToActivateLogic = GetComponent<KeyToActivateLogic>();
            // KeyToActivateLogic is optional; without it the container can leave the locked state
            // only through a direct call to Unlock.
            if (keyToActivateLogic != null)
            {
                keyToActivateLogic.OnLogicActivated += OnKeyLogicActivated;
                keyToActivateLogic.LogicActivationTest += KeyLogicActivationTest;
            }
        }

        public void Start()
        {
            // add initial state of lock, reason to do it in Start():
            // Toggle uses methods from its Start() method to set initial state
            if (locked)
                Lock();
            else
                Unlock();

            // add items from preset
            if (presetId != LootPresetIdEnum.Undefined)
            {
                // Preset items are appended after the serialized ones and the loop stops once
                // items reaches the force count; e.g. with 2 serialized items and 3 forces, only
                // the first generated item is kept.
                List<string> generatedItems = ItemsManager.Instance.RandomGenerateItemsList(presetId);
                // prevention to dont spawn more than can be
                for (int i = 0; i < generatedItems.Count && items.Count < possibleForces.Count; i++)
                {
                    items.Add(generatedItems[i]);
                }
            }
        }

        #region enabled interaction test

        bool IsInteractionEnabledTest()
        {
            return opened == false;
        }

        #endregion

        #region interaction methods

        /// <summary>
        /// While locked the call does nothing, and opened stays false, so the container remains
        /// interactable.
        /// </summary>
        public void StartInteraction()
        {
            if (!locked)
            {
                //oponiraj
                opened = true;
                StartCoroutine(CoroutineOpen());
            }
        }

        /// <summary>
        /// Waits 0.5 s before the character animation, another 0.5 s before its own clip and 0.4 s
        /// more before items spawn; the clip is added under the "openning" name on each run before
        /// Play.
        /// </summary>
        IEnumerator CoroutineOpen()
        {
            yield return new WaitForSeconds(0.5f);
            // play anim for character
            smartObject.GetInteractor().GetComponent<AbstractCharacterController>().PlayInteractionAnimation(interactionType);
            yield return new WaitForSeconds(0.5f);
            // play own anim
            ownAnimation.AddClip(openning, "openning");
            ownAnimation.Play("openning");
            yield return new WaitForSeconds(0.4f);
            //spawn items
            RandomPositionsService.RandomDeleteUntilCountReachs(items.Count, possibleForces);
            // An id unknown to ItemsMatrix is logged and skipped, but index i still selects
            // possibleForces[i], so each force stays paired with its item by position.
            for (int i = 0; i < items.Count; i++)
            {
                if (ItemsManager.Instance.ItemsMatrix.ContainsKey(items[i]))
                {
                    // create item
                    Item newItem = ItemsManager.Instance.InstantiateItem(items[i], null);
                    // throw
                    DumbCollectableItemComponent spawnedLootComponent = ItemsManager.Instance.SpawnDumbCollectableObject(newItem);
                    // Items start one unit above the container's pivot.
                    spawnedLootComponent.transform.position = transform.position + Vector3.up * 1;
                    // Converts the local force into world space with the container's axes; e.g.
                    // (0, 5, 2) becomes 5 units along up plus 2 along forward.
                    Vector3 calculatedVector = (transform.right).normalized * possibleForces[i].x +
                    transform.up.normalized * possibleForces[i].y +
                    transform.forward.normalized * possibleForces[i].z;
                    spawnedLootComponent.gameObject.GetComponent<ThrowGameObjectComponent>().Throw(calculatedVector);

                }
                else
                    Debug.LogError("[LootHolder] Loot is trying to create an item that the ItemsManager doesnt know. Id: " + items[i], this);
            }
            // stop anim for character
            smartObject.GetInteractor().GetComponent<AbstractCharacterController>().StopInteractionAnimation();
            // Releases the SmartObject only after every item has been thrown and the character
            // animation stopped.
            smartObject.FreeInteraction();
            smartObject.EndInteraction();

        }

        #endregion

        #region key logic

        /// <summary>
        /// Worked case: skill 40 and effectiveness 20 with lockQuality 3 give 60 / 3 = 20, so a
        /// Dice.getD100 result of 20 or lower succeeds; integer division truncates, so 61 / 3 is
        /// also 20.
        /// </summary>
        bool KeyLogicActivationTest(Item item)
        {
            int characterSkillPickLock = item.Owner.GetComponent<CharacterComponent>().SkillPickLock;
            int keyEffectiveness = item.KeyLogicActivationData.Effectiveness;

            int unlockChance = (characterSkillPickLock + keyEffectiveness) / lockQuality;
            int result = Dice.getD100();

            bool activationPossible = result <= unlockChance;
            if (!activationPossible)
            {
                Debug.Log("Loot unlock try FAILED!");
                NotifyManager.Instance.ShowTopNotification("You failed to unlock, chances are: " + unlockChance + "%", 2f);
            }

            return activationPossible;
        }

        /// <summary>
        /// The locked check keeps a repeated activation from running Unlock again.
        /// </summary>
        void OnKeyLogicActivated()
        {
            if (locked)
            {
                Debug.Log("Loot UNLOCKED SUCCESSFULLY!");
                Unlock();
            }

        }

        #endregion

        #region locking knobs

        /// <summary>
        /// Disables the input receiver collider if one is set and shows the locked icon when the
        /// SmartObject uses icons; it reads smartObject, so it must not run before Awake.
        /// </summary>
        public void Lock()
        {
            locked = true;
            // toggle collider of receiver for input if exist
            if (inputReceiverCollider != null)
            {
                inputReceiverCollider.enabled = false;
            }
            //add sprite if door have
            if (smartObject.UseInteractionIcon)
            {
                smartObject.SetInteractionIconSprite(lockedIconSpriteName);
            }
        }

        /// <summary>
        /// Mirrors Lock: enables the input receiver collider and restores the normal icon.
        /// </summary>
        public void Unlock()
        {
            locked = false;
            // toggle collider of receiver for input if exist
            if (inputReceiverCollider != null)
            {
                inputReceiverCollider.enabled = true;
            }
            //add sprite if door have
            if (smartObject.UseInteractionIcon)
            {
                smartObject.SetInteractionIconSprite(normalIconSpriteName);
            }

        }

        #endregion

        // editor only purposes
        public void OnDrawGizmosSelected()
        {
            // Draws each force as a red line from the pivot, with the same local-to-world
            // conversion used when throwing, so designers can preview throw directions.
            for (int i = 0; i < possibleForces.Count; i++)
            {
                Gizmos.color = Color.red;
                Vector3 calculatedVector = (transform.right).normalized * possibleForces[i].x +
                    transform.up.normalized * possibleForces[i].y +
                    transform.forward.normalized * possibleForces[i].z;
                Gizmos.DrawLine(transform.position, transform.position + calculatedVector);
            }
        }
    }
}
