/*
 * Turns on automatic blocking and multiplies the owner's defence power by a per-level factor for a
 * per-level duration. A parallel coroutine fades a visual effect in and then out after three
 * seconds. When the buff ends, the defence is divided back and blocking is switched off. The
 * object then lives two more seconds before destroying itself.
 */
using System.Collections;
using UnityEngine;

namespace KiPowers
{
    public class FoxWits : KiPowerBase
    {
        [Header("FoxWits specifics")]
        [SerializeField] private float[] duration;
        [SerializeField] private float[] defencePowerMultiplier;
        [SerializeField] private TweenAlphaComponent tweenAlphaKiEffect;

        protected override IEnumerator CoroutineExecute()
        {
            tweenAlphaKiEffect.PlayForward();
            // Runs alongside the main coroutine, so the fade-out comes three seconds after the
            // start however long the buff lasts.
            StartCoroutine(StopKiFxCoroutine());

            ownerCharacter.IsOnAutomaticBlockMode = true;
            ownerCharacter.SetDefencePower(ownerCharacter.GetDefencePower() * defencePowerMultiplier[level - 1]);

            if (HudManager.Instance != null)
            {
                HudManager.Instance.CreateUiKipowerEffectActivated(GetActiveSpriteName(), duration[level - 1]);
            }

            yield return new WaitForSeconds(duration[level - 1]);

            ownerCharacter.SetDefencePower(ownerCharacter.GetDefencePower() / defencePowerMultiplier[level - 1]);
            ownerCharacter.IsOnAutomaticBlockMode = false;

            // The object is destroyed at duration + 2 seconds. If duration is under one second,
            // that comes before the three-second fade-out, which then never runs.
            yield return new WaitForSeconds(2f);
            Destroy(gameObject);
        }

        private IEnumerator StopKiFxCoroutine()
        {
            yield return new WaitForSeconds(3f);
            tweenAlphaKiEffect.PlayReverse();
        }

        public override void OnHitTriggerEnter(CharacterComponent otherCharacter)
        {
            
        }
    }
}
