/*
 * Plays a character's sound effects, picking a random clip from a list for attacks, hits, blocks,
 * parries, death and swim steps, and a fixed clip for each of the two jumps. Most actions share
 * the AudioSource on the same GameObject, so starting one replaces the clip and cuts off whatever
 * that source was playing. Awake creates two child AudioSources, one for footsteps and one for
 * swim steps, so those can sound at the same time as the action sounds; Awake must run before any
 * Play call. Footstep clips come from the ground data passed in, not from this component.
 */
using System.Collections.Generic;
using UnityEngine;

public class CharacterAudioController : MonoBehaviour
{
    /// <summary>
    /// Each action list is sampled uniformly; an empty or unassigned list only logs a warning and
    /// plays nothing.
    /// </summary>
    [SerializeField]private List<AudioClip> attackClips;
    [SerializeField]private List<AudioClip> receivedHitClips;
    [SerializeField]private List<AudioClip> defenseClips;
    [SerializeField]private List<AudioClip> parryClips;
    [SerializeField]private List<AudioClip> deathClips;
    [SerializeField]private AudioClip jumpHigh;
    [SerializeField]private AudioClip jumpLow;


    [SerializeField]private List<AudioClip> swimStepClips;

    //AudioSource principal para ataque, muerte y pain
    private AudioSource audioSource;
    //Audiosource que tiene el Footsatsp;
    private AudioSource footstepsAudioSource;
    //Lo mismo que el anterior pero para el swim
    private AudioSource swimstepsAudioSource;

    // Factor de volumen del sonido de los pasos
    [SerializeField] private float footstepVolume = 1.0f;
    private void Awake()
    {
        // Requires an AudioSource on this GameObject; loop is turned off so each action clip plays
        // once.
        audioSource = GetComponent<AudioSource>();
        audioSource.loop = false;

        //Instanciar segundo audioSource para los FootSteps
        GameObject childAudio = new GameObject("FootstepAudioSource");
        footstepsAudioSource = childAudio.AddComponent<AudioSource>();
        footstepsAudioSource.transform.parent = transform;
        footstepsAudioSource.transform.localPosition = Vector3.zero;
        footstepsAudioSource.spatialBlend = 1f; //3D
        footstepsAudioSource.playOnAwake = false;
        // The volume is copied only once here, so changing footstepVolume later does not reach the
        // footstep source. The swim source is never given a volume and keeps its default.
        footstepsAudioSource.volume = footstepVolume;

        //Para los Swimm
        GameObject childAudio2 = new GameObject("SwimStepsAudioSource");
        swimstepsAudioSource = childAudio2.AddComponent<AudioSource>();
        swimstepsAudioSource.transform.parent = transform;
        swimstepsAudioSource.transform.localPosition = Vector3.zero;
        swimstepsAudioSource.spatialBlend = 1f; //3D
        swimstepsAudioSource.playOnAwake = false;
    }
    public void PlayAttackSound()
    {
        if (attackClips != null && attackClips.Count > 0)
        {
            // Random.Range with int arguments excludes the upper bound, so with three clips the
            // index is 0, 1 or 2.
            int randomIndex = Random.Range(0, attackClips.Count);

            audioSource.clip = attackClips[randomIndex];
            audioSource.Play();
        }
        else
        {
            Debug.LogWarning("[CharacterAudioController] No attack hit clips set on " + name, this);
        }
    }

    public void PlayReceivedHitSound()
    {
        if (receivedHitClips != null && receivedHitClips.Count > 0)
        {
            int randomIndex = Random.Range(0, receivedHitClips.Count);

            audioSource.clip = receivedHitClips[randomIndex];
            audioSource.Play();
        }
        else
        {
            Debug.LogWarning("[CharacterAudioController] No received hit clips set on " + name, this);
        }
    }

    public void PlayDefenseSound()
    {
        if (defenseClips != null && defenseClips.Count > 0)
        {
            int randomIndex = Random.Range(0, defenseClips.Count);

            audioSource.clip = defenseClips[randomIndex];
            audioSource.Play();
        }
        else
        {
            Debug.LogWarning("[CharacterAudioController] No defense clips set on " + name, this);
        }
    }
    public void PlayParrySound()
    {
        if (parryClips != null && parryClips.Count > 0)
        {
            int randomIndex = Random.Range(0, parryClips.Count);

            audioSource.clip = parryClips[randomIndex];
            audioSource.Play();
        }
        else
        {
            Debug.LogWarning("[CharacterAudioController] No parry clips set on " + name, this);
        }
    }

    /// <summary>
    /// The clip set comes from the ground's material data. A null entry in that array logs a
    /// warning and skips playback for this step.
    /// </summary>
    public void PlayFootstep(GroundMaterialManager.GroundMaterialData groundMaterialData)
    {
        if (groundMaterialData.footstepClips != null && groundMaterialData.footstepClips.Length > 0)
        {
            int randomIndex = Random.Range(0, groundMaterialData.footstepClips.Length);
            AudioClip foostepClip = groundMaterialData.footstepClips[randomIndex];
            if (foostepClip != null)
            {
                footstepsAudioSource.clip = foostepClip;
                footstepsAudioSource.Play();
            }
            else
            {
                Debug.LogWarning("[CharacterAudioController] footstepClip is null!", this);
            }
        }
        else
        {
            // The physics material is passed as the log context, so selecting the warning in the
            // Unity console highlights that material.
            Debug.LogWarning("[GroundMaterialManager] No Footstep Clips set for Physics Material: " + groundMaterialData.physicsMaterial,
                groundMaterialData.physicsMaterial);
        }
    }

    public void PlaySwimStep()
    {
        if (swimStepClips != null && swimStepClips.Count > 0)
        {
            int randomIndex = Random.Range(0, swimStepClips.Count);

            swimstepsAudioSource.clip = swimStepClips[randomIndex];
            swimstepsAudioSource.Play();
        }
        else
        {
            Debug.LogWarning("[CharacterAudioController] No swimStep clips set on " + name, this);
        }
    }

    public void death()
    {
        if (deathClips != null && deathClips.Count > 0)
        {
            int randomIndex = Random.Range(0, deathClips.Count);

            audioSource.clip = deathClips[randomIndex];
            audioSource.Play();
        }
        else
        {
            Debug.LogWarning("[CharacterAudioController] No death clips set on " + name, this);
        }
    }

    //Este es el sonido que utilizo par el Ataque de Arco cuando la flecha impacta en el enemigo;
    public void arrow()
    {
        // Reuses the attack clips, but PlayDelayed starts the chosen clip 0.65 seconds later.
        if (attackClips != null && attackClips.Count > 0)
        {
            int randomIndex = Random.Range(0, attackClips.Count);

            audioSource.clip = attackClips[randomIndex];
            audioSource.PlayDelayed(0.65f);
        }
        else
        {
            Debug.LogWarning("[CharacterAudioController] No attack clips set on " + name, this);
        }
    }

    /// <summary>
    /// Both jump methods play one fixed clip on the shared source, with no random choice.
    /// </summary>
    public void JumpHigh()
    {
        audioSource.clip = jumpHigh;
        audioSource.Play();
    }

    public void JumpLow()
    {
        audioSource.clip = jumpLow;
        audioSource.Play();
    }
}
