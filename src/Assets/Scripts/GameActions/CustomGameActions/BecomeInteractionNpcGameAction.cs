/*
 * Reverses hostility on activation. The character stops treating the other as hostile, its tap
 * receiver becomes a smart-object interaction target, and enemy awareness and both lock targets
 * are cleared. Either reference may be left unset, and the action still completes after logging an
 * error when the friendly character is missing.
 */
using UnityEngine;

[RequireComponent(typeof(GameAction))]
[AddComponentMenu("GameActions/CustomAction/BecomeInteractionNpcGameAction")]
public class BecomeInteractionNpcGameAction : MonoBehaviour
{
    [SerializeField]
    private CharacterComponent characterThatWillBecomeFriendly = default;
    [SerializeField]
    private CharacterComponent characterToRemoveFromHostiles = default;

    private GameAction gameAction;

    private void Awake()
    {
        gameAction = GetComponent<GameAction>();
    }

    private void Start()
    {
        gameAction.OnActivate += ObjectOnActivated;
    }

    private void ObjectOnActivated(GameAction obj)
    {
        if(characterToRemoveFromHostiles != null)
        {
            characterThatWillBecomeFriendly.SetHostile(characterToRemoveFromHostiles, false);
        }
        if (characterThatWillBecomeFriendly != null)
        {
            TapReceiver tapReceiver = characterThatWillBecomeFriendly.GetComponentInChildren<TapReceiver>();
            if (tapReceiver != null)
            {
                // The tap receiver is retagged and pointed at the character's SmartObject
                // component instead of its CharacterComponent, the reverse of
                // BecomeEnemyGameAction.
                tapReceiver.gameObject.tag = Tags.SmartObject.ToString();
                tapReceiver.CharacterComponentOwner = null;
                tapReceiver.SmartObject = characterThatWillBecomeFriendly.GetComponent<SmartObjects.SmartObject>();
            }

            var enemy = characterThatWillBecomeFriendly as EnemyComponent;
            if (enemy != null)
            {
                enemy.ClearPlayerAwareness();
            }

            // Both characters drop their lock target, so neither keeps targeting the other.
            characterThatWillBecomeFriendly.SetLockTarget(null);
        }
        else
        {
            Debug.LogError("[BecomeInteractionNpcGameAction] characterThatWillBecomeFriendly is null!", this);
        }

        if(characterToRemoveFromHostiles != null)
        {
            characterToRemoveFromHostiles.SetLockTarget(null);
        }

        gameAction.Done();
    }
}
