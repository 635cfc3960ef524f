/*
 * Plays particles, a fade and the object's AudioSource, then switches on the hit trigger after a
 * configured delay. After a second delay it stops the effects and destroys itself two seconds
 * later. Hostile characters reported through OnHitTriggerEnter receive hit effects. They are
 * knocked back only when their health is below the level's threshold.
 */
using System.Collections;
using UnityEngine;

namespace KiPowers
{
    public class WarShout : KiPowerBase
    {
        [Header("WarShout specifics")]
        [SerializeField] private float[] duration;
        [SerializeField] private int[] enemiesKiThreshold;
        [SerializeField] private float timeToTurnOnHitTrigger;
        [SerializeField] private float timeToStopKiPower;
        [SerializeField] private TweenAlphaComponent tweenKiEffect;
        [SerializeField] private ParticleSystem particle;

        protected override IEnumerator CoroutineExecute()
        {
            if (HudManager.Instance != null)
            {
                // The HUD indicator is given a fixed one-second length, not a value from the
                // duration array.
                HudManager.Instance.CreateUiKipowerEffectActivated(GetActiveSpriteName(), 1f);
            }

            particle.Play();
            tweenKiEffect.PlayForward();
            // Needs an AudioSource on this object, or GetComponent returns null and Play throws.
            GetComponent<AudioSource>().Play();

            yield return new WaitForSeconds(timeToTurnOnHitTrigger);

            TurnOnHitTrigger();

            yield return new WaitForSeconds(timeToStopKiPower);

            particle.Stop();
            tweenKiEffect.PlayReverse();

            yield return new WaitForSeconds(2f);

            Destroy(gameObject);
        }

        public override void OnHitTriggerEnter(CharacterComponent otherCharacter)
        {
            if (otherCharacter.IsCharacterHostile(ownerCharacter))
            {
                // Example: threshold 50 and duration 1.5 at this level. An enemy with 40 health
                // gets a 1.5 s knock-back, and one with 50 or more gets 0.
                float knockBackDuration = (otherCharacter.GetHealth() < enemiesKiThreshold[level - 1]) ? duration[level - 1] : 0f;
                CombatAnimationController.Instance.ApplyAttackHitEffects(
                    OwnerController,
                    otherCharacter.GetComponent<AbstractCharacterController>(),
                    this,
                    knockBackDuration,
                    0f,
                    null);
            }
        }
    }
}
