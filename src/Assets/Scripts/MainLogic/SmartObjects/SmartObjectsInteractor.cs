/*
 * Tracks the smart object a character is heading to and starts its interaction once the character
 * is close enough. SetSmartObjectToInteract claims a free, enabled object. Update polls the
 * approach rule each frame and, when it passes, plays the interaction, records it as the last one
 * and drops the pending target.
 */
using UnityEngine;

namespace SmartObjects
{
    public class SmartObjectsInteractor : MonoBehaviour
    {
        private SmartObject smartObjectToInteract;
        private SmartObject lastSmartObjectInteracted;

        public SmartObject LastSmartObjectInteracted { get => lastSmartObjectInteracted; }
        
        private void Awake()
        {
            smartObjectToInteract = null;
            lastSmartObjectInteracted = null;
        }

        /// <summary>
        /// A busy or disabled object is ignored, so the previous target, if any, stays pending.
        /// </summary>
        public void SetSmartObjectToInteract(SmartObject smartObjectToInteract)
        {
            if(!smartObjectToInteract.IsInteracting() && smartObjectToInteract.IsInteractionEnabled())
            {
                smartObjectToInteract.SetInteractor(this);
                this.smartObjectToInteract = smartObjectToInteract;
            }
        }

        public void CleanSmartObjectToInteract()
        {
            if (smartObjectToInteract != null)
            {
                smartObjectToInteract.CleanInteractor(this);
                smartObjectToInteract = null;
            }
        }
        
        /// <summary>
        /// The target is cleared right after PlayInteraction, so each claim starts at most one
        /// interaction.
        /// </summary>
        private void Update()
        {
            if (smartObjectToInteract != null && !smartObjectToInteract.IsInteracting() && smartObjectToInteract.IsApproachingRuleSatisfied())
            {
                smartObjectToInteract.PlayInteraction();
                lastSmartObjectInteracted = smartObjectToInteract;
                smartObjectToInteract = null;
            }
        }

        /*
         * Tells if this smart object interactor is at a defined distance to last interaction.
         */
        public bool IsCloseToLastInteraction(float sqrDistanceToConsiderClose)
        {
            if (lastSmartObjectInteracted != null)
            {
                // Compared as squared magnitudes, so the argument is also a squared distance.
                float sqrMagnitude = (transform.position - lastSmartObjectInteracted.transform.position).sqrMagnitude;
                return sqrMagnitude < sqrDistanceToConsiderClose;
            }
            else
            {
                return false;
            }
        }
    }
}
