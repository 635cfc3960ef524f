/*
 * Holds serializable per-level tuning for a special attack: duration, damage multiplier, animation
 * parameter, effects to spawn, whether it can be blocked, parried or dodged, hit detection, and
 * stun.
 */
using System;
using UnityEngine;

namespace SpecialAttack 
{
	[Serializable]
	public struct SpecialAttackLevelData 
	{
		[Serializable]
		public struct EffectInspector 
		{
			[Header ("########## Effect Setup ##########")]
			public string path;
			public bool parent;
			public HolderType holderType;

			public enum HolderType {
				FxHolder, RightHand, BodyCenter, Ground
			}
		}
	
		public float duration;
		public float damageMultiplier;
		public int animationParameter;
		public EffectInspector[] effects;
		public bool invulnerable, canRotate;
		
		public bool canBeBlocked;
		public bool canBeParried;
		public bool canBeDodged;
		
		public SpecialAttackHitDetection hitDetectionType;
		public SpecialAttackHitTrigger hitTrigger; //use instead of attackController.attackHitTrigger while this special attack level is running

		/// <summary>
		/// Range only limits the Inspector slider; code may still assign values outside 0 to 1.
		/// </summary>
		[Range(0, 1)]
		public float stunChance;
		public float stunDuration;
	}
}
