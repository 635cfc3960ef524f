/*
 * Shows the HUD indicator and turns the hit trigger on after one delay and off after a second. It
 * destroys the object after a third delay. The delays add up, so 0.2, 0.5 and 1 give destruction
 * 1.7 s after the start. Hostile characters entering the trigger get attack hit effects with both
 * numeric arguments at zero.
 */
using System.Collections;
using UnityEngine;

namespace KiPowers
{
    public class WindOfDeath : KiPowerBase
    {
        [Header("WindOfDeath specifics")]
        [SerializeField] private int[] knockBack;
        [SerializeField] private float timeToTurnOnHitTrigger;
        [SerializeField] private float timeToTurnOffHitTrigger;
        [SerializeField] private float timeToDestroyKiPower;

        public override void OnHitTriggerEnter(CharacterComponent otherCharacter)
        {
            // Characters the owner is not hostile to are skipped, even though the trigger relay
            // already limits hits to enemies.
            if (otherCharacter.IsCharacterHostile(ownerCharacter))
            {
                CombatAnimationController.Instance.ApplyAttackHitEffects(
                    OwnerController, 
                    otherCharacter.GetComponent<AbstractCharacterController>(),
                    this,
                    0f,
                    0f,
                    null);
            }
        }

        protected override IEnumerator CoroutineExecute()
        {
            if (HudManager.Instance != null)
            {
                HudManager.Instance.CreateUiKipowerEffectActivated(GetActiveSpriteName(), 1f);
            }

            yield return new WaitForSeconds(timeToTurnOnHitTrigger);

            TurnOnHitTrigger();

            yield return new WaitForSeconds(timeToTurnOffHitTrigger);

            TurnOffHitTrigger();

            yield return new WaitForSeconds(timeToDestroyKiPower);

            Destroy(gameObject);
        }
    }
}
