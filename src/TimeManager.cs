using System.Collections;
using UnityEngine;

/// <summary>
/// The only writer of Time.timeScale. Normal speed is the assist game-time setting
/// (GameDataManager.gameTime, 1 = 100%). A slow-down restores itself after its duration in real
/// seconds; pausing stops time until it is resumed, and a slow-down that ends while paused only
/// takes effect on resume.
/// </summary>
public class TimeManager : MonoBehaviour
{
    public static TimeManager instance { get; private set; }

    private bool isPaused;
    private bool isSlowedDown;
    private float slowDownScale = 1f;
    private float increasedScale = 1f;
    private bool isIncreased;
    private Coroutine slowDownRoutine;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Slow motion (or hit-stop) for duration real seconds at the given time scale, then back to
    /// the speed it would otherwise have. A new call replaces one still running, e.g.
    /// SlowDownTime(5, 0.3) on a boss death.
    /// </summary>
    public void SlowDownTime(float duration, float timeScale)
    {
        StopSlowDown();

        isSlowedDown = true;
        slowDownScale = timeScale;
        ApplyTimeScale();

        slowDownRoutine = StartCoroutine(CorRestoreAfterSlowDown(duration));
    }

    /// <summary>
    /// Back to normal speed, ending any slow-down or speed-up.
    /// </summary>
    public void NormalTime()
    {
        StopSlowDown();
        isIncreased = false;
        ApplyTimeScale();
    }

    /// <summary>
    /// Speeds time up (cutscene fast-forward at 3x) until NormalTime.
    /// </summary>
    public void IncreaseTime(float timeScale)
    {
        StopSlowDown();
        isIncreased = true;
        increasedScale = timeScale;
        ApplyTimeScale();
    }

    public void PauseTime()
    {
        isPaused = true;
        ApplyTimeScale();
    }

    /// <summary>
    /// Unpauses. Speed goes back to what it was before the pause, or to normal speed when a
    /// slow-down ended meanwhile; a new assist game time takes effect here.
    /// </summary>
    public void ResumeTime()
    {
        isPaused = false;
        ApplyTimeScale();
    }

    private IEnumerator CorRestoreAfterSlowDown(float duration)
    {
        // Real seconds, so the slowed time itself does not stretch the slow-down.
        yield return new WaitForSecondsRealtime(duration);

        isSlowedDown = false;
        slowDownRoutine = null;
        ApplyTimeScale();
    }

    private void StopSlowDown()
    {
        if (slowDownRoutine != null)
        {
            StopCoroutine(slowDownRoutine);
            slowDownRoutine = null;
        }

        isSlowedDown = false;
    }

    private void ApplyTimeScale()
    {
        if (isPaused)
        {
            Time.timeScale = 0f;
        }
        else if (isSlowedDown)
        {
            Time.timeScale = slowDownScale;
        }
        else if (isIncreased)
        {
            Time.timeScale = increasedScale;
        }
        else
        {
            Time.timeScale = GetNormalTimeScale();
        }
    }

    private float GetNormalTimeScale()
    {
        if (GameDataManager.instance)
        {
            return GameDataManager.instance.gameTime;
        }

        return 1f;
    }
}
