/*
 * Plays, fades and switches the game's music, ambient tracks, sound effects and voice through one
 * AudioManager instance that other code reaches through a static property. Public methods mostly
 * set clips, targets and flags; Update runs ProcessAudio every frame, which moves source volumes
 * toward their targets by Time.deltaTime / 2, so a full 0-to-1 fade takes about two seconds.
 * Music, ambient and non-looping music each have their own flags, and a new request clears the
 * ones it would conflict with before setting its own. Phased music reuses the music source with
 * Unity looping turned off and jumps playback back to a loop start whenever it passes the current
 * phase's loop end.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Audio;

public class AudioManager : MonoBehaviour {

    public enum OTHERS { Interact1 = 8 }
    /// <summary>
    /// Set by Awake to the first AudioManager that wakes; later copies destroy their own
    /// GameObject.
    /// </summary>
    public static AudioManager instance {
        get;
        private set;
    }

    [Range(0f, 1f)]
    public float musicVolume;
    [Range(0f, 1f)]
    public float sfxVolume;
    [Range(0f, 1f)]
    public float ambientMusicVolume;
    [Range(0f, 1f)]
    public float voiceVolume;
    public AudioSource musicSource;
    public AudioSource sfxSource;
    public AudioSource ambientMusicSource;
    public AudioSource voiceSource;
    public AudioSource stoppableSFXSource;
    public AudioSource rumbleLoopSource;
    public AudioSource nonLoopingMusicSource;

    public AudioClip[] musicClips;
    public RoundRobinAudio[] roundRobinSFX;
    public AudioClip[] stoppableSFX;
    public AudioClip[] ambientMusicClips;

    public PhasedMusic[] phasedMusic;

    /// <summary>
    /// Each of these flags drives one branch of ProcessAudio and stays set until that branch
    /// reaches its target volume.
    /// </summary>
    private bool fadeInMusic;
    private bool fadeOutMusic;

    /// <summary>
    /// Switch state: switchMusicFadedOut marks the end of the fade-out, and doOnceSwitchMusicFadeIn
    /// stops the new clip from being restarted on later frames, because switchMusic itself stays
    /// true after the switch finishes.
    /// </summary>
    private bool switchMusic;
    private int nextMusicToSwitchTo;
    private bool switchMusicFadedOut;
    private bool doOnceSwitchMusicFadeIn;

    /// <summary>
    /// Starts false, so the first PlayRoundRobinSFX call on this instance plays nothing.
    /// </summary>
    private bool muteFirstSFX;

    private bool fadeInAmbient;
    private bool fadeOutAmbient;

    private bool switchAmbient;
    private int nextAmbientToSwitchTo;
    private bool switchAmbientFadedOut;
    private bool doOnceSwitchAmbientFadeIn;

    /// <summary>
    /// Target and direction for the gradual volume change that AdjustMusicVolume and
    /// AdjustMusicVolumePercent start; the direction is fixed once so the ramp stops as soon as it
    /// reaches or passes the target.
    /// </summary>
    float musicVolumeTemp;
    bool isSetMusicVolume;
    bool isTempGreaterThanMusicVolume;

    bool fadeOutNonLoopingMusic;

    /// <summary>
    /// While true, ProcessAudio reads phasedMusic[phasedMusicIndex] every frame to find the loop
    /// points.
    /// </summary>
    bool isPlayingPhasedMusic;
    int phasedMusicIndex;

    void Awake() {
        if (instance == null) {
            instance = this;
        } else {
            Destroy(gameObject);
        }
        // Reparenting expects MainGameController.instance to exist by the time this Awake runs, or
        // this line throws.
        transform.parent = MainGameController.instance.transform;
    }

    void Update() {
        ProcessAudio();
    }

    void ProcessAudio() {
        // Music

        // fade in
        if (fadeInMusic) {
            // Fade-in has no fixed start volume; it climbs from whatever the source holds and can
            // overshoot musicVolume by up to one frame's step before the flag clears.
            if (musicSource.volume < musicVolume) {
                musicSource.volume += Time.deltaTime / 2;
            } else {
                fadeInMusic = false;
            }
        }

        // fade out
        if (fadeOutMusic) {
            if (musicSource.volume > 0) {
                musicSource.volume -= Time.deltaTime / 2;
            } else {
                fadeOutMusic = false;
                // Ending a fade-out also ends phased-music looping, so a later PlayMusic is not
                // pulled back to old loop points.
                isPlayingPhasedMusic = false;
                musicSource.Stop();
            }
        }

        // switch
        if (switchMusic) {
            if (!switchMusicFadedOut) {
                if (musicSource.volume > 0) {
                    musicSource.volume -= Time.deltaTime / 2;
                } else {
                    switchMusicFadedOut = true;
                }
            } else {
                if (!doOnceSwitchMusicFadeIn) {
                    doOnceSwitchMusicFadeIn = true;
                    // The new clip starts only after the volume reaches zero, then FadeInMusic
                    // raises it back toward musicVolume.
                    musicSource.clip = musicClips[nextMusicToSwitchTo];
                    musicSource.loop = true;
                    musicSource.Play();
                    FadeInMusic();
                }
            }
        }

        if (fadeOutNonLoopingMusic) {
            if (nonLoopingMusicSource.volume > 0) {
                nonLoopingMusicSource.volume -= Time.deltaTime / 2;
            } else {
                fadeOutNonLoopingMusic = false;
                nonLoopingMusicSource.Stop();
            }
        }

        // musicSource.loop is false for phased music, so this check keeps the current phase
        // playing: once playback reaches maxloop it jumps back to minLoop, for example from 48 s
        // back to 12 s if those are the phase's values.
        if(isPlayingPhasedMusic && musicSource.time >= phasedMusic[phasedMusicIndex].phaseLoop[phasedMusic[phasedMusicIndex].currentPhase].maxloop) {
            musicSource.time = phasedMusic[phasedMusicIndex].phaseLoop[phasedMusic[phasedMusicIndex].currentPhase].minLoop;
        }

        // Example: volume 0.8 with a target of 0.3 selects the downward branch, which takes about
        // one second at 0.5 per second.
        if (isSetMusicVolume) {
            if (isTempGreaterThanMusicVolume) {
                if (musicSource.volume < musicVolumeTemp) {
                    musicSource.volume += Time.deltaTime / 2;
                } else {
                    isSetMusicVolume = false;
                }
            } else {
                if (musicSource.volume > musicVolumeTemp) {
                    musicSource.volume -= Time.deltaTime / 2;
                } else {
                    isSetMusicVolume = false;
                }
            }
        }

        // Ambient music
        if (fadeInAmbient) {
            if (ambientMusicSource.volume < ambientMusicVolume) {
                ambientMusicSource.volume += Time.deltaTime / 2;
            } else {
                fadeInAmbient = false;
            }
        }

        // Unlike the music fade-out, reaching zero here does not call Stop, so the ambient clip
        // keeps playing silently.
        if (fadeOutAmbient) {
            if (ambientMusicSource.volume > 0) {
                ambientMusicSource.volume -= Time.deltaTime / 2;
            } else {
                fadeOutAmbient = false;
            }
        }

        if (switchAmbient) {
            if (!switchAmbientFadedOut) {
                if (ambientMusicSource.volume > 0) {
                    ambientMusicSource.volume -= Time.deltaTime / 2;
                } else {
                    switchAmbientFadedOut = true;
                }
            } else {
                if (!doOnceSwitchAmbientFadeIn) {
                    doOnceSwitchAmbientFadeIn = true;
                    // Ambient looping is left to whatever the source is set to in the scene; only
                    // the clip changes here.
                    ambientMusicSource.clip = ambientMusicClips[nextAmbientToSwitchTo];
                    ambientMusicSource.Play();
                    FadeInAmbient();
                }
            }
        }
    }

    /// <summary>
    /// A different clip, or the same clip when it is not playing, restarts from the beginning and
    /// fades in from the current volume.
    /// </summary>
    public void PlayMusic(int musicIndex) {
        // Calling this with the track that is already playing keeps its playback position and
        // only turns a running fade-out back into a fade-in.
        if(musicSource.clip == musicClips[musicIndex] 
            && musicSource.isPlaying) {
            if (fadeOutMusic) {
                FadeInMusic();
            }
            return;
        }

        fadeOutMusic = false;
        switchMusic = false;
        isPlayingPhasedMusic = false;
        musicSource.loop = true;
        musicSource.clip = musicClips[musicIndex];
        musicSource.Play();
        FadeInMusic();
        Debug.Log("music: " + musicSource.clip);
    }

    /// <summary>
    /// Any running fade or switch is cancelled, so the volume ramp in ProcessAudio is the only
    /// thing moving musicSource.volume until it finishes.
    /// </summary>
    public void AdjustMusicVolume(float value) {
        // do this so that music wouldnt start playing as soon as that song plays
        fadeInMusic = false;
        fadeOutMusic = false;
        switchMusic = false;

        musicVolumeTemp = value;

        if(musicVolumeTemp > musicSource.volume) {
            isTempGreaterThanMusicVolume = true;
        } else {
            isTempGreaterThanMusicVolume = false;
        }

        isSetMusicVolume = true;
    }

    public void AdjustMusicVolumePercent(float value) {
        // do this so that music wouldnt start playing as soon as that song plays
        fadeInMusic = false;
        fadeOutMusic = false;
        switchMusic = false;

        // The target is a percentage of the current volume, not of musicVolume: volume 0.8 with
        // value 50 gives 0.4, and value 150 gives 1.2, which ProcessAudio then climbs toward.
        musicVolumeTemp = musicSource.volume * (value/100);

        if (musicVolumeTemp > musicSource.volume) {
            isTempGreaterThanMusicVolume = true;
        } else {
            isTempGreaterThanMusicVolume = false;
        }

        isSetMusicVolume = true;
    }

    public void PlayFadeInMusic(int musicIndex) {
        // The volume is zeroed before PlayMusic so that its fade-in starts from silence. If the
        // same track is already playing and not fading out, PlayMusic returns early and the music
        // stays muted.
        musicSource.volume = 0;
        musicSource.loop = true;
        PlayMusic(musicIndex);
    }

    public void StopMusic() {
        fadeInMusic = false;
        fadeOutMusic = false;
        switchMusic = false;
        isPlayingPhasedMusic = false;
        musicSource.Stop();
    }

    /// <summary>
    /// Only the clip is replaced; no fade or play is started and no flag changes.
    /// </summary>
    public void ChangeMusic(int musicIndex) {
        musicSource.clip = musicClips[musicIndex];
    }

    /// <summary>
    /// The actual fade-out, clip change and fade-in happen over later frames in ProcessAudio.
    /// </summary>
    public void SwitchMusic(int musicIndex) {
        fadeInMusic = false;
        fadeOutMusic = false;
        isPlayingPhasedMusic = false;
        nextMusicToSwitchTo = musicIndex;
        switchMusicFadedOut = false;
        doOnceSwitchMusicFadeIn = false;
        switchMusic = true;
    }

    public void FadeInMusic() {
        fadeInMusic = true;
        fadeOutMusic = false;
        Debug.Log("FADEINMUSIC");
    }

    /// <summary>
    /// ProcessAudio stops musicSource when the volume reaches zero.
    /// </summary>
    public void FadeoutMusic() {
        fadeOutMusic = true;
        fadeInMusic = false;
    }

    //for playing phased music
    public void PlayPhasedMusic(int musicIndex) {
        fadeInMusic = false;
        fadeOutMusic = false;
        switchMusic = false;
        musicSource.Stop();
        musicSource.loop = false;
        // Phased music starts at full musicVolume with no fade-in.
        musicSource.volume = musicVolume;
        // PlayPhasedMusic sets the loop-point index to musicIndex, so the loop points come from
        // the played track until ChangePhasedMusicIndex is called.
        phasedMusicIndex = musicIndex;
        musicSource.clip = phasedMusic[musicIndex].track;
        musicSource.Play();
        isPlayingPhasedMusic = true;
    }

    public void ChangePhasedMusicIndex(int newIndex) {
        phasedMusicIndex = newIndex;
    }

    /// <summary>
    /// The fade-in starts only if the volume is below ambientMusicVolume; otherwise the clip plays
    /// at its current volume.
    /// </summary>
    public void PlayAmbientMusic(int index) {
        ambientMusicSource.clip = ambientMusicClips[index];

        if(ambientMusicSource.volume < ambientMusicVolume) {
            FadeInAmbient();
        }

        ambientMusicSource.Play();
    }

    public void StopAmbientMusic() {
        ambientMusicSource.Stop();
    }

    public void ChangeAmbient(int index) {
        ambientMusicSource.clip = ambientMusicClips[index];
    }

    /// <summary>
    /// The fade-out, clip change and fade-in run in the ambient switch branch of ProcessAudio.
    /// </summary>
    public void SwitchAmbient(int index) {
        fadeInAmbient = false;
        fadeOutAmbient = false;
        nextAmbientToSwitchTo = index;
        switchAmbientFadedOut = false;
        doOnceSwitchAmbientFadeIn = false;
        switchAmbient = true;
    }

    public void FadeInAmbient() {
        fadeInAmbient = true;
        fadeOutAmbient = false;
    }

    public void FadeOutAmbient() {
        fadeOutAmbient = true;
        fadeInAmbient = false;
    }

    //used for OnValueChanged functions (sliders for setting the volumes in the settings panel)
    public void OnMusicVolumeChanged(float value) {
        // Setting the source volume directly cancels nothing, so a running fade or ramp keeps
        // moving it on the following frames.
        musicVolume = value;
        musicSource.volume = value;

        // A BattleMusicManager in the scene, if there is one, gets the same music volume.
        if(FindObjectOfType<BattleMusicManager>()) {
            FindObjectOfType<BattleMusicManager>().musicSource.volume = value;
        }
    }

    public void OnSFXVolumeChanged(float value) {
        Debug.Log("aaaaaaa");
        sfxVolume = value;
        sfxSource.volume = value;
    }

    public void OnAmbientMusicVolumeChanged(float value) {
        ambientMusicVolume = value;
        ambientMusicSource.volume = value;
    }

    public void OnVoiceVolumeChanged(float value) {
        voiceVolume = value;
        voiceSource.volume = value;
    }

    //use these for normal volume settings
    public void SetMusicVolume(float newVolume) {
        musicVolume = newVolume;
        musicSource.volume = newVolume;
    }

    public void SetSFXVolume(float newVolume) {
        sfxVolume = newVolume;
        sfxSource.volume = newVolume;
    }

    public void SetAmbientMusicVolume(float newVolume) {
        ambientMusicVolume = newVolume;
        ambientMusicSource.volume = newVolume;
    }

    public void SetVoiceVolume(float newVolume) {
        voiceVolume = newVolume;
        voiceSource.volume = newVolume;
    }

    /// <summary>
    /// Each RoundRobinAudio entry is expected to hold at least one clip; with exactly one, index 0
    /// is used without a random pick.
    /// </summary>
    public void PlayRoundRobinSFX(int audioIndex) {
        //added this since the first sound effect that plays sounds like a continuous sound
        if (!muteFirstSFX) {
            muteFirstSFX = true;
            return;
        }

        sfxSource.volume = sfxVolume;
        var rand = 0;
        if(roundRobinSFX[audioIndex].audioClips.Length > 1) {
            // The integer Random.Range excludes the upper bound, so with three clips rand is 0, 1
            // or 2.
            rand = Random.Range(0, roundRobinSFX[audioIndex].audioClips.Length);
        }

        sfxSource.PlayOneShot(roundRobinSFX[audioIndex].audioClips[rand], sfxVolume);
    }

    /// <summary>
    /// This separate source exists so the clip can be stopped later; clips played with PlayOneShot
    /// on sfxSource cannot be stopped one by one.
    /// </summary>
    public void PlayStoppableSFX(int index) {
        stoppableSFXSource.volume = sfxVolume;
        stoppableSFXSource.clip = stoppableSFX[index];
        stoppableSFXSource.Play();
    }

    public void StopStoppableSFX() {
        stoppableSFXSource.Stop();
    }

    public void PlayAmbientOnLevel() {
        var levelName = SceneManager.GetActiveScene().name;

        // Level_0_HUB and Level_0 share ambient index 2, and each Level_n after that uses index n
        // + 2; any other scene name leaves the ambient audio unchanged.
        switch(levelName) {
            case "Level_0_HUB":
            case "Level_0":
                PlayAmbientMusic(2);
                break;
            case "Level_1":
                PlayAmbientMusic(3);
                break;
            case "Level_2":
                PlayAmbientMusic(4);
                break;
            case "Level_3":
                PlayAmbientMusic(5);
                break;
            case "Level_4":
                PlayAmbientMusic(6);
                break;
            case "Level_5":
                PlayAmbientMusic(7);
                break;
            case "Level_6":
                PlayAmbientMusic(8);
                break;
            case "Level_7":
                PlayAmbientMusic(9);
                break;
            case "Level_8":
                PlayAmbientMusic(10);
                break;
            case "Level_9":
                PlayAmbientMusic(11);
                break;
            case "Level_10":
                PlayAmbientMusic(12);
                break;
            case "Level_11":
                PlayAmbientMusic(13);
                break;
            case "Level_12":
                PlayAmbientMusic(14);
                break;
            default:
                break;
        }
    }

    public void PlayRumble() {
        rumbleLoopSource.volume = sfxVolume;
        rumbleLoopSource.Play();
    }

    public void StopRumble() {
        rumbleLoopSource.Stop();
    }

    /// <summary>
    /// Clears any pending fade-out so the new clip is not faded away, and starts straight at
    /// musicVolume.
    /// </summary>
    public void PlayNonLoopingMusic(int index) {
        fadeOutNonLoopingMusic = false;
        nonLoopingMusicSource.volume = musicVolume;
        nonLoopingMusicSource.clip = musicClips[index];
        nonLoopingMusicSource.Play();
    }

    public void StopNonLoopingMusic() {
        // Only starts the fade; ProcessAudio stops the source once its volume reaches zero.
        fadeOutNonLoopingMusic = true;
    }
}

/// <summary>
/// One piece of phased music: the clip plus one loop-point entry per phase, with currentPhase
/// choosing which entry ProcessAudio loops on.
/// </summary>
[System.Serializable]
public class PhasedMusic {
    public AudioClip track;
    public int phases;
    public int currentPhase;
    public BattleMusicPhase[] phaseLoop;
}
