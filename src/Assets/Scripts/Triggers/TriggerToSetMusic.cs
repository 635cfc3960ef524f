/*
 * When the player enters this trigger, it switches the theme, combat and duel music to their
 * configured tracks and leaves any slot set to NONE unchanged.
 */
using UnityEngine;

public class TriggerToSetMusic : MonoBehaviour
{
    [SerializeField]
    MusicController.MusicID musicToPlay;
    [SerializeField]
    MusicController.MusicID combatMusic;
    [SerializeField]
    MusicController.MusicID duelMusic;

    private void OnTriggerEnter(Collider other) {
        if(other.tag == "Player"){
            // Each of the three settings is applied on its own, so one trigger can change any
            // subset of them.
            if(musicToPlay != MusicController.MusicID.NONE) {
                MusicController.Instance.SetThemeMusic(musicToPlay);
            }

            if(combatMusic != MusicController.MusicID.NONE){
                MusicController.Instance.SetCombatMusic(combatMusic);
            }

            if(duelMusic != MusicController.MusicID.NONE){
                MusicController.Instance.SetDuelMusic(duelMusic);
            }
    }
    }
}
