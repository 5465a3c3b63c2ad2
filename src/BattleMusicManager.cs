using UnityEngine;

/// <summary>
/// A level's boss music, in phases, on its own AudioSource. It plays like AudioManager's phased
/// music: each track has one loop region per boss phase; playback repeats the current phase's
/// region, and moving to the next phase lets it run on into the next region. When the boss dies
/// the loop is released so the track plays out, and the music can fade out (on real time, so
/// the death slow-motion does not stretch it).
/// </summary>
public class BattleMusicManager : MonoBehaviour
{
    public AudioSource musicSource;
    public PhasedMusic[] battleMusic;
    /// <summary>
    /// Seconds for a full fade-out.
    /// </summary>
    public float fadeOutDuration = 2f;

    private bool isPlayingPhasedMusic;
    private bool isFadingOut;
    private int battleMusicIndex;
    private float musicVolume = 1f;

    void Awake()
    {
        if (musicSource == null)
        {
            musicSource = GetComponent<AudioSource>();
        }

        if (AudioManager.instance)
        {
            musicVolume = AudioManager.instance.musicVolume;
        }
    }

    void Update()
    {
        if (isPlayingPhasedMusic)
        {
            PhasedMusic music = battleMusic[battleMusicIndex];

            // Checked once a frame, so the jump back can land up to one frame after maxloop.
            if (music.phaseLoop.Length > 0 && musicSource.time >= music.phaseLoop[music.currentPhase].maxloop)
            {
                musicSource.time = music.phaseLoop[music.currentPhase].minLoop;
            }
        }

        if (isFadingOut)
        {
            if (musicSource.volume > 0)
            {
                musicSource.volume -= Time.unscaledDeltaTime / fadeOutDuration;
            }
            else
            {
                isFadingOut = false;
                isPlayingPhasedMusic = false;
                musicSource.Stop();
            }
        }
    }

    /// <summary>
    /// Starts a boss track from its first phase; the music AudioManager was playing fades out.
    /// </summary>
    public void PlayBattleMusic(int index)
    {
        battleMusicIndex = index;
        battleMusic[index].currentPhase = 0;

        if (AudioManager.instance)
        {
            musicVolume = AudioManager.instance.musicVolume;
            if (AudioManager.instance.musicSource.isPlaying)
            {
                AudioManager.instance.FadeoutMusic();
            }
        }

        isFadingOut = false;
        musicSource.Stop();
        // The regions do the looping, so the clip itself does not loop.
        musicSource.loop = false;
        musicSource.volume = musicVolume;
        musicSource.clip = battleMusic[index].track;
        musicSource.Play();
        isPlayingPhasedMusic = true;
    }

    /// <summary>
    /// Moves to the loop region of a boss phase (1 for the second phase, ...). A phase past the
    /// track's last region stays on the last one.
    /// </summary>
    public void ChangePhase(int phase)
    {
        if (battleMusic == null || battleMusicIndex >= battleMusic.Length)
        {
            return;
        }

        PhasedMusic music = battleMusic[battleMusicIndex];
        if (music.phaseLoop.Length == 0)
        {
            return;
        }

        music.currentPhase = Mathf.Clamp(phase, 0, music.phaseLoop.Length - 1);
    }

    /// <summary>
    /// The boss is dead: the current region stops looping, so the track plays on to its end.
    /// </summary>
    public void FinishedBattle()
    {
        isPlayingPhasedMusic = false;
    }

    public void FadeOutMusic()
    {
        isFadingOut = true;
    }

    /// <summary>
    /// Music volume from the options, 0 to 1.
    /// </summary>
    public void SetVolume(float volume)
    {
        musicVolume = volume;

        // A fade-out in progress keeps going down.
        if (!isFadingOut)
        {
            musicSource.volume = volume;
        }
    }
}
