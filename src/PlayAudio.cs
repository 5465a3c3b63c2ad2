/*
 * Plays sound effects through the shared AudioManager's sfxSource in four ways, each switched on
 * by an inspector flag: once on enable, once after a delay, at random intervals while a
 * MainGameController instance exists, and by starting one of the looping AudioSources after a
 * delay. OnEnable reads the flags, starts the delay coroutines and seeds the interval timer, and
 * Update counts that timer down. Round-robin entries pick a random clip from their set, so
 * repeated triggers vary. One-shots use sfxVolume, except interval sounds marked as voice, which
 * use voiceVolume.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayAudio : MonoBehaviour
{
    /// <summary>
    /// audioClips are played by direct index, while each roundRobinAudioClips entry holds a set of
    /// clips from which one is picked at random per play.
    /// </summary>
    [Header("Audio:")] public AudioClip[] audioClips;
    public RoundRobinAudio[] roundRobinAudioClips;
    public AudioSource[] loopingSources;
    [Space(10)] public bool playAudioOnEnable;
    public bool isOnEnableAudioRoundRobin;
    /// <summary>
    /// Indexes roundRobinAudioClips when isOnEnableAudioRoundRobin is set, otherwise audioClips;
    /// the same rule holds for playAfterDelayIndex.
    /// </summary>
    public int playAudioOnEnableIndex;
    [Space(10)] public bool playLoopingSourceOnEnable;
    public int loopingSourceIndex;
    public float loopingDelay;
    [Space(10)] public bool playAudioAfterDelay;
    public bool isPlayAfterDelayRoundRobin;
    public int playAfterDelayIndex;
    public float playAfterDelayTime;
    [Space(10)] public bool playAudioAfterIntervals;
    public int playAudioAfterIntervalIndex;
    public bool isIntervalVoice;
    public float minInterval;
    public float maxInterval;
    /// <summary>
    /// Seconds left until the next interval sound; it is seeded in OnEnable and again each time it
    /// runs out.
    /// </summary>
    private float intervalTimer;

    void OnEnable()
    {
        if(playAudioOnEnable)
        {
            // Defaults to the first clip so a set holding a single clip needs no random pick.
            int randomIndex = 0;

            if(isOnEnableAudioRoundRobin)
            {
                if(roundRobinAudioClips[playAudioOnEnableIndex].audioClips.Length > 1)
                {
                    // The integer Random.Range excludes its upper bound, so with three clips this
                    // yields 0, 1 or 2.
                    randomIndex = Random.Range(0, roundRobinAudioClips[playAudioOnEnableIndex].audioClips.Length);
                }

                AudioManager.instance.sfxSource.PlayOneShot(roundRobinAudioClips[playAudioOnEnableIndex].audioClips[randomIndex], AudioManager.instance.sfxVolume);
            }
            else
            {
                AudioManager.instance.sfxSource.PlayOneShot(audioClips[playAudioOnEnableIndex], AudioManager.instance.sfxVolume);
            }
        }

        if(playLoopingSourceOnEnable)
        {
            // Deactivating the GameObject stops these coroutines, so a sound whose delay is cut
            // short does not play; the next enable starts a fresh delay.
            StartCoroutine(CorPlayLoopingAudio(loopingDelay));
        }

        if(playAudioAfterDelay)
        {
            StartCoroutine(CorPlayAudioOnDelay(playAfterDelayTime));
        }

        if(playAudioAfterIntervals)
        {
            // The float Random.Range includes both bounds, so the first interval lasts between
            // minInterval and maxInterval seconds.
            intervalTimer = Random.Range(minInterval, maxInterval);
        }
    }

    void Update()
    {
        if(playAudioAfterIntervals)
        {
            // The timer only advances while a MainGameController instance exists, so outside of it
            // the interval sound is held back.
            if(MainGameController.instance)
            {
                if(intervalTimer > 0)
                {
                    intervalTimer -= Time.deltaTime;
                }
                else
                {
                    // The timer is reseeded before playing so the next sound waits a fresh random
                    // interval.
                    intervalTimer = Random.Range(minInterval, maxInterval);
                    int randomIndex = 0;

                    if(roundRobinAudioClips[playAudioAfterIntervalIndex].audioClips.Length > 1)
                    {
                        randomIndex = Random.Range(0, roundRobinAudioClips[playAudioAfterIntervalIndex].audioClips.Length);
                    }

                    // Interval sounds always come from roundRobinAudioClips; isIntervalVoice only
                    // chooses voiceVolume instead of sfxVolume.
                    if(!isIntervalVoice)
                    {
                        AudioManager.instance.sfxSource.PlayOneShot(roundRobinAudioClips[playAudioAfterIntervalIndex].audioClips[randomIndex], AudioManager.instance.sfxVolume);
                    }
                    else
                    {
                        AudioManager.instance.sfxSource.PlayOneShot(roundRobinAudioClips[playAudioAfterIntervalIndex].audioClips[randomIndex], AudioManager.instance.voiceVolume);
                    }
                }
            }
        }
    }

    IEnumerator CorPlayAudioOnDelay(float delay)
    {
        yield return new WaitForSeconds(delay);

        int randomIndex = 0;

        if(isPlayAfterDelayRoundRobin)
        {
            if(roundRobinAudioClips[playAfterDelayIndex].audioClips.Length > 1)
            {
                randomIndex = Random.Range(0, roundRobinAudioClips[playAfterDelayIndex].audioClips.Length);
            }

            AudioManager.instance.sfxSource.PlayOneShot(roundRobinAudioClips[playAfterDelayIndex].audioClips[randomIndex], AudioManager.instance.sfxVolume);
        }
        else
        {
            AudioManager.instance.sfxSource.PlayOneShot(audioClips[playAfterDelayIndex], AudioManager.instance.sfxVolume);
        } 
    }

    IEnumerator CorPlayLoopingAudio(float delay)
    {
        yield return new WaitForSeconds(delay);

        // Volume is read from sfxVolume when playback starts, so later changes to it do not reach
        // a loop that is already playing.
        loopingSources[loopingSourceIndex].volume = AudioManager.instance.sfxVolume;
        loopingSources[loopingSourceIndex].Play();
    }

    /// <summary>
    /// Plays a random clip from the round-robin set at audioIndex with sfxVolume; audioIndex must
    /// be a valid index into roundRobinAudioClips.
    /// </summary>
    public void PlayRoundRobinAudio(int audioIndex)
    {
        int randomIndex = 0;

        if(roundRobinAudioClips[audioIndex].audioClips.Length > 1)
        {
            randomIndex = Random.Range(0, roundRobinAudioClips[audioIndex].audioClips.Length);
        }

        AudioManager.instance.sfxSource.PlayOneShot(roundRobinAudioClips[audioIndex].audioClips[randomIndex], AudioManager.instance.sfxVolume);
    }
}
