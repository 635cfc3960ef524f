using UnityEngine;

/// <summary>
/// Class for creating moving AudioSources so they can play for a while.
/// </summary>
public class IndependentSFXPlayers : MonoBehaviour
{
    /// <summary>
    /// The pool is used round-robin. With three players, calls go to 0, 1, 2 and then 0 again,
    /// cutting off whatever player 0 was still playing.
    /// </summary>
    [SerializeField] private AudioSource[] sfxPlayers;

    private static IndependentSFXPlayers instance = null;
    public static IndependentSFXPlayers Instance {
        get { return instance; }
    }

    private int currentIndex;

    private void Awake()
    {
        // Only the first instance registers. Later ones stay alive but can't be reached through
        // Instance.
        if (instance == null) {
            instance = this;
            currentIndex = 0;
        }
    }

    private void OnDestroy()
    {
        if (instance == this) {
            instance = null;
        }
    }

    /// <summary>
    /// Send to play an Audio Clip at a position.
    /// </summary>
    ///
    /// <param name="clip">An Audio Clip.</param>
    /// <param name="position">A position.</param>
    /// <param name="delayTime">
    /// The time in seconds to start the playback.
    /// </param>
    public void PlayAudioClip(AudioClip clip, Vector3 position, float delayTime = 0.0f)
    {
        if (sfxPlayers != null && sfxPlayers.Length > 0)
        {
            sfxPlayers[currentIndex].transform.position = position;
            sfxPlayers[currentIndex].clip = clip;
            // A delay within float tolerance of zero plays at once instead of being scheduled.
            if (Mathf.Approximately(delayTime, 0.0f))
                sfxPlayers[currentIndex].Play();
            else
                sfxPlayers[currentIndex].PlayDelayed(delayTime);

            currentIndex++;
            if (currentIndex >= sfxPlayers.Length)
                currentIndex = 0;
        }
        else
        {
            Debug.LogError("[IndependentSFXPlayers] No SFX Players assigned!", this);
        }
    }
}
