/*
 * Forwards trigger hits on living enemy characters to the ki power this collider belongs to. When
 * none is set in the inspector, it searches the parent objects for one.
 */
using UnityEngine;

namespace KiPowers
{
    public class KiPowerHitTrigger : MonoBehaviour
    {
        [SerializeField] private KiPowerBase kiPower;

        public void Awake()
        {
            if (kiPower == null)
            {
                Debug.LogWarning("[KiPowerHitTrigger] kiPower not assigned!", this);
                kiPower = GetComponentInParent<KiPowerBase>();
            }
        }

        public void OnTriggerEnter(Collider other)
        {
            var otherCharacter = other.GetComponent<CharacterComponent>();
            if (otherCharacter != null && !otherCharacter.IsDead())
            {
                // Only EnemyComponent characters are passed on. Other characters and colliders
                // without a CharacterComponent are ignored.
                if (otherCharacter is EnemyComponent)
                {
                    kiPower.OnHitTriggerEnter(otherCharacter);
                }
            }
        }

    }
}
