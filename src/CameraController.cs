/*
 * Singleton Cinemachine camera rig that survives scene loads and reads the player's state and
 * motor. In Screenshot, Building and Edit, held orbit and pan flags, input directions and zoom
 * move camAngle and offsetTarget directly; otherwise, unless a camera zone is active, it turns
 * back to a fixed view and runs the idle zoom-out. Every frame ends in LerpCameraOffset, which
 * eases the Cinemachine offset and recomposer tilt, pan and dutch toward the targets the other
 * methods set. OnStateChange enables depth of field on entering those states and resets the camera
 * on leaving them.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Cinemachine;
using Stem;

public class CameraController : MonoBehaviour
{    
    
    private const float DefaultMovementSpeed = 5f;
    private const float SlowMovementSpeed = 1f;
    public float offsetSpeed = 70f;
    public float zoomSpeed = 70f;
    public float rotSpeed = 15f;
    public float scrollSpeed = 10f;

    /// <summary>
    /// Goal for camOffset.m_Offset; methods write here and LerpCameraOffset eases the live offset
    /// toward it.
    /// </summary>
    public Vector3 offsetTarget = Vector3.zero;
    public Vector3 rotationTarget = Vector3.zero;

    [Range(0, 15)]
    public float zoomAmount = 5;
    /// <summary>
    /// Seconds of standing still before the idle zoom-out to zoomOutAmount begins.
    /// </summary>
    public float idleTime = 10;
    public float zoomOutAmount = -5;
    
    /// <summary>
    /// Multiplier for orbit and pan speed; 5 by default, dropped to 1 while
    /// UseSlowSpeed(true) is in effect.
    /// </summary>
    private float modifier = DefaultMovementSpeed;

    private bool orbitUp, orbitDown, orbitLeft, orbitRight;
    private bool panUp, panDown, panLeft, panRight;
    public bool mouseMoving;
    public static CameraController Instance { get; private set; }

    private CinemachineCameraOffset camOffset;
    private CinemachineRecomposer camRecompose;
    public CinemachineVirtualCamera virtualCam;
    private CinemachineFramingTransposer framingTransposer;

    private Vector3 offsetVelocity;
    private Vector3 recompVelocity;
    private Vector3 rotVelocity;

    public float zoomDir;

    private Vector3 camAngle;
    private Vector3 camStartAngle;

    /// <summary>
    /// Default view rotation, pitch 35 and yaw 45, that Update turns back toward outside the
    /// free-camera states.
    /// </summary>
    private Quaternion to = Quaternion.Euler(35, 45, 0);

    private Vector3 panDirection;
    private Vector3 orbitDirection;

    public KinematicCharacterController.KinematicCharacterMotor controller;

    [SoundID]
    public ID loadJingle;

    /// <summary>
    /// Targets for the recomposer's tilt, pan and dutch, eased by LerpCameraOffset at zoomSpeed.
    /// </summary>
    public float tiltTarget = 0f;
    public float panTarget = 0f;
    public float dutchTarget = 0f;

    public bool cameraZoneActive = false;

    public bool idle;
    public float curIdleTime = 0;

    

    public void OnEnable()
    {
        EventHandler.StateChange += OnStateChange;
    }

    public void OnDisable()
    {
        EventHandler.StateChange -= OnStateChange;
    }

    private void Awake()
    {
        // The first rig is kept across scenes; any later copy destroys its own object.
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else if (Instance != this)
        {
            Destroy(gameObject);
        }
    }

    private void Start()
    {
        camOffset = GetComponent<CinemachineCameraOffset>();

        // camStartAngle keeps the starting rotation that ResetCamera restores to camAngle.
        camAngle = camOffset.transform.eulerAngles;
        camStartAngle = camAngle;
        camRecompose = GetComponent<CinemachineRecomposer>();

        rotationTarget = camOffset.transform.eulerAngles;

        OnLoadEffects();
    } 

    /// <summary>
    /// Starts pulled back to z -10, raised 1 and tilted -3 while offsetTarget and tiltTarget stay
    /// 0, so once a player exists LerpCameraOffset glides in from there as the screen fades in.
    /// </summary>
    private void OnLoadEffects()
    {
        camOffset.m_Offset.z = -10;
        camOffset.m_Offset.y = 1;
        camRecompose.m_Tilt = -3;

        ScreenEffects.FadeCamera(false, 5, Color.black);

        if (ScreenshotMode.Instance)
        {
            ScreenshotMode.Instance.ToggleDOF(false);
            ScreenshotMode.Instance.dofEffect.focusRange = 300;
        }
    }

    void Update()
    {
        // The rig outlives scenes: it rests where no player is (the menu) and follows the motor of
        // the running scene's player.
        if (!PlayerInfo.player) return;
        controller = PlayerInfo.motor;
        if (PlayerInfo.playerState == States.Screenshot ||  
            PlayerInfo.playerState == States.Building ||
            PlayerInfo.playerState == States.Edit)
        {
            UpdateCameraControls();
            Zoom();
        }
        else if(!cameraZoneActive)
        {
            // Turns at up to 40 degrees per second back to the default view.
            camOffset.transform.rotation = Quaternion.RotateTowards(camOffset.transform.rotation, to, Time.deltaTime * 40);
            UpdateIdleCamera();
        }

        LerpCameraOffset();
    }

    private void UpdateIdleCamera()
    {
        // Idle means the player is almost still and in the Grounded state; any movement or other state
        // resets the timer at once.
        if (controller.Velocity.magnitude < 0.05f && Singleton<Player>.Instance.currentState.state == States.Grounded)
        {
            curIdleTime += Time.deltaTime;
            // Runs once per idle spell: zoomSpeed rises to 400 inside a building or 200 elsewhere,
            // which lengthens the SmoothDamp time and slows the zoom-out, and
            // EventHandler.OnCollectGarbage is raised.
            if (curIdleTime > idleTime && !idle)
            {
                if (PlayerInfo.currentBuilding)
                {
                    zoomSpeed = 400;
                }
                else
                {
                    zoomSpeed = 200;

                }
                idle = true;
                EventHandler.OnCollectGarbage();
            }
        }
        else
        {
            curIdleTime = 0;
            idle = false;
        }

        // Cursor movement or buttons in use also count as activity, even while the player stands
        // still.
        if (Cursor_Manager.Instance.deltaPos != Vector2.zero || Cursor_Manager.Instance.buttonsInUse)
        {
            curIdleTime = 0;
            idle = false;
        }

        if (Cursor_Manager.Instance.deltaPos != Vector2.zero)
        {
            mouseMoving = true;
        }
        else
        {
            mouseMoving = false;
        }

        // Inside a building the camera zooms to zoomAmount with no tilt or height offset; outdoors
        // it returns to 0; while idle it pulls back to zoomOutAmount.
        if (PlayerInfo.currentBuilding && !idle)
        {
            offsetTarget.z = zoomAmount;
            zoomSpeed = 70;
            tiltTarget = 0;
            offsetTarget.y = 0;
        }
        else if(!idle)
        {
            offsetTarget.z = 0;
            zoomSpeed = 70;
        }
        else
        {
            offsetTarget.z = zoomOutAmount;
        }
    }

    public void PanCamera(Vector3 direction)
    {
        panDirection = direction;
    }

    /// <summary>
    /// Horizontal input drives yaw, inverted, and vertical input drives pitch. Example: direction
    /// (1, 0) gives orbitDirection (0, -1), so yaw falls.
    /// </summary>
    public void OrbitCamera(Vector3 direction)
    {
        orbitDirection.x = direction.y;
        orbitDirection.y = -direction.x;
    }

    public void UseSlowSpeed(bool slow)
    {
        modifier = slow ? SlowMovementSpeed : DefaultMovementSpeed;
    }

    /// <summary>
    /// Only the sign of zoomDir counts: each frame moves z by scrollSpeed × deltaTime, e.g. 10 ×
    /// 0.02 = 0.2. Writing offsetTarget too keeps LerpCameraOffset from pulling the zoom back.
    /// </summary>
    public void Zoom()
    {
        if (zoomDir == 0) return;

        float t = zoomDir > 0 ? 1 : -1;

        float t_z = camOffset.m_Offset.z + (t * scrollSpeed * Time.deltaTime);

        // Caves allow z from 0 to 15, elsewhere from -20 to 15: at 14.9 a step of 0.2 clamps to
        // 15.
        if (SceneUtils.IsCave())
        {
            t_z = Mathf.Clamp(t_z, 0, 15);
        }
        else
        {
            t_z = Mathf.Clamp(t_z, -20, 15);
        }

        camOffset.m_Offset.z = offsetTarget.z = t_z;
    }

    private void UpdateCameraControls()
    {
        // Continuous orbitDirection input and the held orbit flags both add to camAngle in degrees
        // per second, scaled by modifier and rotSpeed.
        camAngle += orbitDirection * modifier * rotSpeed * Time.deltaTime;

        if (orbitUp)
        {
            camAngle.x += modifier * Time.deltaTime * rotSpeed;
        }
        if (orbitDown)
        {
            camAngle.x -= modifier * Time.deltaTime * rotSpeed;
        }
        if (orbitLeft)
        {
            camAngle.y += modifier * Time.deltaTime * rotSpeed;
        }
        if (orbitRight)
        {
            camAngle.y -= modifier * Time.deltaTime * rotSpeed;
        }

        offsetTarget += panDirection * modifier * Time.deltaTime;

        if (panUp)
        {
            offsetTarget.y += modifier * Time.deltaTime;
        }
        if (panDown)
        {
            offsetTarget.y -= modifier * Time.deltaTime;
        }
        if (panLeft)
        {
            offsetTarget.x -= modifier * Time.deltaTime;
        }
        if (panRight)
        {
            offsetTarget.x += modifier * Time.deltaTime;
        }

        if (SceneUtils.IsCave())
        {
            offsetTarget.x = Mathf.Clamp(offsetTarget.x, -10, 10);
            offsetTarget.y = Mathf.Clamp(offsetTarget.y, -5, 5);

            // In caves both clamps have equal bounds, so the view stays fixed at pitch 35 and yaw
            // 45 and orbiting has no effect.
            camAngle.x = Mathf.Clamp(camAngle.x, 35, 35);
            camAngle.y = Mathf.Clamp(camAngle.y, 45, 45);

            camOffset.transform.rotation = Quaternion.Euler(camAngle.x, camAngle.y, camAngle.z);
        }
        else
        {
            offsetTarget.x = Mathf.Clamp(offsetTarget.x, -15, 15);
            offsetTarget.y = Mathf.Clamp(offsetTarget.y, -5, 5);

            camAngle.x = Mathf.Clamp(camAngle.x, 10, 85);
            camAngle.y = Mathf.Clamp(camAngle.y, -45, 135);

            camOffset.transform.rotation = Quaternion.Euler(camAngle.x, camAngle.y, camAngle.z);
        }


        // Unless a modifier key is held or the pointer is over UI, the live z offset is clamped to
        // range and copied to offsetTarget.
        if (!Singleton<Player>.Instance.modifier1 && !Singleton<Player>.Instance.modifier2 && 
            !EventSystem.current.IsPointerOverGameObject())
        {
            if (SceneUtils.IsCave())
            {
                offsetTarget.z = camOffset.m_Offset.z = Mathf.Clamp(camOffset.m_Offset.z, 0, 15);
            }
            else
            {
                offsetTarget.z = camOffset.m_Offset.z = Mathf.Clamp(camOffset.m_Offset.z, -20, 15);

            }
        }
    }

    /// <summary>
    /// SmoothDamp's smooth time here is deltaTime × speed, so a larger speed settles more slowly:
    /// at 60 fps, 70 gives about 1.17 s and 200 about 3.3 s. Each axis keeps its own velocity
    /// across frames, and the != checks skip channels already at their target.
    /// </summary>
    private void LerpCameraOffset()
    {
        if (camOffset.m_Offset.x != offsetTarget.x)
        {
            camOffset.m_Offset.x = Mathf.SmoothDamp(camOffset.m_Offset.x, offsetTarget.x, ref offsetVelocity.x, Time.deltaTime * offsetSpeed);
        }
        if (camOffset.m_Offset.y != offsetTarget.y)
        {
            camOffset.m_Offset.y = Mathf.SmoothDamp(camOffset.m_Offset.y, offsetTarget.y, ref offsetVelocity.y, Time.deltaTime * offsetSpeed);
        }
        if (camOffset.m_Offset.z != offsetTarget.z)
        {
            camOffset.m_Offset.z = Mathf.SmoothDamp(camOffset.m_Offset.z, offsetTarget.z, ref offsetVelocity.z, Time.deltaTime * zoomSpeed);
        }
        if(camRecompose.m_Tilt != tiltTarget)
        {
            camRecompose.m_Tilt = Mathf.SmoothDamp(camRecompose.m_Tilt, tiltTarget, ref recompVelocity.x, Time.deltaTime * zoomSpeed);
        }
        if(camRecompose.m_Pan != panTarget)
        {
            camRecompose.m_Pan = Mathf.SmoothDamp(camRecompose.m_Pan, panTarget, ref recompVelocity.y, Time.deltaTime * zoomSpeed);
        }
        if(camRecompose.m_Dutch != dutchTarget)
        {
            camRecompose.m_Dutch = Mathf.SmoothDamp(camRecompose.m_Dutch, dutchTarget, ref recompVelocity.z, Time.deltaTime * zoomSpeed);
        }
    }

    public void StepThroughZoomLevel(float changeDir)
    {
    }

    /// <summary>
    /// cameraZoneActive makes Update skip the default rotation and idle logic, so the offsets and
    /// recomposer values set here hold until EndCameraAngleZone.
    /// </summary>
    public void SetCameraAngleZone(Vector3 offset, float camTilt, float camPan, float camDutch, float speed)
    {
        cameraZoneActive = true;
        offsetTarget = offset;
        zoomSpeed = speed;
        offsetSpeed = speed;
        tiltTarget = camTilt;
        panTarget = camPan;
        dutchTarget = camDutch;
    }

    /// <summary>
    /// Restores zoomSpeed to 70; offsetSpeed and the tilt, pan and dutch targets keep the zone's
    /// values.
    /// </summary>
    public void EndCameraAngleZone()
    {
        cameraZoneActive = false;
        zoomSpeed = 70;
    }

    public void ResetCamera()
    {
        camOffset.transform.rotation = Quaternion.Euler(35, 45, 0);
        tiltTarget = 0;
        panTarget = 0;
        dutchTarget = 0;

        offsetTarget.x = 0;
        offsetTarget.y = 0;
        offsetTarget.z = 0;

        camAngle = camStartAngle;

        if(ScreenshotMode.Instance)
        {
            ScreenshotMode.Instance.ToggleDOF(false);
        }
    }

    /// <summary>
    /// Here to is the parameter, not the rotation field. Moving between Building, Edit and
    /// Screenshot keeps the current framing; leaving them for any other state resets it.
    /// </summary>
    public void OnStateChange(States from, States to)
    {
        if (to == States.Building || to == States.Edit || to == States.Screenshot)
        {
            if (ScreenshotMode.Instance)
            {
                ScreenshotMode.Instance.ToggleDOF(true);
                ScreenshotMode.Instance.dofEffect.focusRange = 300;
            }
        }
        if(from == States.Building || from == States.Edit || from == States.Screenshot)
        {
            if(to != States.Building && to != States.Edit && to != States.Screenshot)
            {
                ResetCamera();
            }
        }
    }

    #region SETTERS

    /// <summary>
    /// Held-button flags that UpdateCameraControls reads each frame while a free-camera state is
    /// active.
    /// </summary>
    public void SetUpOrbit(bool b)
    {
        orbitUp = b;
    }

    public void SetDownOrbit(bool b)
    {
        orbitDown = b;
    }

    public void SetLeftOrbit(bool b)
    {
        orbitLeft = b;
    }

    public void SetRightOrbit(bool b)
    {
        orbitRight = b;
    }

    public void SetUpPan(bool b)
    {
        panUp = b;
    }

    public void SetDownPan(bool b)
    {
        panDown = b;
    }

    public void SetLeftPan(bool b)
    {
        panLeft = b;
    }
    public void SetRightPan(bool b)
    {
        panRight = b;
    }

    #endregion

}
