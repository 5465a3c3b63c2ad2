using UnityEngine;

/// <summary>
/// Shakes the camera this sits on (or its rig) and rumbles the active controller. Each shake
/// moves the object around where it would otherwise be for a while, weakening as it ends, then
/// settles back; ContinousShake goes on until StopShaking. The offset is added on top of whatever
/// else moves the object, so a following camera keeps following. Shakes run on unscaled time, so
/// slow motion does not stretch them; pauseShake (set by the pause menu) holds them. The camera
/// moves only while screen shake is enabled, and the controller rumbles only while vibrations are.
/// </summary>
public class CameraShaker : MonoBehaviour
{
    public bool isShaking { get; private set; }
    public bool pauseShake { get; set; }

    [Header("Shakes (seconds, units)")]
    public float weakShakeDuration = 0.15f;
    public float weakShakeMagnitude = 0.05f;
    public float lightShakeDuration = 0.2f;
    public float lightShakeMagnitude = 0.1f;
    public float mediumShakeDuration = 0.4f;
    public float mediumShakeMagnitude = 0.25f;
    public float strongShakeDuration = 0.7f;
    public float strongShakeMagnitude = 0.5f;
    public float ognimusTalkDuration = 1.5f;
    public float ognimusTalkMagnitude = 0.08f;
    public float continuousShakeMagnitude = 0.15f;

    [Header("Rumble")]
    public float vibrationIntensity = 1f;

    private float shakeDuration;
    private float shakeTimer;
    private float shakeMagnitude;
    private bool isContinuous;
    private Vector3 currentOffset = Vector3.zero;

    void LateUpdate()
    {
        if (!isShaking || pauseShake)
        {
            return;
        }

        float magnitude;
        if (isContinuous)
        {
            magnitude = shakeMagnitude;
        }
        else
        {
            shakeTimer -= Time.unscaledDeltaTime;
            if (shakeTimer <= 0f)
            {
                EndShake();
                return;
            }

            // Fades linearly to nothing over the shake, so it ends without a jump.
            magnitude = shakeMagnitude * (shakeTimer / Mathf.Max(0.01f, shakeDuration));
        }

        Vector3 newOffset = Vector3.zero;
        if (GameDataManager.instance.isScreenShakeEnabled)
        {
            Vector2 randomOffset = Random.insideUnitCircle * magnitude;
            newOffset = new Vector3(randomOffset.x, randomOffset.y, 0f);
        }

        SetOffset(newOffset);
    }

    void OnDisable()
    {
        // A shake cut short must not leave the camera displaced or the controller rumbling.
        if (isShaking)
        {
            EndShake();
        }
    }

    public void WeakShake()
    {
        Shake(weakShakeDuration, weakShakeMagnitude);
    }

    public void LightShake()
    {
        Shake(lightShakeDuration, lightShakeMagnitude);
    }

    public void MediumShake()
    {
        Shake(mediumShakeDuration, mediumShakeMagnitude);
    }

    public void StrongShake()
    {
        Shake(strongShakeDuration, strongShakeMagnitude);
    }

    /// <summary>
    /// A long low tremor while Ognimus speaks.
    /// </summary>
    public void OgnimusTalk()
    {
        Shake(ognimusTalkDuration, ognimusTalkMagnitude);
    }

    /// <summary>
    /// Shakes until StopShaking.
    /// </summary>
    public void ContinousShake()
    {
        if (!CanShake())
        {
            return;
        }

        isContinuous = true;
        shakeMagnitude = continuousShakeMagnitude;
        BeginShake();
    }

    public void StopShaking()
    {
        if (isShaking)
        {
            EndShake();
        }
    }

    private void Shake(float duration, float magnitude)
    {
        if (!CanShake())
        {
            return;
        }

        // A continuous shake is not cut short by a timed one.
        if (isShaking && isContinuous)
        {
            return;
        }

        // A weaker shake arriving during a stronger one only lengthens it.
        if (!isShaking || magnitude >= shakeMagnitude * (shakeTimer / Mathf.Max(0.01f, shakeDuration)))
        {
            shakeMagnitude = magnitude;
            shakeDuration = duration;
            shakeTimer = duration;
        }
        else if (duration > shakeTimer)
        {
            shakeTimer = duration;
            shakeDuration = duration;
        }

        isContinuous = false;
        BeginShake();
    }

    private bool CanShake()
    {
        return GameDataManager.instance.isScreenShakeEnabled || GameDataManager.instance.controllerVibrationsEnabled;
    }

    private void BeginShake()
    {
        isShaking = true;

        if (GameDataManager.instance.controllerVibrationsEnabled && !pauseShake)
        {
            InputControlManager.instance.playerControllerActions.ActiveDevice.Vibrate(vibrationIntensity);
        }
    }

    private void EndShake()
    {
        SetOffset(Vector3.zero);
        isShaking = false;
        isContinuous = false;
        shakeTimer = 0f;

        if (GameDataManager.instance && GameDataManager.instance.controllerVibrationsEnabled && InputControlManager.instance)
        {
            InputControlManager.instance.playerControllerActions.ActiveDevice.StopVibration();
        }
    }

    /// <summary>
    /// Moves by the difference from the last offset, so other movement of the object is kept.
    /// </summary>
    private void SetOffset(Vector3 newOffset)
    {
        transform.localPosition += newOffset - currentOffset;
        currentOffset = newOffset;
    }
}
