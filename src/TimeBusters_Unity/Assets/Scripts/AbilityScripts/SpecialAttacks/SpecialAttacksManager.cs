/*
 * Holds the scene-wide map from attack type to prefab, and builds set-up attack instances. The
 * first instance to wake registers itself as Instance and fills the dictionary from the inspector
 * array. Any later instance only logs a warning, leaving its dictionary null.
 * InstantiateSpecialAttack clones the prefab and calls Setup with the level, then SetOwner.
 */
namespace SpecialAttack {
	using UnityEngine;
	using System;
	using System.Collections.Generic;

	public class SpecialAttacksManager : MonoBehaviour {

		[Serializable]
		private struct SpecialAttackInspectorStruct {
			public SpecialAttackType id;
			public SpecialAttackBase prefab;
		}

		private static SpecialAttacksManager instance;

		[SerializeField]
		private SpecialAttackInspectorStruct[] specialAttacksSetup;

		private Dictionary<SpecialAttackType, SpecialAttackBase> specialAttacksDictionary;

		public static SpecialAttacksManager Instance {
			get { return instance; }
		}

		void Awake () {
			if (instance == null) {
				instance = this;

				specialAttacksDictionary = new Dictionary<SpecialAttackType, SpecialAttackBase>();
				// Duplicate ids in the inspector array make Dictionary.Add throw.
				Array.ForEach(specialAttacksSetup, (element) => specialAttacksDictionary.Add(element.id, element.prefab));
			}
			else {
				Debug.LogWarning("[SpecialAttacksManager] SpecialAttacksManager has multiple instances and it should have only one.", this);
			}
		}

		void OnDestroy () {
			if (instance == this) {
				instance = null;
			}
		}

		public GameObject InstantiateSpecialAttack (SpecialAttackType id, int level, GameObject owner) {
			// The indexer throws KeyNotFoundException for ids missing from specialAttacksSetup.
			GameObject specialAttackObj = Instantiate(specialAttacksDictionary[id].gameObject);
			SpecialAttackBase specialAttackBase = specialAttackObj.GetComponent<SpecialAttackBase>();
			specialAttackBase.Setup(level);
			specialAttackBase.SetOwner(owner);

			return specialAttackObj;
		}

		/// <summary>
		/// Both queries read the prefab itself, whose levelIndex is not serialized and is never set
		/// by Setup, so they report the first level's data.
		/// </summary>
		public bool CanSpecialAttackBeParried(SpecialAttackType id) {
			return specialAttacksDictionary[id].CanBeParried();
		}

		public bool CanSpecialAttackBeBlocked(SpecialAttackType id) {
			return specialAttacksDictionary[id].CanBeBlocked();
		}

	}
}
