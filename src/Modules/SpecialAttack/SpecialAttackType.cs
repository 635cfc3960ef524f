/*
 * Names the special attack kinds; NONE, value 0, is default.
 */
namespace SpecialAttack 
{
	public enum SpecialAttackType 
	{
		NONE,
		COMBO_3x_STRIKES,
		SMITE_BIGGER,
		SPIN,
		JUMP_AND_SMASH,
		SLOT_AVAILABLE,
		SMITE,
		THRUST,
		THRUST_BOSS
	}
}
