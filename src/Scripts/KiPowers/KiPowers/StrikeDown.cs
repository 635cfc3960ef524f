/*
 * Puts the owner into strike-down mode with a per-level enemy ki threshold for a per-level
 * duration. When the time ends it clears the mode and resets the threshold to zero. A visual
 * effect fades in at the start and out after three seconds on a parallel coroutine. The object is
 * destroyed two seconds after the mode ends.
 */
using System.Collections;
using UnityEngine;

namespace KiPowers
{
    public class StrikeDown : KiPowerBase
    {
        [Header("StrikeDown specifics")]
        [SerializeField] private float[] duration;
        [SerializeField] private int[] enemiesKiThreshold;
        [SerializeField] private TweenAlphaComponent tweenAlphaKiEffect;

        protected override IEnumerator CoroutineExecute()
        {
            tweenAlphaKiEffect.PlayForward();
            StartCoroutine(StopKiFxCoroutine());

            ownerCharacter.IsOnStrikeDownMode = true;
            // Level 1 reads enemiesKiThreshold[0]. The array needs at least as many entries as the
            // highest level used.
            ownerCharacter.StrikeDownModeKiThreshold = enemiesKiThreshold[level - 1];

            if (HudManager.Instance != null)
            {
                HudManager.Instance.CreateUiKipowerEffectActivated(GetActiveSpriteName(), duration[level - 1]);
            }

            yield return new WaitForSeconds(duration[level - 1]);

            ownerCharacter.IsOnStrikeDownMode = false;
            ownerCharacter.StrikeDownModeKiThreshold = 0;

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
