/*
 * Base for ki powers. Each power is configured in the inspector with its name, prices, ki costs
 * and damage per level, attached to a character, and run as a coroutine that a subclass writes.
 * AttachOwner must come before Execute, since it sets the owner references and parents the power
 * under the character. Hit-trigger colliders in the children start disabled in Awake; subclasses
 * switch them on and off during their coroutine and receive hits through OnHitTriggerEnter.
 * Per-level arrays are read at level minus one, so level 1 is index 0.
 */
using System.Collections;
using UnityEngine;

namespace KiPowers
{
    public abstract class KiPowerBase : MonoBehaviour
    {
        public enum IdEnum
        {
            None,
            FallingLeafs,
            FoxWits,
            KoiStrenght,
            NoMind,
            StrikeDown,
            WarShout,
            WindOfDeath,
            Executioner
        }

        [Header("KiPowerBase")]
        [SerializeField] private IdEnum id;
        [SerializeField] private string kiPowerName;
        [SerializeField, Multiline] private string description;
        [SerializeField] private string[] levelDescription;
        [SerializeField] private string activeSpriteName;
        [SerializeField] private string inactiveSpriteName;
        /// <summary>
        /// Other code reads these through KiPowersDependence, together with IsSingleDependency.
        /// </summary>
        [SerializeField] private MyKiPowerStruct[] kiPowersDependence;
        [SerializeField] private bool isSingleDependency;
        [SerializeField] private int price;
        [SerializeField] private int[] upgradePrice;
        [SerializeField] private int[] kiCost;
        [SerializeField] private float[] damage;
        [SerializeField] private float invokationTime = 1f;

        /// <summary>
        /// 1-based level; Setup keeps it within the levels that kiCost covers.
        /// </summary>
        protected int level = 1;
        protected GameObject owner;
        protected CharacterComponent ownerCharacter;
        protected AbstractCharacterController ownerController;

        private KiPowerHitTrigger[] hitTriggers;

        public IdEnum Id { get { return id; } }
        public string Name { get { return kiPowerName; } }
        public string Description { get { return description; } }
        public string[] LevelDescription { get { return levelDescription; } }
        public MyKiPowerStruct[] KiPowersDependence { get { return kiPowersDependence; } }
        public bool IsSingleDependency { get { return isSingleDependency; } }
        public AbstractCharacterController OwnerController { get { return ownerController; } }

        protected virtual void Awake()
        {
            hitTriggers = GetComponentsInChildren<KiPowerHitTrigger>(true);
            // All hit colliders start off, so the power cannot hit anything before a subclass
            // turns them on.
            TurnOffHitTrigger();
        }

        public void Setup(int level)
        {
            // Clamped to 1..kiCost.Length, e.g. level 5 with three kiCost entries becomes 3; an
            // empty kiCost still gives level 1.
            this.level = Mathf.Clamp(level, 1, Mathf.Max(1, kiCost.Length));
        }

        public void AttachOwner(GameObject owner)
        {
            this.owner = owner;
            ownerCharacter = owner.GetComponent<CharacterComponent>();
            ownerController = owner.GetComponent<AbstractCharacterController>();

            // The power is parented to the character's holder when one exists, otherwise to the
            // character itself with a warning; either way it sits at the parent's origin and faces
            // the owner's way.
            if (ownerController != null && ownerController.SpecialAttacksAndKiPowersHolder != null)
            {
                transform.parent = ownerController.SpecialAttacksAndKiPowersHolder;
            }
            else
            {
                Debug.LogWarning("[KiPowerBase] SpecialAttacksAndKiPowersHolder is not assigned at character " + owner.name, owner);
                transform.parent = owner.transform;
            }

            transform.localPosition = Vector3.zero;
            transform.rotation = owner.transform.rotation;
        }

        public void Execute()
        {
            Debug.Log("[KiPowerBase] " + id + " level " + level + " executed by " + (owner != null ? owner.name : "nobody"), this);
            // Runs the subclass coroutine on this object, so deactivating or destroying the object
            // stops the power.
            StartCoroutine(CoroutineExecute());
        }

        protected abstract IEnumerator CoroutineExecute();

        public abstract void OnHitTriggerEnter(CharacterComponent otherCharacter);

        protected void TurnOnHitTrigger()
        {
            SetHitTriggersActive(true);
        }

        protected void TurnOffHitTrigger()
        {
            SetHitTriggersActive(false);
        }

        private void SetHitTriggersActive(bool active)
        {
            for (int i = 0; i < hitTriggers.Length; i++)
            {
                // Every Collider on each trigger object is toggled, not just the first one.
                Collider[] colliders = hitTriggers[i].GetComponents<Collider>();
                for (int j = 0; j < colliders.Length; j++)
                {
                    colliders[j].enabled = active;
                }
            }
        }

        public float GetInvokationTime()
        {
            return invokationTime;
        }

        public float GetDamage(CombatService.AttackResult attackResult)
        {
            // The level picks the damage entry, capped at the last entry, e.g. level 3 with two
            // entries reads damage[1]; no entries give 0.
            return damage.Length > 0 ? damage[Mathf.Min(level, damage.Length) - 1] : 0f;
        }

        public int GetKiCost(int atLevel)
        {
            // atLevel is 1-based and must lie within 1..kiCost.Length, or the lookup throws.
            return kiCost[atLevel - 1];
        }

        public int GetPrice()
        {
            return price;
        }

        public int GetUpgradePrice(int toLevel)
        {
            // toLevel is 1-based like kiCost, so upgrading to level 2 reads upgradePrice[1].
            return upgradePrice[toLevel - 1];
        }

        public string GetActiveSpriteName()
        {
            return activeSpriteName;
        }

        public string GetInactiveSpriteName()
        {
            return inactiveSpriteName;
        }
    }
}
