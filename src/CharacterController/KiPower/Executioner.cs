/*
 * Ki power that raises the owner's critical hits for a time that depends on its level.
 * CoroutineExecute shows the ki effect, applies this level's critical range subtraction and
 * critical factor multiplier to the owner, waits, then removes both. It destroys the object two
 * seconds later. A side coroutine reverses both visual effects after three seconds.
 */
using System.Collections;
using UnityEngine;

namespace KiPowers {
	public class Executioner : KiPowerBase {

        [Header("Executioner specifics")]
		[SerializeField] float[] duration;
		[SerializeField] int[] criticalRangeSubtract;
		[SerializeField] float[] criticalFactorMultiplier;

		[SerializeField] TweenAlphaComponent tweenAlphaKiEffect;

        [SerializeField] TweenAlphaComponent brokenEffect;

		protected override IEnumerator CoroutineExecute () {
			tweenAlphaKiEffect.PlayForward();

            brokenEffect.transform.parent = null;
            StartCoroutine(StopKiAndBrokenFxCoroutine());

			// The arrays are indexed by level - 1, so level 1 reads entry 0 and each array needs
			// at least level entries.
			ownerCharacter.AttackerCriticalRangeSubtract += criticalRangeSubtract[level-1];
			ownerCharacter.AttackerCriticalFactorMultiplier *= criticalFactorMultiplier[level-1];

			if(HudManager.Instance != null) {
				HudManager.Instance.CreateUiKipowerEffectActivated(GetActiveSpriteName(), duration[level-1]);
			}

            yield return new WaitForSeconds(duration[level-1]);
            
            ownerCharacter.AttackerCriticalRangeSubtract -= criticalRangeSubtract[level-1];
			// Division undoes the earlier multiplication, so criticalFactorMultiplier entries must
			// be nonzero.
			ownerCharacter.AttackerCriticalFactorMultiplier /= criticalFactorMultiplier[level-1];

            yield return new WaitForSeconds(2.0f);
            // Destroying the object stops StopKiAndBrokenFxCoroutine if duration plus 2 seconds is
            // under 3.
            Destroy(gameObject);
		}

        IEnumerator StopKiAndBrokenFxCoroutine() {
            yield return new WaitForSeconds(3.0f);
            
            tweenAlphaKiEffect.PlayReverse();
            brokenEffect.PlayReverse();
        }

		public override void OnHitTriggerEnter (CharacterComponent otherCharacter) {
			
		}

	}
}
