/*
 * Plays per-level background music on two AudioSources and cross-fades between a theme, a combat
 * and a duel track as the camera changes mode. On Start the current GameState picks a LevelMusics
 * entry that sets the three track IDs, and Update polls CameraController every frame to move
 * between the THEME, COMBAT and DUEL states. Every switch goes through CrossFadePlay, which loads
 * the new clip into the idle source, and the fade in Update then swaps which source counts as
 * current. Each track's playback position is saved when the state leaves it, so returning to it
 * resumes instead of restarting; the Set methods let other code change the tracks at runtime.
 */
using System;
using UnityEngine;

public class MusicController : MonoBehaviour
{
    private const float SMOOTH_FACTOR = 1.2f;

    private static MusicController instance = null;
    public static MusicController Instance {
        get { return instance; }
    }

    /// <summary>
    /// Inspector entry that ties one game state to its three track IDs. Awake keeps the first entry
    /// for each state and warns on any later duplicate.
    /// </summary>
    [Serializable]
    private struct LevelMusics
    {
        public GameState.STATE level;
        public MusicID themeMusic;
        public MusicID combatMusic;
        public MusicID duelMusic;
    }

    /// <summary>
    /// NONE and CLEAR are not tracks: both count as no music set, and the combat and duel Set
    /// methods treat CLEAR as a request to drop that track.
    /// </summary>
    public enum MusicID
    {
        NONE,
        AUDIO_AMBIENT_NIGHTMARE,
        AUDIO_AMBIENT_VILLAGE,
        AUDIO_AMBIENT_JOURNEY,
        AUDIO_AMBIENT_BOSS,
        AUDIO_EVENT_BATTLE,
        AUDIO_EVENT_HAZARDS,
        HARP_AND_PIZZ,
        TEAM_ASSAULT,
        ESPIONAGE,
        DANGEROUS_DUNGEON,
        NIGHTMARE_SHADOW_BOSS,
        ENEMIES_COMBAT,
        CLEAR,
        MIDDLE_EASTERN_MARKET,
        MEADOW,
        PHOENIX_RISING,
        EPIC_COMBAT,
        DRUM_BATTLE,
        SEA_BATTLE,
        FRANTIC_BATTLE,
        SOPHISTICATED_CITY,
        UPBEAT_CITY,
        LEARNING
    }

    /// <summary>
    /// Maps a track ID to a clip name that is loaded from the Resources folder named Music.
    /// </summary>
    [Serializable]
    private struct MusicData
    {
        public MusicID musicType;
        public string filename;
    }

    [SerializeField] private AudioSource themeAudioSource1;
    [SerializeField] private AudioSource themeAudioSource2;

    private MusicID themeMusicSet;
    private MusicID combatMusicSet;
    private MusicID duelMusicSet;

    /// <summary>
    /// The current source is the one audible or fading out, and the next source is the one fading
    /// in. Update swaps the two roles when a fade ends.
    /// </summary>
    private AudioSource currentAudioSource;
    private AudioSource nextAudioSource;
    private bool inFadeProcess;

    private MusicState musicStatePlaying;
    [SerializeField] private MusicData[] musicData;

    [SerializeField] private LevelMusics[] levelMusics;
    private System.Collections.Generic.Dictionary<GameState.STATE, LevelMusics> dicionaryLevelMusics;

    private float currentVolume;
    private float currentVolumeSmoothDampVel;
    private float nextVolume;
    private float nextVolumeSmoothDampVel;

    /// <summary>
    /// Last position, in seconds, of each track, used to resume it when its state is entered again.
    /// </summary>
    private float themePlaybackTime;
    private float combatPlaybackTime;
    private float duelPlaybackTime;

    private void Awake()
    {
        if (instance == null) {
            instance = this;
        }
        else {
            Debug.LogWarning("[MusicController] MusicController has multiple instances and it should have only one.", this);
        }

        // Configure levelMusics Dicionary.
        dicionaryLevelMusics = new System.Collections.Generic.Dictionary<GameState.STATE, LevelMusics>();
        if (levelMusics != null)
        {
            for (int i = 0; i < levelMusics.Length; i++)
            {
                if (!dicionaryLevelMusics.ContainsKey(levelMusics[i].level)) {
                    dicionaryLevelMusics.Add(levelMusics[i].level, levelMusics[i]);
                } else {
                    Debug.LogWarning("[MusicController] Multiple definitions of MusicLevel for " + levelMusics[i].level, this);
                }
            }
        }

        musicStatePlaying = MusicState.THEME;

        themePlaybackTime = 0.0f;
        combatPlaybackTime = 0.0f;
        duelPlaybackTime = 0.0f;
    }

    private void Start()
    {
        // Set audio sources up.
        if (themeAudioSource1 == null || themeAudioSource2 == null) {
            Debug.LogError("[AdventureModeAudioController] CombatMusic or ThemeMusic audioSource is not assigned!", this);
        }

        currentAudioSource = themeAudioSource1;
        nextAudioSource = themeAudioSource2;

        LevelMusics currentLevelMusics;
        // A game state with no entry logs an error and falls back to NONE for all three tracks.
        // Then no music plays, and combat or duel never trigger until a Set method assigns a
        // track.
        if (dicionaryLevelMusics.ContainsKey(GameState.currentState)) {
            currentLevelMusics = dicionaryLevelMusics[GameState.currentState];
        }
        else {
            Debug.LogError("[MusicController] No Musics are set for GameState: " + GameState.currentState + "!", this);
            currentLevelMusics = new LevelMusics();
            currentLevelMusics.themeMusic = MusicID.NONE;
            currentLevelMusics.combatMusic = MusicID.NONE;
            currentLevelMusics.duelMusic = MusicID.NONE;
        }

        themeMusicSet = currentLevelMusics.themeMusic;
        combatMusicSet = currentLevelMusics.combatMusic;
        duelMusicSet = currentLevelMusics.duelMusic;

        if (themeMusicSet != MusicID.NONE && themeMusicSet != MusicID.CLEAR) {
            currentAudioSource.clip = LoadAudioClip(themeMusicSet);
        }
        else {
            currentAudioSource.clip = null;
        }

        currentVolume = 1;
        currentVolumeSmoothDampVel = 0.0f;
        // Play runs only when a clip loaded. The next source starts muted so the first cross-fade
        // can raise it from zero.
        if (currentAudioSource.clip != null)
        {
            currentAudioSource.Play();
            currentAudioSource.volume = currentVolume;
        }

        nextVolume = 0;
        nextVolumeSmoothDampVel = 0.0f;
        if (nextAudioSource != null) {
            nextAudioSource.volume = nextVolume;
        }
    }

    private void OnDestroy()
    {
        if (instance == this) {
            instance = null;
        }
    }

    /// <summary>
    /// Scans all of musicData without stopping, so when two entries share a type, the later entry's
    /// file wins. An ID with no entry returns null and logs a warning.
    /// </summary>
    private AudioClip LoadAudioClip(MusicID musicType)
    {
        AudioClip todo;
        if (musicData != null)
        {
            todo = null;
            for (int i = 0; i < musicData.Length; i++)
            {
                if(musicData[i].musicType == musicType)
                    todo = Resources.Load("Music/" + musicData[i].filename)as AudioClip;
            }
            if (todo == null)
            {
                Debug.LogWarning("[AdventureModeAudioController] Could not load music for " + musicType + "! It's not set on musicData.", this);
            }
        }
        else
        {
            todo = null;
            Debug.LogWarning("[AdventureModeAudioController] Could not load clip for " + musicType);
        }

        return todo;

    }

    /// <summary>
    /// Resets the saved theme position, so a new theme starts from the beginning. The fade happens
    /// only if the theme is playing now; otherwise the new track waits until the state returns to
    /// THEME.
    /// </summary>
    public void SetThemeMusic(MusicID newThemeMusic)
    {
        if (themeMusicSet != newThemeMusic)
        {
            themeMusicSet = newThemeMusic;
            themePlaybackTime = 0.0f;

            if (musicStatePlaying == MusicState.THEME)
                CrossFadePlay(themeMusicSet);
        }
    }

    public void SetCombatMusic(MusicID newCombatMusic)
    {
        if (combatMusicSet != newCombatMusic)
        {
            // CLEAR is stored as NONE. If combat music was playing, its position is saved and the
            // theme resumes from where it was left.
            if (newCombatMusic == MusicID.CLEAR)
            {
                combatMusicSet = MusicID.NONE;

                if (musicStatePlaying == MusicState.COMBAT)
                {
                    combatPlaybackTime = currentAudioSource.time;
                    CrossFadePlay(themeMusicSet, themePlaybackTime);
                    musicStatePlaying = MusicState.THEME;
                }
            }
            else
            {
                combatMusicSet = newCombatMusic;

                if (musicStatePlaying == MusicState.COMBAT)
                    CrossFadePlay(combatMusicSet);

                // A new combat track starts from zero the next time combat is entered.
                combatPlaybackTime = 0.0f;
            }
        }
    }

    /// <summary>
    /// Mirrors SetCombatMusic, but for the duel track and the DUEL state.
    /// </summary>
    public void SetDuelMusic(MusicID newDuelMusic)
    {
        if (duelMusicSet != newDuelMusic)
        {
            if (newDuelMusic == MusicID.CLEAR)
            {
                duelMusicSet = MusicID.NONE;

                if (musicStatePlaying == MusicState.DUEL)
                {
                    duelPlaybackTime = currentAudioSource.time;
                    CrossFadePlay(themeMusicSet, themePlaybackTime);
                    musicStatePlaying = MusicState.THEME;
                }
            }
            else
            {
                duelMusicSet = newDuelMusic;

                if (musicStatePlaying == MusicState.DUEL)
                    CrossFadePlay(duelMusicSet);

                duelPlaybackTime = 0.0f;
            }
        }
    }

    /// <summary>
    /// Prepares a fade to the given track: the next source gets the new clip at volume zero,
    /// starting at initialPlaybackTime, and Update then raises it while lowering the current
    /// source.
    /// </summary>
    private void CrossFadePlay(MusicID music, float initialPlaybackTime = 0)
    {
        // If a fade is already running, the track that was fading in is copied onto the current
        // source with its volume, position and fade velocity. It then fades out from where it was,
        // the clip that was already fading out is dropped, and the next source is reused for the
        // newest track.
        if(inFadeProcess)
        {
            currentAudioSource.clip = nextAudioSource.clip;
            currentAudioSource.volume = nextAudioSource.volume;
            currentAudioSource.time = nextAudioSource.time;
            currentAudioSource.Play();
            currentVolumeSmoothDampVel = nextVolumeSmoothDampVel;
        }
        else
        {
            currentVolumeSmoothDampVel = 0.0f;
        }

        inFadeProcess = true;

        currentVolume = currentAudioSource.volume;
        nextVolumeSmoothDampVel = 0.0f;

        // If the clip fails to load, the next source plays nothing, so the fade ends in silence.
        AudioClip newClip = LoadAudioClip(music);
        nextAudioSource.clip = newClip;
        nextVolume = 0;
        nextAudioSource.volume = nextVolume;
        nextAudioSource.time = initialPlaybackTime;
        if (nextAudioSource.clip != null) {
            nextAudioSource.Play();
        }
    }

    // Update is called once per frame
    private void Update()
    {
        // Update fade State
        if (inFadeProcess)
        {
            // SmoothDamp eases each volume toward its target, with a smooth time of 1.7 seconds
            // for fading out and 1.4 for fading in, so the incoming track rises a little faster
            // than the outgoing one falls.
            currentVolume = Mathf.SmoothDamp(currentVolume, 0, ref currentVolumeSmoothDampVel, 1.7f);
            currentAudioSource.volume = currentVolume;

            nextVolume = Mathf.SmoothDamp(nextVolume,1, ref nextVolumeSmoothDampVel, 1.4f);
            nextAudioSource.volume = nextVolume;

            // The fade ends only when both thresholds are met. The old source is then stopped, the
            // two roles swap, and the volumes snap to exactly 1 and 0.
            if (currentVolume < 0.01f && nextVolume > 0.99f)
            {
                inFadeProcess = false;
                currentAudioSource.Stop();

                if(currentAudioSource == themeAudioSource1)
                {
                    currentAudioSource = themeAudioSource2;
                    nextAudioSource = themeAudioSource1;
                }
                else
                {
                    currentAudioSource = themeAudioSource1;
                    nextAudioSource = themeAudioSource2;
                }

                currentAudioSource.volume = 1;
                nextAudioSource.volume = 0;

            }
        }

        // The gang-fight check comes before the duel check, so it wins when both camera tests are
        // true. Leaving a state saves its track's position, and entering a state resumes from that
        // track's saved time.
        if(musicStatePlaying == MusicState.THEME)
        {
            // use when is on gang fight camera
            if (IsCombatMusicSet() && CameraController.Instance.IsOnGangFightCamera())
            {
                themePlaybackTime = currentAudioSource.time;
                CrossFadePlay(combatMusicSet, combatPlaybackTime);
                musicStatePlaying = MusicState.COMBAT;
            }
            else if ((IsDuelMusicSet() || IsCombatMusicSet()) && CameraController.Instance.IsOnDuelCamera())
            {
                themePlaybackTime = currentAudioSource.time;

                // When no duel track is set, the combat track plays in the duel state, but it
                // starts from duelPlaybackTime, not combatPlaybackTime.
                if (IsDuelMusicSet())
                {
                    CrossFadePlay(duelMusicSet, duelPlaybackTime);
                }
                else
                {
                    CrossFadePlay(combatMusicSet, duelPlaybackTime);
                }

                musicStatePlaying = MusicState.DUEL;
            }
        }
        else if(musicStatePlaying == MusicState.COMBAT)
        {
            // use when is on duel camera
            if ((IsDuelMusicSet() || IsCombatMusicSet()) && CameraController.Instance.IsOnDuelCamera())
            {
                combatPlaybackTime = currentAudioSource.time;

                if (IsDuelMusicSet())
                {
                    CrossFadePlay(duelMusicSet, duelPlaybackTime);
                }
                else
                {
                    CrossFadePlay(combatMusicSet, duelPlaybackTime);
                }

                musicStatePlaying = MusicState.DUEL;
            }
            else if (!CameraController.Instance.IsOnGangFightCamera())
            {
                // As soon as the gang-fight camera is no longer active, combat ends and the theme
                // resumes.
                combatPlaybackTime = currentAudioSource.time;
                CrossFadePlay(themeMusicSet, themePlaybackTime);
                musicStatePlaying = MusicState.THEME;
            }

        }
        else if (musicStatePlaying == MusicState.DUEL)
        {
            // use when is on gang fight camera
            if (IsCombatMusicSet() && CameraController.Instance.IsOnGangFightCamera())
            {
                duelPlaybackTime = currentAudioSource.time;
                CrossFadePlay(combatMusicSet, combatPlaybackTime);
                musicStatePlaying = MusicState.COMBAT;
            }
            else if(!CameraController.Instance.IsOnDuelCamera())
            {
                // Leaving the duel camera returns to the theme at its saved position.
                duelPlaybackTime = currentAudioSource.time;
                CrossFadePlay(themeMusicSet, themePlaybackTime);
                musicStatePlaying = MusicState.THEME;
            }

        }
    }

    /// <summary>
    /// A track counts as set unless it is NONE or CLEAR. These checks gate every automatic switch
    /// in Update.
    /// </summary>
    private bool IsCombatMusicSet()
    {
        return combatMusicSet != MusicID.NONE && combatMusicSet != MusicID.CLEAR;
    }

    private bool IsDuelMusicSet()
    {
        return duelMusicSet != MusicID.NONE && duelMusicSet != MusicID.CLEAR;
    }

    private enum MusicState
    {
        NONE,
        THEME,
        COMBAT,
        DUEL
    }
}
