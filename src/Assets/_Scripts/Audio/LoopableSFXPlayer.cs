/*
 * Starts the attached AudioSource looping as soon as the object wakes. When duration is positive,
 * a coroutine stops the sound after that many seconds and destroys the whole GameObject; with the
 * default of -1 it loops until something else removes it.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class LoopableSFXPlayer : MonoBehaviour
{
    private AudioSource myAudioSource;
    [SerializeField] private float duration = -1.0f;

    void Awake()
    {
        myAudioSource = GetComponent<AudioSource>();

        if (duration > 0)
            StartCoroutine(StopLoopableSFXPlayer(duration));

        myAudioSource.loop = true;
        myAudioSource.Play();
    }

    private IEnumerator StopLoopableSFXPlayer(float time)
    {
        yield return new WaitForSeconds(time);

        myAudioSource.Stop();

        Destroy(gameObject);
    }
}
