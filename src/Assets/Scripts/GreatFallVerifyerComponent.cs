/*
 * Kills any Player- or Enemy-tagged character that enters this trigger: infinite damage that may
 * break defensive mode, then the controller's Die, then a kill report to GameManager with no
 * killer. Objects that lack either component are only logged.
 */
using UnityEngine;

public class GreatFallVerifyerComponent : MonoBehaviour
{
    private void OnTriggerEnter(Collider c)
    {
        if(c.tag == Tags.Player.ToString() || c.tag == Tags.Enemy.ToString())
        {
            CharacterComponent character = c.GetComponent<CharacterComponent>();
            AbstractCharacterController controller = c.GetComponent<AbstractCharacterController>();

            if (character != null && controller != null)
            {
                character.DealDamage(Mathf.Infinity, null, true);
                controller.Die();

                GameManager.Instance.NotifyKill(null, controller, false, true);
            }
            else
            {
                   Debug.Log("[GreatFallVerifyerComponent] Could not get CharacterComponent and AbstractCharacterController from " + c.name, this);
            }
        }
    }
}
