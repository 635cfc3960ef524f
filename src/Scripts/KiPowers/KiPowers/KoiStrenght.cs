/*
 * Multiplies the owner's attack power modifier by a per-level factor for a per-level duration. Two
 * carp fades and a particle fade play in at the start and out three seconds later on a parallel
 * coroutine. After the duration the modifier is divided back, and the object is destroyed two
 * seconds later. LateUpdate keeps the graphic unrotated.
 */
using System.Collections;
using UnityEngine;

namespace KiPowers
{
    public class KoiStrenght : KiPowerBase
    {
        [Header("KoiStrenght Specifics")]
        [SerializeField] private float[] duration;
        [SerializeField] private float[] attackPowerMultiplier;
        [SerializeField] private GameObject graphicObject;
        [SerializeField] private TweenAlphaComponent tweenAlphaCarpa1;
        [SerializeField] private TweenAlphaComponent tweenAlphaCarpa2;
        [SerializeField] private TweenAlphaComponent tweenAlphaKiParticleEffect;

        protected override IEnumerator CoroutineExecute()
        {
            tweenAlphaCarpa1.PlayForward();
            tweenAlphaCarpa2.PlayForward();
            tweenAlphaKiParticleEffect.PlayForward();
            StartCoroutine(StopKiFxCoroutine());

            ownerCharacter.AttackPowerModifier *= attackPowerMultiplier[level - 1];

            if (HudManager.Instance != null)
            {
                HudManager.Instance.CreateUiKipowerEffectActivated(GetActiveSpriteName(), duration[level - 1]);
            }

            yield return new WaitForSeconds(duration[level - 1]);

            // Dividing by the same factor restores the value. For example, 1.0 × 1.25 = 1.25, and
            // 1.25 ÷ 1.25 = 1.0.
            ownerCharacter.AttackPowerModifier /= attackPowerMultiplier[level - 1];

            yield return new WaitForSeconds(2f);
            Destroy(gameObject);
        }

        private IEnumerator StopKiFxCoroutine()
        {
            yield return new WaitForSeconds(3f);
            tweenAlphaCarpa1.PlayReverse();
            tweenAlphaCarpa2.PlayReverse();
            tweenAlphaKiParticleEffect.PlayReverse();
        }

        /// <summary>
        /// Runs after the frame's movement and animation, so the graphic's world rotation goes back
        /// to identity even when its parent turns.
        /// </summary>
        public void LateUpdate()
        {
            graphicObject.transform.rotation = Quaternion.identity;
        }

        public override void OnHitTriggerEnter(CharacterComponent otherCharacter)
        {

        }
    }
}
