/*
 * Shows a one-line dialogue for a character when its event is triggered, either normally or
 * immediately. The component registers both callbacks with EventsManager in Awake and removes them
 * in OnDestroy. A coroutine asks HudManager for a dialogue UI, waits until the time runs out or
 * the dialogue reports it is complete, and then destroys that UI.
 */
using System.Collections;
using System.Collections.Generic;
using EventsSystem;
using UnityEngine;

namespace EventsSystem
{
    [AddComponentMenu("EventsSystem/Handlers/PlaySimpleDialogueEventHandler")]
    public class PlaySimpleDialogueEventHandler : MonoBehaviour, IEventHandler
    {
        [SerializeField]
        private EventIdEnum eventId;
        [SerializeField]
        private CharacterComponent targetCharacter;
        [Multiline(4)]
        [SerializeField]
        private string text;
        [SerializeField]
        private float time;
        [SerializeField]
        private bool canSkip;

        /// <summary>
        /// Seconds elapsed since the current dialogue started; it is reset at the start of each
        /// playback.
        /// </summary>
        private float timeCounter;

#region Unity_Callbacks
        public void Awake()
        {
            // Registration happens only if EventsManager already exists at this Awake; otherwise
            // this handler never receives its event.
            RegisterCallbackActions();
            timeCounter = 0;
        }

        public void OnDestroy()
        {
            UnregisterCallbackActions();
        }
#endregion

#region IEventHandler_Fun
        public void RegisterCallbackActions()
        {
            if(EventsManager.Instance != null)
                EventsManager.Instance.RegisterCallbackActionsFor(eventId, EventTriggeredAction, EventTriggeredImmediateAction);
        }

        public void UnregisterCallbackActions()
        {
            if(EventsManager.Instance != null)
                EventsManager.Instance.UnregisterCallbackActionsFor(eventId, EventTriggeredAction, EventTriggeredImmediateAction);
        }

        public void EventTriggeredAction()
        {
            // The normal and the immediate callback both do the same thing, playing the dialogue.
            PlayDialogue();
        }

        public void EventTriggeredImmediateAction()
        {
            PlayDialogue();
        }
#endregion

        private void PlayDialogue()
        {
            StartCoroutine(CoroutinePlaySimpleDialog());
        }

        private IEnumerator CoroutinePlaySimpleDialog()
        {
            // The single line carries the owner, the text and the display time taken from the
            // inspector fields.
            HudManager.DialogLineStruct[] dialogLines = new HudManager.DialogLineStruct[1];

            dialogLines[0] = new HudManager.DialogLineStruct
            {
                owner = targetCharacter,
                text = text,
                time = time
            };
            
            UIHudSimpleDialogueComponent uiSimpleDialog = HudManager.Instance.PlaySimpleDialog(dialogLines, canSkip);
            timeCounter = 0;

            // The loop ends on whichever comes first. With time 3 at 60 frames per second, it runs
            // about 180 frames unless the UI reports DialoguesCompleted sooner, for example after
            // a skip when canSkip is set.
            while(timeCounter < time && !uiSimpleDialog.DialoguesCompleted)
            {
                timeCounter += Time.deltaTime;
                yield return null;
            }

            // The dialogue object is destroyed here in both exit cases, whether the time ran out
            // or the dialogue completed.
            Destroy(uiSimpleDialog.gameObject);
        }
    }
}
