/*
 * NPC dialogue driven by a SmartObject. Awake subscribes PlayInteraction and installs the enable
 * test. The coroutine optionally turns the NPC toward the interactor, builds HUD dialog lines from
 * the first or second set, and plays them either as an extended dialog tied to GameManager or as a
 * one-shot simple dialog. Update watches for the dialog ending or the interactor walking away, and
 * FreeTheInteraction then releases the smart object and resets the flags. isSetToChat plus a 0.35
 * s cooldown keep a new chat from starting meanwhile.
 */
using System;
using System.Collections;
using UnityEngine;

namespace SmartObjects
{
    [RequireComponent(typeof(CharacterComponent))]
    [AddComponentMenu("SmartObjects/MainLogic/ChattyNpc")]
    public class ChattyNpc : MonoBehaviour
    {
        [Serializable]
        public struct ChattyNpcLineStruct
        {
            public enum OwnerEnum
            {
                SMART_OBJECT        = 00,
                /// <summary>
                /// Picks which CharacterComponent speaks the line: the NPC itself or whoever
                /// interacted.
                /// </summary>
                INTERACTOR          = 01
            }

            public OwnerEnum ownerEnum;

            [Multiline(4)]
            public string text;
            public float time;
            [Range(0.0f, 1.0f)]
            public byte side;
        }

        const float COOLDOWN_TIME_BETWEEN_INPUTS = 0.35f;

        [SerializeField] ChattyNpcLineStruct[] lines;
        /// <summary>
        /// Used instead of lines on every chat after the first, as long as it is non-empty.
        /// </summary>
        [SerializeField] ChattyNpcLineStruct[] secondLines;
        [SerializeField] bool isExtended;
        [SerializeField] float timeToFreeTheInteraction;


        [Header("Other Stuff")]
        [SerializeField] bool rotateToTalk;

        SmartObject smartObject;
        AbstractCharacterController abstractCharacterController;
        CharacterComponent characterComponent;

        bool isSetToChat;
        bool isChatting;

        UIHudSimpleDialogueComponent simpleDialogueUI;

        /// <summary>
        /// This is a squared distance, so the default 16 lets the interactor move up to 4 units
        /// away.
        /// </summary>
        [SerializeField]
        float maxSqrDistanceToKeepDialogueOn = 16.0f;

        /// <summary>
        /// Starts at negative infinity so the first input always passes the cooldown.
        /// </summary>
        float lastTimeInputReceived;

        bool hasTalkedOnce;
        
        public ChattyNpcLineStruct[] Lines
        {
            set { this.lines = value; }
        }

        public bool IsExtended
        {
            get { return isExtended; }
            set { isExtended = value; }
        }

        public float TimeToFreeTheInteraction
        {
            get { return timeToFreeTheInteraction; }
            set { timeToFreeTheInteraction = value; }
        }

        public bool RotateToTalk
        {
            get { return rotateToTalk; }
            set { rotateToTalk = value; }
        }

        void Awake()
        {
            isSetToChat = false;
            isChatting = false;

            hasTalkedOnce = false;

            smartObject = GetComponent<SmartObject>();
            if (this.smartObject != null)
            {
                this.smartObject.OnPlayInteraction += PlayInteraction;
                // Assigned rather than added, so it replaces any enable test already set on the
                // SmartObject.
                this.smartObject.IsInteractionEnabledTest = IsInteractionEnabledTest;
            }
            abstractCharacterController = GetComponent<AbstractCharacterController>();
            characterComponent = GetComponent<CharacterComponent>();

            lastTimeInputReceived = float.NegativeInfinity;
        }

        void OnDestroy()
        {
            if (smartObject != null)
            {
                this.smartObject.OnPlayInteraction -= PlayInteraction;
            }
        }

        void Update()
        {
            if (smartObject != null)
            {
                // This only runs while the interaction is taken and an interactor exists.
                if (!smartObject.IsInteractionFree() && smartObject.GetInteractor() != null)
                {
                    // An extended chat ends once the HUD stops playing it. A simple chat ends when
                    // the interactor is beyond the distance limit or the simple dialog reports it
                    // has finished.
                    if ((isExtended && isChatting && !HudManager.Instance.IsPlayingExtendedDialogue())
                                ||
                        (!isExtended && simpleDialogueUI != null &&
                                ((this.transform.position - this.smartObject.GetInteractor().transform.position).sqrMagnitude > maxSqrDistanceToKeepDialogueOn ||
                                    simpleDialogueUI.IsFinished())))
                    {
                        FreeTheInteraction();
                    }
                }
            }
            else
            {
                Debug.LogError("[ChattyNpc] There is no smartObject component attached on " + this.name, this);
            }
        }

        bool HasCooldownSinceLastInput()
        {
            float time = Time.time;
            float delta = time - lastTimeInputReceived;
            // Example: an input at 10.0 checked at 10.3 gives 0.3, which is not above 0.35, so
            // interaction stays disabled.
            return delta > COOLDOWN_TIME_BETWEEN_INPUTS;
        }

        bool IsInteractionEnabledTest()
        {
            return !isSetToChat 
                && HasCooldownSinceLastInput();
        }

        public void PlayInteraction()
        {
            StartCoroutine(CoroutineChat());
            // StartCoroutine runs CoroutineChat until its first yield before returning, so
            // isSetToChat is already true by this line.
            lastTimeInputReceived = Time.time;
        }

        IEnumerator CoroutineChat()
        {
            isSetToChat = true;
            // Cinematic mode stays on until FreeTheInteraction.
            characterComponent.IsInCinematicMode = true;

            if (rotateToTalk)
            {

                Vector3 targetPosition = smartObject.GetInteractor().transform.position - transform.position;
                // The loop turns the NPC only while its controller reports it is stopped, stops
                // any movement otherwise, and ends once the NPC faces within 5 degrees of the
                // interactor. The direction is recomputed and flattened on the y axis on each
                // turning frame.
                while (Vector3.Angle(transform.forward, targetPosition) > 5f)
                {
                    if (abstractCharacterController.IsStopped())
                    {
                    targetPosition = smartObject.GetInteractor().transform.position - transform.position;
                    targetPosition.y = 0.0f;
                    targetPosition.Normalize();
                        abstractCharacterController.RotateTo(targetPosition, 5f);
                    }
                    else
                    { 
                        abstractCharacterController.StopMovement();
                    }

                    yield return new WaitForEndOfFrame();

                }
            }

            float dialogDuration = 0f;
            CharacterComponent smartObjectCharacterComponent = GetComponent<CharacterComponent>();
            CharacterComponent interactorCharacterComponent = smartObject.GetInteractor().GetComponent<CharacterComponent>();
            ChattyNpcLineStruct[] linesToUse;
            // The first chat always uses lines, and later chats use secondLines when it has
            // entries.
            if (!hasTalkedOnce || secondLines == null || secondLines.Length == 0)
            {
                linesToUse = lines;
            }
            else
            {
                linesToUse = secondLines;
            }
            HudManager.DialogLineStruct[] dialogLines = new HudManager.DialogLineStruct[linesToUse.Length];
            for (int i = 0; i < linesToUse.Length; i++)
            {
                HudManager.DialogLineStruct temp = new HudManager.DialogLineStruct()
                {
                    owner = linesToUse[i].ownerEnum == ChattyNpcLineStruct.OwnerEnum.SMART_OBJECT ? smartObjectCharacterComponent : interactorCharacterComponent,
                    side = linesToUse[i].side,
                    text = linesToUse[i].text,
                    time = linesToUse[i].time
                };
                dialogLines[i] = temp;
                dialogDuration += temp.time;
            }

            // hasTalkedOnce is set here, so the second set applies from the next chat.
            isChatting = true;
            hasTalkedOnce = true;

            if (isExtended)
            {
                HudManager.Instance.PlayExtendedDialog(dialogLines, true);
                // Extended dialogs also start a GameManager interaction, which FreeTheInteraction
                // stops.
                GameManager.Instance.StartInteraction();
            }
            else
            {
                PlaySimpleDialogOneShot(dialogLines);
            }
        }

        /// <summary>
        /// Cleanup order: stop the GameManager interaction for extended chats, free the smart
        /// object, destroy any simple dialog UI, leave cinematic mode, end the interaction, then
        /// clear the flags that let a new chat begin.
        /// </summary>
        void FreeTheInteraction()
        {
            if (isExtended)
            {
                GameManager.Instance.StopInteraction();
            }
            smartObject.FreeInteraction();

            if (this.simpleDialogueUI != null)
            {
                Destroy(this.simpleDialogueUI.gameObject);
                this.simpleDialogueUI = null;
            }

            this.characterComponent.IsInCinematicMode = false;

            // EndInteraction is what OnEndInteraction listeners such as DestroyOnInteractionEnd
            // react to.
            smartObject.EndInteraction();

            isSetToChat = false;
            isChatting = false;
        }

        void PlaySimpleDialogOneShot(HudManager.DialogLineStruct[] dialogLines)
        {
            this.simpleDialogueUI = HudManager.Instance.PlaySimpleDialog(dialogLines, true);
        }
    }
}
