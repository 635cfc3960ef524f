using System;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Maps each ParticleType to a prefab from the inspector list and instantiates it on request. Only
/// one instance is registered as Instance.
/// </summary>
public class ParticlesController : MonoBehaviour {

    public enum ParticleType
    {
        NONE,               // None
        ATTACK_HORIZONTAL,  // Used as reference for horizontal attack.
        ATTACK_VERTICAL,    // Used as reference for vertical attack.
        BOW_SHOT,           // Used as reference for bow shot.
        BLOOD,              // Used as reference for attacking anything.
        KI_POWER,           // Used as reference for using ki power up.
        CHARGE_DAMAGE,      // Used with charge damage ki power.
        TIGER_SLICE,        // Used with tiger slice power. 
        WAR_SHOUT,          // Used with war shout power.
        STRIKE_DOWN,        // Used with strike down power.
        CARP_STRENGTH,      // Used with carp strength power.
        FOX_WITS,           // Used with fox wits power.
        EXECUTIONER,        // Used with execution power.
        FALLING_LEAFS,      // Used with falling leafs power.
        HUNDRED_SWORDS,      // Used with hundred swords power.
        SWIPE_TRAIL,        // Used with player swipe
        BLOCK_HIT,          // Used when the weapon gets blocked
        DAMAGE_HIT,         // Used with dealing damage.
        EXCLAMATION_MARK,   // Used with enemies and on critical moments.
        ATTACK_WARNING,     // Used when a character pulls a weapon out or is about to attack. This visual effect may help the player to notice the enemy's required state to attack.
        DEFENSIVE_SIGNAL,   // Used when an enemy successfully defends an attack or throws his weapons back.
        STUN_SIGNAL,         // Used when minions are stunned
        ATTACK_DIAGONAL,
        LEVELUP,            // Used when player gains a permanent upgrade: KI, TAKE DAMAGE, DURABILITY FOR WEAPONS
        KIORBFX,            // Used when a orb gets spawned on enemy death and drops (not the orb, this particle goes around)
        MONFX               // Used when a orb gets crunched
    }

    [System.Serializable]
    private class ParticleData
    {
        public ParticleType particleType;
        public GameObject particlePrebab;
    }

    // List of particles.
    [SerializeField] private ParticleData[] particleDataList;

    // Dictionary of creatable particles.
    private Dictionary<ParticleType, GameObject> dictionaryOfParticles;

    // Used for instantiating particles.
    [SerializeField] private Transform particlesHolder;

    private static ParticlesController instance;

    public static ParticlesController Instance
    {
        get { return instance; }
    }

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Debug.LogWarning("[ParticlesController] ParticlesController has multiple instances and it should have only one.", this);
        }

        // Converts list into dictionary to make the getting easier.
        dictionaryOfParticles = new Dictionary<ParticleType, GameObject>();
        if (particleDataList != null)
        {
            for (int i = 0; i < particleDataList.Length; i++)
            {
                if (particleDataList[i].particleType != ParticleType.NONE)
                {
                    if (!dictionaryOfParticles.ContainsKey(particleDataList[i].particleType))
                    {
                        dictionaryOfParticles.Add(particleDataList[i].particleType, particleDataList[i].particlePrebab);
                    }
                    else
                    {
                        Debug.LogError( "[ParticlesController] There is more than one particle type of " + particleDataList[i].particleType + " on the list!", this);
                    }
                }
            }
        }
    }

    void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    /// <summary>
    /// Position and rotation are set in world space after instantiation and any parenting, so the
    /// holder does not offset them.
    /// </summary>
    public GameObject CreateParticle(ParticleType particleTypeParam, bool parentIt, Vector3 position, Quaternion rotation)
    {
        GameObject particle = CreateParticle(particleTypeParam, parentIt);

        if (particle != null)
        {
            particle.transform.position = position;
            particle.transform.rotation = rotation;
        }

        return particle;
    }

    public GameObject CreateParticle(ParticleType particleTypeParam, bool parentIt, Vector3 position)
    {
        GameObject particle = CreateParticle(particleTypeParam, parentIt);

        if (particle != null)
        {
            particle.transform.position = position;
        }

        return particle;
    }

    public GameObject CreateParticle(ParticleType particleTypeParam, bool parentIt)
    {
        GameObject returned;

        if (particleTypeParam != ParticleType.NONE)
        {
            if (dictionaryOfParticles.ContainsKey(particleTypeParam))
            {
                GameObject particlePrefab = dictionaryOfParticles[particleTypeParam];

                if (particlePrefab != null)
                {
                    // Spawned at the prefab's own transform. The overloads move it afterwards.
                    returned = Instantiate(particlePrefab);

                    // If it's to be parented, (DRAG AND DROP IN INSPECTOR)
                    if (parentIt)
                    {
                        // Assigning transform.parent keeps the world position. A null
                        // particlesHolder leaves the particle at the scene root.
                        returned.transform.parent = particlesHolder;
                    }
                }
                else
                {
                    returned = null;
                    Debug.LogError("[ParticlesController] Particle Prefab is null on dictionary for " + particleTypeParam, this);
                }
            }
            else
            {
                returned = null;
                Debug.LogError("[ParticlesController] Particle Type given (" + particleTypeParam + ") is not on dictionary and cannot be instantiated.", this);
            }
        }
        else
        {
            returned = null;
            // Every failure path returns null, so callers must check the result before using it.
            Debug.LogError("[ParticlesController] Particle prefab given is null!", this);
        }

        return returned;
    }
}
