/*
 * Temporarily raises the owner's attack speed and both move speeds for a duration that depends on
 * the level. When the time is up it undoes the change and destroys its own game object. Every
 * per-level array is read at level - 1, so level 1 uses element 0.
 */
using System.Collections;
using UnityEngine;

namespace KiPowers
{
    public class FallingLeafs : KiPowerBase
    {
        [Header("FallingLeafs Specifics")]
        [SerializeField] private float[] duration;
        [SerializeField] private float[] attackSpeedMultiplier;
        [SerializeField] private float[] moveSpeedMultiplier;

        protected override IEnumerator CoroutineExecute()
        {
            ownerController.AttackSpeed *= attackSpeedMultiplier[level - 1];
            ownerController.NormalMoveSpeed *= moveSpeedMultiplier[level - 1];
            ownerController.CombatMoveSpeed *= moveSpeedMultiplier[level - 1];

            if (HudManager.Instance != null)
            {
                HudManager.Instance.CreateUiKipowerEffectActivated(GetActiveSpriteName(), duration[level - 1]);
            }

            yield return new WaitForSeconds(duration[level - 1]);

            // The values are restored by dividing by the same multiplier. For example, speed 2
            // with multiplier 1.5 becomes 3, and 3 ÷ 1.5 gives 2 again.
            ownerController.AttackSpeed /= attackSpeedMultiplier[level - 1];
            ownerController.NormalMoveSpeed /= moveSpeedMultiplier[level - 1];
            ownerController.CombatMoveSpeed /= moveSpeedMultiplier[level - 1];

            Destroy(gameObject);
        }

        public override void OnHitTriggerEnter(CharacterComponent otherCharacter)
        {

        }
    }
}
