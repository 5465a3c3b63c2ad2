/*
 * Moves and zooms a battle camera. Once InitializeTarget has set a target and startBattle is true,
 * FixedUpdate eases the camera toward the target each physics step, clamps it to one of two
 * rectangles unless isFocusing is set, and animates field of view after StartChangeFOV. The
 * controller registers itself with DialogueManager in Start and clears that link on destroy during
 * play, so DialogueManager.instance must exist by Start.
 */
using UnityEngine;

public class CameraController : MonoBehaviour
{
    public Camera gameCamera;

    public Transform targetTransofrm;

    public float camSpeed;
    public bool isInitialized;
    public float interpVelocity;
    public Vector3 offset;
    [Space(10)]
    public Vector2 minCamTransformValue;
    public Vector2 maxCamTransformValue;
    [Space(10)]
    public bool useSecondaryClamp;
    public Vector2 minCamTransformValue2;
    public Vector2 maxCamTransformValue2;

    [Space(20)]
    private float FovStart = 78f;
    private float FovEnd = 86f;
    private float TransitionTime = 1;

    [Space(10)]
    public Transform[] otherTargets;

    [HideInInspector] public Transform playerTransform;

    private Vector3 targetPos;

    private Transform camTransform;

    private bool isChangingFOV;
    private float _currentFov;
    private float _lerpTime;

    public bool startBattle;
    public bool isFocusing;

    public LayerMask defaultLayerMask;
    public LayerMask CutSceneLayerMask;

    void Awake()
    {
        // gameCamera must be assigned in the inspector, because its transform is cached here and
        // moved in FollowTarget.
        camTransform = gameCamera.GetComponent<Transform>();
    }

    protected void Start()
    {
        DialogueManager.instance.cameraController = this;
    }

    void OnDestroy()
    {
        if (Application.isPlaying)
        {
            DialogueManager.instance.cameraController = null;
        }
    }

    void FixedUpdate()
    {
        // Both flags are required: isInitialized comes from InitializeTarget, while startBattle is
        // a public field set from outside.
        if (isInitialized && startBattle)
        {
            if (targetTransofrm)
            {
                FollowTarget();
            }

            if (isChangingFOV)
            {
                ChangeFOV();
            }
        }
    }

    public void InitializeTarget(Transform t)
    {
        targetTransofrm = t;

        // t must have a parent; the target counts as the player only when that parent carries
        // PlayerControl.
        if (t.parent.GetComponent<PlayerControl>())
        {
            playerTransform = t;
        }

        isInitialized = true;
    }

    public void StartChangeFOV(float start, float end, float transTime)
    {
        // Resetting the timer makes each transition start again from FovStart.
        _lerpTime = 0;
        FovStart = start;
        FovEnd = end;
        TransitionTime = transTime;

        isChangingFOV = true;
    }

    void FollowTarget()
    {
        Vector3 posNoZ = camTransform.position;
        // Matching z gives the direction no depth component, so the chase moves only in x and y.
        posNoZ.z = targetTransofrm.position.z;

        Vector3 targetDirection = (targetTransofrm.position - posNoZ);

        // The step grows with distance: at distance 4, camSpeed 2 and deltaTime 0.02, the camera
        // aims 0.16 units closer, then moves a quarter of the way to that point plus offset.
        interpVelocity = targetDirection.magnitude * camSpeed;

        targetPos = camTransform.position + (targetDirection.normalized * interpVelocity * Time.deltaTime);

        camTransform.position = Vector3.Lerp(camTransform.position, targetPos + offset, 0.25f);

        // While focusing, no clamp applies, so the camera can leave both rectangles.
        if (!isFocusing)
        {
            if (!useSecondaryClamp)
            {
                camTransform.position = new Vector3(Mathf.Clamp(camTransform.position.x, minCamTransformValue.x, maxCamTransformValue.x),
                                   Mathf.Clamp(camTransform.position.y, minCamTransformValue.y, maxCamTransformValue.y),
                                   camTransform.position.z);
            }
            else
            {
                camTransform.position = new Vector3(Mathf.Clamp(camTransform.position.x, minCamTransformValue2.x, maxCamTransformValue2.x),
                                   Mathf.Clamp(camTransform.position.y, minCamTransformValue2.y, maxCamTransformValue2.y),
                                   camTransform.position.z);
            }
        }
    }

    void ChangeFOV()
    {
        // For 78 to 86 over 1 second, at 0.5 seconds perc is 0.5, smoothstep gives 0.5, and the
        // FOV is 82; once perc reaches 1 the FOV equals FovEnd and the next call stops the change.
        if (Mathf.Abs(_currentFov - FovEnd) > float.Epsilon)
        {
            _lerpTime += Time.deltaTime;
            float perc = _lerpTime / TransitionTime;
            perc = Mathf.SmoothStep(0, 1, perc);
            _currentFov = Mathf.Lerp(FovStart, FovEnd, perc);
        }
        else if (Mathf.Abs(_currentFov - FovEnd) < float.Epsilon) //If close enough
        {
            isChangingFOV = false;
        }

        gameCamera.fieldOfView = _currentFov;
    }

    float SmootherStep(float t)
    {
        return t * t * t * (t * (6f * t - 15f) + 10f);
    }

    public void CutsceneMode(bool value) //when in cutscene camera will only take CutsceneLayerMask
    {
        if (value)
        {
            gameCamera.cullingMask = CutSceneLayerMask;
        }
        else
        {
            gameCamera.cullingMask = defaultLayerMask;
        }
    }

    //for specefic dialogue scenes that requires a specific camera setting
    public void SetCameraPosition(Vector2 newPos)
    {
        // This moves this object's own local position with z forced to 0, not the cached camera
        // transform.
        this.transform.localPosition = new Vector3(newPos.x, newPos.y, 0);
    }
}
