/*
 * Picks and runs special attacks for one character. Awake copies the inspector entries into a
 * dictionary keyed by attack type. Along the way it squares the distance limits and resets the
 * last-use times; duplicate types make Dictionary.Add throw. RunSpecialAttacksTestCriterias walks
 * the entries in a circle and returns the first type whose criteria and chance roll pass, or NONE.
 * StartSpecialAttack has SpecialAttacksManager build the attack and records it as in execution,
 * which makes every later test fail. It also plays the animation and stamps the cooldown. A
 * coroutine destroys the attack after its level's duration and clears the slot.
 */
namespace SpecialAttack {

	using UnityEngine;
	using System.Collections;
	using System.Collections.Generic;

	[RequireComponent(typeof(AbstractCharacterController))]
	public class SpecialAttackController : MonoBehaviour {

		/// <summary>
		/// Must lie in 0..Length-1 when the random start is off, because it is used directly as an
		/// array index.
		/// </summary>
		[SerializeField]
		private int startTestAtIndex;

		[SerializeField]
		private bool startTestAtRandomIndex;

		[SerializeField]
		private SpecialAttackCharacterData[] specialAttackCharacterData;

		/// <summary>
		/// When false the loop stops after one pass, so only the entry at the start index is
		/// tested.
		/// </summary>
		[SerializeField]
		private bool testAllSpecialAttackCriterias = true;

		[System.Serializable]
		public class SpecialAttackCharacterData {
			public SpecialAttackType specialAttackType;
			public float minDistance;

			[HideInInspector]
			public float minSqrDistance;
			[HideInInspector]
			public float maxSqrDistance;

			public bool targetNeedToBeStunned;

			[Range(1, 5)]
			public int currentLevel = 1;
			[Range(0, 1)]
			public float chance = 0.5f;
			public float maxDistance = 10.0f;

			[Range(0, 1)]
			public float minHealth = 0.0f;
			[Range(0, 1)]
			public float maxHealth = 1.0f;

			public float cooldownTime;
			[HideInInspector]
			public float lastTimeUsed = Mathf.NegativeInfinity;

			/// <summary>
			/// NONE lets the attack be used with any weapon; any other value must match the
			/// character's current melee weapon class.
			/// </summary>
			public WeaponData.ClassEnum onlyWithWeaponType;
		}

		private Dictionary<SpecialAttackType, SpecialAttackCharacterData> specialAttacksDataDictionary;
		private AbstractCharacterController characterController;

		private SpecialAttackBase specialAttackInExecution;

		void Awake () {
			characterController = GetComponent<AbstractCharacterController>();
			specialAttacksDataDictionary = new Dictionary<SpecialAttackType, SpecialAttackCharacterData>();

			for (int i = 0; i < specialAttackCharacterData.Length; i++) {
				specialAttackCharacterData[i].lastTimeUsed = Mathf.NegativeInfinity;
				specialAttackCharacterData[i].minSqrDistance = specialAttackCharacterData[i].minDistance * specialAttackCharacterData[i].minDistance;
				specialAttackCharacterData[i].maxSqrDistance = specialAttackCharacterData[i].maxDistance * specialAttackCharacterData[i].maxDistance;
				specialAttacksDataDictionary.Add(specialAttackCharacterData[i].specialAttackType, specialAttackCharacterData[i]);
			}
		}

		/// <summary>
		/// Example with 3 entries and start 1: it tests 1, then 2, then 0, and stops when index
		/// wraps back to 1. On success it returns the type just tested. The characterController
		/// parameter hides the field of the same name.
		/// </summary>
		public SpecialAttackType RunSpecialAttacksTestCriterias (AbstractCharacterController characterController, CharacterComponent character, Transform target) {
			if (specialAttackCharacterData.Length == 0) {
				return SpecialAttackType.NONE;
			}

			int startIndex;
			if (!startTestAtRandomIndex) {
				startIndex = startTestAtIndex;
			}
			else {
				startIndex = Random.Range(0, specialAttackCharacterData.Length);
			}

			SpecialAttackType specialAttackResult;
			int index = startIndex;
			bool result = false;
			// A do-while, so at least the start entry is always tested, even when
			// testAllSpecialAttackCriterias is false.
			do {
				specialAttackResult = specialAttackCharacterData[index].specialAttackType;
				result = TestCriteriasAndChanceFor(specialAttackResult, characterController, character, target);
				index++;
				if (index >= specialAttackCharacterData.Length) {
					index = 0;
				}
			} while (testAllSpecialAttackCriterias && (result == false && index != startIndex));

			return result ? specialAttackResult : SpecialAttackType.NONE;
		}

		/// <summary>
		/// Each check runs in order and any failure returns false: cooldown, weapon class, chance
		/// roll, caster health proportion within the inclusive min and max, target stun, then
		/// horizontal distance. Nothing passes while an attack is in execution.
		/// </summary>
		private bool TestCriteriasAndChanceFor (SpecialAttackType specialAttackType, AbstractCharacterController characterController, CharacterComponent character, Transform target) {
			if (this.specialAttackInExecution == null) {
				if (specialAttackType != SpecialAttackType.NONE) {
					SpecialAttackCharacterData specialAttackData = GetSpecialAttackDataOf(specialAttackType);
					if (specialAttackData != null) {
						// is cooldown? NO!
						if (Time.time - specialAttackData.lastTimeUsed > specialAttackData.cooldownTime) {
							// weapon type equals? YES OR ALWAYS
							if (specialAttackData.onlyWithWeaponType == WeaponData.ClassEnum.NONE || specialAttackData.onlyWithWeaponType == character.GetCurrentMeleeWeaponClassEnum()) {
								// random number < chance? YES
								float rnd = Random.Range(0.0f, 1.0f);
								// The roll falls between 0 and 1; with chance 0 the test can never
								// pass, and chance 0.5 passes about half the time.
								if (rnd < specialAttackData.chance) {
									// health proportion of caster is between min and max? YES
									float healthProportion = character.GetHealthProportion();
									if (healthProportion >= specialAttackData.minHealth && healthProportion <= specialAttackData.maxHealth) {
										// target is stunned? YES OR DOESNT MATTER
										if (!specialAttackData.targetNeedToBeStunned || IsTargetStunned(target)) {
											// distance within the range? YES
											Vector3 direction = target.position - characterController.transform.position;
											// Height is dropped so only ground distance counts.
											// Example: minDistance 2 and maxDistance 10 give 4 and
											// 100; a target 3 units away and 5 units up gives 9
											// and passes. Both bounds are exclusive.
											direction.y = 0;
											float distanceToTargetSqr = direction.sqrMagnitude;
											if (distanceToTargetSqr > specialAttackData.minSqrDistance && distanceToTargetSqr < specialAttackData.maxSqrDistance) {
												return true;
											}
										}
									}
								}
							}
						}
					}
					else {
						Debug.LogError("[SpecialAttackRoulette] Criteria not defined for " + specialAttackType, this);
					}
				}
			}

			return false;
		}

		private bool IsTargetStunned (Transform target) {
			// Targets without an AbstractCharacterController count as not stunned.
			AbstractCharacterController targetController = target.GetComponent<AbstractCharacterController>();
			return targetController != null && targetController.IsStunned();
		}

		/// <summary>
		/// Returns null and logs an error for types that have no entry, so callers must check for
		/// null.
		/// </summary>
		public SpecialAttackCharacterData GetSpecialAttackDataOf (SpecialAttackType specialAttackType) {
			if (specialAttacksDataDictionary.ContainsKey(specialAttackType)) {
				return specialAttacksDataDictionary[specialAttackType];
			}
			else {
				Debug.LogError("[SpecialAttackController] " + specialAttackType + " is not specified on dictionary.", this);
				return null;
			}
		}

		private bool HasSpecialAttack (SpecialAttackType id) {
			return specialAttacksDataDictionary.ContainsKey(id);
		}

		public void StartSpecialAttack(SpecialAttackType id) {
			if (HasSpecialAttack(id)) {
				// create it from id level and owner with fxPath, animation param, duration, etc
				int level = specialAttacksDataDictionary[id].currentLevel;
				// The manager calls Setup with this 1-based currentLevel and then SetOwner with
				// this character. The in-execution slot is simply assigned, replacing any earlier
				// reference, and lastTimeUsed is stamped only when the component is found.
				GameObject specialAttackObj = SpecialAttacksManager.Instance.InstantiateSpecialAttack(id, level, gameObject);
				SpecialAttackBase specialAttackBase = specialAttackObj.GetComponent<SpecialAttackBase>();

				// log an error if not exists
				if (specialAttackBase != null) {
					// register the attack
					this.specialAttackInExecution = specialAttackBase;

					// play animation!
					characterController.PlaySpecialAttackAnimation(specialAttackBase.GetAnimationParam());

					// start time dependent corroutine to destroy it
					StartCoroutine(CoroutineDestroySpecialAttack(specialAttackBase, specialAttackBase.GetDurationTime()));

					// set it on last use
					specialAttacksDataDictionary[id].lastTimeUsed = Time.time;
				}
				else {
					Debug.LogError("[SpecialAttackController] Could not get SpecialAttack component from " + specialAttackObj.name, specialAttackObj);
				}
			}
			else {
				Debug.LogWarning("[CharacterComponent] Can't start Special Attack (" + id + ") because it's not set.", this);
			}
		}

		/// <summary>
		/// Waits for the duration of the attack's level. If the attack object was already destroyed
		/// elsewhere, Unity's null check skips both the slot clearing and the Destroy call.
		/// </summary>
		private IEnumerator CoroutineDestroySpecialAttack(SpecialAttackBase specialAttack, float delayTime) {
			yield return new WaitForSeconds(delayTime);

			if (specialAttack != null) {
				this.specialAttackInExecution = null;
				Destroy(specialAttack.gameObject);
			}
		}

		public SpecialAttackBase GetMostRecentSpecialAttack() {
			return specialAttackInExecution;
		}

		public bool IsInSpecialAttack () {
			return specialAttackInExecution != null ? true : false;
		}

		/// <summary>
		/// effectIndex refers to the effects list built by Setup for the attack currently in
		/// execution; this throws if no attack is running.
		/// </summary>
		private void Fx(int effectIndex) {
			specialAttackInExecution.PlayEffect(effectIndex);
		}

	}
}
