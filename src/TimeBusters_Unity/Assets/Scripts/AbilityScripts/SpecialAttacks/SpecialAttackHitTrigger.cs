/*
 * Collects living characters hostile to the attack's owner while they are inside this trigger
 * collider. It hits all of them when ApplyHitOnAllHostilesWithin is called. Enter adds without
 * duplicates, and exit removes whatever character leaves. The owning SpecialAttackBase is taken
 * from the inspector, or else from a parent in Awake.
 */
namespace SpecialAttack {
	using UnityEngine;
	using System.Collections.Generic;

	public class SpecialAttackHitTrigger : MonoBehaviour {

		[SerializeField]
		private SpecialAttackBase specialAttack;

		private List<CharacterComponent> hostilesOnTrigger;

		void Awake () {
			if (specialAttack == null) {
				Debug.LogWarning("[SpecialAttackHitTrigger] specialAttack not assigned!", this);
				specialAttack = GetComponentInParent<SpecialAttackBase>();
			}

			hostilesOnTrigger = new List<CharacterComponent>();
		}

		void OnTriggerEnter (Collider other) {
			CharacterComponent charC = other.GetComponent<CharacterComponent>();
			if (charC != null) {
				// Dead or friendly characters are never tracked; state is checked only on entry,
				// so a character that dies inside stays in the list.
				if (charC.IsDead() == false && charC.IsCharacterHostile(specialAttack.OwnerCharacter)) {
					if (!hostilesOnTrigger.Contains(charC)) {
						hostilesOnTrigger.Add(charC);
					}
				}
			}
		}

		void OnTriggerExit (Collider other) {
			CharacterComponent charC = other.GetComponent<CharacterComponent>();
			if (charC != null) {
				// Remove quietly returns false for characters that were never added.
				hostilesOnTrigger.Remove(charC);
			}
		}

		public void ApplyHitOnAllHostilesWithin() {
			for (int i = 0; i < hostilesOnTrigger.Count; i++) {
				AbstractCharacterController characterController = hostilesOnTrigger[i].GetComponent<AbstractCharacterController>();
				// A character is hit unless all three hold: it is in evasion time, it cannot take
				// hits while dodging, and the attack can be dodged.
				if (!characterController.IsOnEvasionTime() || characterController.CanTakeHitOnDodge == true || (specialAttack != null && specialAttack.CanBeDodged() == false)) {
					// enemy hit as result
					hostilesOnTrigger[i].DefineAttackResult(specialAttack.OwnerCharacter, false, 0);
					// animate yes, but don't play sounds
					CombatAnimationController.Instance.ApplyAttackHitEffects(specialAttack.OwnerController, characterController, null, 0, 0, specialAttack);
				}
			}
		}

	}
}
