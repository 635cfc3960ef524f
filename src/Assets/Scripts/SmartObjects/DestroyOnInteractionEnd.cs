/*
 * Destroys its GameObject the first time its required SmartObject raises OnEndInteraction. It
 * unsubscribes first, so the handler runs only once.
 */
using UnityEngine;

namespace SmartObjects
{
    [AddComponentMenu("SmartObjects/Action/DestroyOnInteractionEnd")]
    [RequireComponent(typeof(SmartObject))]
    public class DestroyOnInteractionEnd : MonoBehaviour 
    {
        SmartObject smartObject;
        
        public void Awake () 
        {
            smartObject = GetComponent<SmartObject>();
            smartObject.OnEndInteraction += new System.Action(InteractionEnd);
        }

        void InteractionEnd()
        {
            // A new delegate for the same method and target compares equal, so this removes the
            // earlier subscription.
            smartObject.OnEndInteraction -= new System.Action(InteractionEnd);

            Destroy(gameObject);
        }

    }
}
