/*
 * Plays a configured audio clip through the shared independent SFX player when its GameAction
 * activates, then reports the action done straight away without waiting for the sound. The action
 * completes even when no clip is assigned, in which case only a warning is logged.
 */
using UnityEngine;

/// <summary>
/// Component to play different sound effects.
/// </summary>
[RequireComponent(typeof(GameAction))]
public class PlaySoundEffectGameAction : MonoBehaviour
{
    [SerializeField]
    private AudioClip audioClipToPlay;

    [SerializeField]
    private Transform soundPositionReference;

    [SerializeField]
    private float delayTime;

    private GameAction gameAction;

    private void Awake()
    {
        gameAction = GetComponent<GameAction>();
    }

    private void Start()
    {
        gameAction.OnActivate += ObjectOnActivated;
    }

    private void OnDestroy()
    {
        if (gameAction != null)
            gameAction.OnActivate -= ObjectOnActivated;
    }

    private void ObjectOnActivated(GameAction obj)
    {
        if (audioClipToPlay != null)
        {
            // Without a position reference the sound is placed at the player's current position.
            Vector3 targetPos = soundPositionReference != null ?
                soundPositionReference.position : PlayerController.Instance.transform.position;
            IndependentSFXPlayers.Instance.PlayAudioClip(audioClipToPlay, targetPos, delayTime);
        }
        else
        {
            Debug.LogWarning("[PlaySoundEffectGameAction] No audioClip is set on GameAction to play sound effect.", this);
        }

        gameAction.Done();
    }
}
