/*
 * Lists special attack hit detection kinds; NONE, value 0, is default.
 */
namespace SpecialAttack {
	public enum SpecialAttackHitDetection {
		NONE,
		MELEE_STRIKE,
		MISSILE_STRIKE,
		AREA_DAMAGE
	}
}
