/*
 * Configures and runs one spawned special attack. Setup turns a 1-based level into an index into
 * levelData, turns on only that level's hit trigger, and creates that level's effects from
 * Resources. Each effect starts inactive and is parented under this object. SpecialAttacksManager
 * calls Setup first and then SetOwner, which moves this object under the owner character's holder.
 * From then on every getter reads the selected level's entry, and PlayEffect and StopEffect toggle
 * the effects Setup created. OnDestroy destroys those effect objects along with the attack.
 */
namespace SpecialAttack {
	using UnityEngine;

	[System.Serializable]
	public class SpecialAttackBase : MonoBehaviour {

		private const string FX_FOLDER_PATH = "SpecialAttacksFx/";

		[SerializeField]
		private SpecialAttackType specialAttackType;

		[SerializeField]
		[Header("Info")]
		private string name;

		[SerializeField]
		[Header("Data")]
		private SpecialAttackLevelData[] levelData;

		public CharacterComponent OwnerCharacter {
			get { return ownerCharacter; }
		}

		public AbstractCharacterController OwnerController {
			get { return ownerController; }
		}

		/// <summary>
		/// Index into levelData that every getter reads; Setup sets it, and it stays 0 when Setup
		/// rejects the level.
		/// </summary>
		protected int levelIndex;

		protected GameObject owner;
		protected CharacterComponent ownerCharacter;
		protected AbstractCharacterController ownerController;

		/// <summary>
		/// Built by Setup with one slot per effect of the chosen level, so PlayEffect and
		/// StopEffect take indices into that level's effects array.
		/// </summary>
		protected GameObject[] effectsList;

		void Awake () {
			levelIndex = 0;
		}

		void OnDestroy () {
			// PlayEffect can move an effect under the owner's right hand or detach it into the
			// scene root, so it is no longer a child here; destroying each one explicitly removes
			// those effects too.
			for (int i = 0; i < effectsList.Length; i++) {
				GameObject effectObj = effectsList[i];
				effectsList[i] = null;
				Destroy(effectObj);
			}
		}

	    /// <summary>
	    /// Setup this special attack with a level. The levels are index 1-based, convert it to 0-based.
	    /// </summary>
	    /// <param name="level"></param>
	    public void Setup(int level) {
			// Example: level 1 gives index 0 and level 3 gives index 2; level 0, or a level above
			// levelData.Length, takes the error branch and leaves levelIndex unchanged.
			int levelResult = level - 1;
	        if (levelResult >= 0 && levelResult < levelData.Length) {
	            this.levelIndex = levelResult;
				// turn on/off fx and trigger
				for (int i = 0; i < levelData.Length; i++) {
					// Only the chosen level's trigger stays active, so triggers for other levels
					// cannot collect hostiles or be hit through.
					bool isIndexMatch = i == levelIndex;
					if (levelData[i].hitTrigger != null) {
						levelData[i].hitTrigger.gameObject.SetActive(isIndexMatch);
					}
				}

				// instantiate effects
				effectsList = new GameObject[levelData[levelIndex].effects.Length];
				for (int i = 0; i < levelData[levelIndex].effects.Length; i++) {
					// The prefab is looked up as FX_FOLDER_PATH plus the effect's path under a
					// Resources folder; if the load finds nothing, Instantiate gets null and the
					// loop fails here.
					GameObject effectObj = Instantiate(Resources.Load(FX_FOLDER_PATH + levelData[levelIndex].effects[i].path, typeof(GameObject))) as GameObject;
					effectObj.SetActive(false);
					effectObj.transform.position = this.transform.position;
					effectObj.transform.rotation = transform.rotation;
					// Parenting here lets the effects follow when SetOwner later moves this object
					// under the owner.
					effectObj.transform.parent = transform;
					effectsList[i] = effectObj;
				}
	        }
			else {
				Debug.LogError("[SpecialAttackBase] Level given (" + level + ") is out of bounds of level data assigned (size: " + levelData.Length + ")", this);
			}
		}

		/// <summary>
		/// The owner must carry an AbstractCharacterController, since it is dereferenced without a
		/// null check; CharacterComponent is needed later by PlayEffect and the hit trigger.
		/// </summary>
		public virtual void SetOwner(GameObject owner) {
			this.owner = owner;
			this.ownerController = this.owner.GetComponent<AbstractCharacterController>();
			this.ownerCharacter = this.owner.GetComponent<CharacterComponent>();

			if ((ownerController.SpecialAttacksAndKiPowersHolder) != null) {
				this.transform.parent = ownerController.SpecialAttacksAndKiPowersHolder;
			}
			else {
				Debug.LogWarning("[SpecialAttackBase] SpecialAttackHolder is not assigned at character " + owner.name, owner);
				this.transform.parent = owner.transform;
			}

			// Zero local position places the attack at the holder's origin, and the world rotation
			// is copied from the owner so it faces the same way.
			this.transform.localPosition = Vector3.zero;
			this.transform.rotation = owner.transform.rotation;
		}

		public virtual float GetDamageMultiplier() {
			return levelData[levelIndex].damageMultiplier;
		}

		public int GetAnimationParam() {
			return levelData[levelIndex].animationParameter;
		}

		public float GetDurationTime() {
			return levelData[levelIndex].duration;
		}

		public SpecialAttackHitDetection GetHitDetectitionType () {
			return levelData[levelIndex].hitDetectionType;
		}

		/// <summary>
		/// Hits land on whatever hostiles the active level's trigger has collected through its own
		/// enter and exit events.
		/// </summary>
		public void CauseHitOnAllWithinHitTrigger() {
			if (levelData[levelIndex].hitTrigger != null) {
				levelData[levelIndex].hitTrigger.ApplyHitOnAllHostilesWithin();
			}
			else {
				Debug.LogError("[SpecialAttackBase] Can't turn on HitTrigger because it is null on level " + (levelIndex + 1), this);
			}
		}

		public float GetStunChance () {
			return levelData[levelIndex].stunChance;
		}

		public float GetStunDuration () {
			return levelData[levelIndex].stunDuration;
		}

		public bool CanRotate() {
			return levelData[levelIndex].canRotate;
		}

		public bool CanBeParried() {
			return levelData[levelIndex].canBeParried;
		}

		public bool CanBeBlocked() {
			return levelData[levelIndex].canBeBlocked;
		}

		public bool CanBeDodged() {
			return levelData[levelIndex].canBeDodged;
		}

		public bool IsInvulnerable() {
			return levelData[levelIndex].invulnerable;
		}

		/// <summary>
		/// effectIndex must be below the chosen level's effects count, because effectsList was
		/// sized from it in Setup.
		/// </summary>
		public void PlayEffect(int effectIndex) {
			effectsList[effectIndex].SetActive(true);

			// When parent is true, FxHolder leaves the effect under this attack and RightHand
			// moves it onto the owner's hand at zero offset; when false, it is detached and stays
			// in place in the world as the attack moves.
			if (levelData[levelIndex].effects[effectIndex].parent == true) {
				switch (levelData[levelIndex].effects[effectIndex].holderType) {
					case SpecialAttackLevelData.EffectInspector.HolderType.FxHolder:
					break;

					case SpecialAttackLevelData.EffectInspector.HolderType.RightHand:
						effectsList[effectIndex].transform.parent = ownerCharacter.RightHand.transform;
						effectsList[effectIndex].transform.localPosition = Vector3.zero;
					break;
				}
			}
			else {
				effectsList[effectIndex].transform.parent = null;
			}
		}

		public void StopEffect(int effectIndex) {
			effectsList[effectIndex].SetActive(false);
		}

	}
}
