/*
 * Interaction that only plays an animation. When the SmartObject plays, the interactor's
 * controller runs the configured interaction animation for timer seconds, then stops it, and the
 * SmartObject is freed and ended.
 */
using System.Collections;
using UnityEngine;

namespace SmartObjects
{
    [RequireComponent(typeof(SmartObject))]
    [AddComponentMenu("SmartObjects/MainLogic/BlankInteraction")]

    public class BlankInteraction : MonoBehaviour
    {
        [SerializeField] float timer;
        [SerializeField] AbstractCharacterController.InteractionType interactionType;

        SmartObject smartObject;

        public void Awake()
        {
            smartObject = GetComponent<SmartObject>();

            smartObject.OnPlayInteraction += new System.Action(StartInteraction);
            
        }

        public void StartInteraction()
        {
            StartCoroutine(CoroutineInteracion());
        }

        IEnumerator CoroutineInteracion()
        {
            // The interactor must have an AbstractCharacterController, or this call throws.
            smartObject.GetInteractor().GetComponent<AbstractCharacterController>().PlayInteractionAnimation(interactionType);

            // WaitForSeconds uses scaled time, so changes to Time.timeScale stretch or shrink the
            // wait.
            yield return new WaitForSeconds(timer);

            smartObject.GetInteractor().GetComponent<AbstractCharacterController>().StopInteractionAnimation();

            // Freeing comes before ending the interaction.
            smartObject.FreeInteraction();
            smartObject.EndInteraction();
        }
    }
}
