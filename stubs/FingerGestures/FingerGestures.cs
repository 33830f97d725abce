// Replacement for the FingerGestures plug-in: tap, long press, drag and pinch from the engine's Input, camera orbit and zoom.
using UnityEngine;

public class FingerGestures : MonoBehaviour
{
    public static FingerGestures Instance;

    void Awake()
    {
        Instance = this;
    }
}

public enum GestureRecognitionState
{
    Started,
    InProgress,
    Failed,
    Ended
}

/// <summary>
/// Empty in this stub, so handlers get no position or finger data, which the plug-in's gestures
/// carry.
/// </summary>
public class Gesture
{
}

public class TapGesture : Gesture
{
}

public class LongPressGesture : Gesture
{
}

public class DragGesture : Gesture
{
    public GestureRecognitionState State;
    public Vector2 DeltaMove;
}

public class PinchGesture : Gesture
{
    public float Delta;
}

// Follows the pointer from the button going down to it coming up; subclasses decide what a gesture is.
public class GestureRecognizer : MonoBehaviour
{
    public const float MoveTolerance = 10f;

    public string EventMessageName;

    protected bool pressed;
    protected bool moved;
    protected float heldTime;
    protected Vector2 startPos;
    protected Vector2 lastPos;

    protected bool Blocked()
    {
        return FingerGestures.Instance != null && !FingerGestures.Instance.enabled;
    }

    protected Vector2 PointerPosition()
    {
        Vector3 p = Input.mousePosition;
        return new Vector2(p.x, p.y);
    }

    /// <summary>
    /// Only the mouse pointer and its left button are read, so this stub follows one finger, while
    /// the plug-in tracks several touches.
    /// </summary>
    protected virtual void Update()
    {
        if (Blocked())
        {
            pressed = false;
            return;
        }
        Vector2 pos = PointerPosition();
        if (Input.GetMouseButtonDown(0))
        {
            pressed = true;
            moved = false;
            heldTime = 0f;
            startPos = pos;
            lastPos = pos;
            OnPress();
            return;
        }
        if (!pressed)
        {
            return;
        }
        heldTime += Time.unscaledDeltaTime;
        if ((pos - startPos).magnitude > MoveTolerance)
        {
            moved = true;
        }
        if (Input.GetMouseButton(0))
        {
            OnHold(pos);
        }
        else
        {
            pressed = false;
            OnRelease(pos);
        }
        lastPos = pos;
    }

    protected void OnDisable()
    {
        pressed = false;
    }

    protected virtual void OnPress()
    {
    }

    protected virtual void OnHold(Vector2 pos)
    {
    }

    protected virtual void OnRelease(Vector2 pos)
    {
    }

    protected void Send(Gesture gesture)
    {
        gameObject.SendMessage(EventMessageName, gesture);
    }
}

public class TapRecognizer : GestureRecognizer
{
    public const float MaxDuration = 0.5f;

    public TapRecognizer()
    {
        EventMessageName = "OnTap";
    }

    protected override void OnRelease(Vector2 pos)
    {
        if (!moved && heldTime <= MaxDuration)
        {
            Send(new TapGesture());
        }
    }
}

public class LongPressRecognizer : GestureRecognizer
{
    public float Duration = 0.8f;
    bool fired;

    public LongPressRecognizer()
    {
        EventMessageName = "OnLongPress";
    }

    protected override void OnPress()
    {
        fired = false;
    }

    protected override void OnHold(Vector2 pos)
    {
        if (!fired && !moved && heldTime >= Duration)
        {
            fired = true;
            Send(new LongPressGesture());
        }
    }
}

public class DragRecognizer : GestureRecognizer
{
    bool started;

    public DragRecognizer()
    {
        EventMessageName = "OnDrag";
    }

    protected override void OnPress()
    {
        started = false;
    }

    protected override void OnHold(Vector2 pos)
    {
        if (!started && moved)
        {
            started = true;
            SendDrag(GestureRecognitionState.Started, pos - startPos);
        }
        else if (started && pos != lastPos)
        {
            SendDrag(GestureRecognitionState.InProgress, pos - lastPos);
        }
    }

    protected override void OnRelease(Vector2 pos)
    {
        if (started)
        {
            started = false;
            SendDrag(GestureRecognitionState.Ended, pos - lastPos);
        }
    }

    void SendDrag(GestureRecognitionState state, Vector2 delta)
    {
        DragGesture gesture = new DragGesture();
        gesture.State = state;
        gesture.DeltaMove = delta;
        Send(gesture);
    }
}

// The mouse wheel stands in for two fingers pinching: a positive scroll zooms in.
public class PinchRecognizer : GestureRecognizer
{
    public PinchRecognizer()
    {
        EventMessageName = "OnPinch";
    }

    protected override void Update()
    {
        float delta = Input.mouseScrollDelta.y;
        if (delta != 0f && !Blocked())
        {
            PinchGesture gesture = new PinchGesture();
            gesture.Delta = delta;
            Send(gesture);
        }
    }
}

public class TBOrbit : MonoBehaviour
{
    // Degrees turned per pixel dragged, per unit of sensitivity.
    public const float DegreesPerPixel = 0.01f;

    public Transform target;
    public float initialDistance = 10f;
    public float yawSensitivity = 45f;
    public float pitchSensitivity = 45f;
    public float minPitch = -20f;
    public float maxPitch = 80f;
    public Vector3 initTransformForward;

    float initialYaw;
    float initialPitch;
    float yaw;
    float pitch;
    float distance;
    bool yawing;
    float yawingSpeed;

    void Awake()
    {
        Vector3 f = transform.forward;
        initialYaw = Mathf.Atan2(f.x, f.z) * Mathf.Rad2Deg;
        initialPitch = -Mathf.Asin(f.y) * Mathf.Rad2Deg;
        yaw = initialYaw;
        pitch = initialPitch;
        distance = initialDistance;
        initTransformForward = f;
    }

    public void Reset()
    {
        yaw = initialYaw;
        pitch = initialPitch;
        distance = initialDistance;
        Place();
        initTransformForward = transform.forward;
    }

    public void SetYawing(bool on, float degreesPerSecond)
    {
        yawing = on;
        yawingSpeed = degreesPerSecond;
    }

    void OnDrag(DragGesture gesture)
    {
        if (gesture.State == GestureRecognitionState.Started || gesture.State == GestureRecognitionState.InProgress)
        {
            yaw += gesture.DeltaMove.x * yawSensitivity * DegreesPerPixel;
            pitch = Mathf.Clamp(pitch - gesture.DeltaMove.y * pitchSensitivity * DegreesPerPixel, minPitch, maxPitch);
        }
    }

    void LateUpdate()
    {
        if (yawing)
        {
            yaw += yawingSpeed * Time.deltaTime;
        }
        Place();
    }

    void Place()
    {
        if (target == null)
        {
            return;
        }
        Quaternion rotation = Quaternion.Euler(pitch, yaw, 0f);
        transform.rotation = rotation;
        transform.position = target.position - rotation * Vector3.forward * distance;
    }
}

public class TBPinchZoom : MonoBehaviour
{
    // Zoom degrees per unit of pinch delta, and how fast ZoomAmount catches up with IdealZoomAmount.
    public const float Sensitivity = 5f;
    public const float SmoothSpeed = 10f;

    public float minZoomAmount = 0f;
    public float maxZoomAmount = 40f;
    public float ZoomAmount;

    float idealZoomAmount;
    float defaultFov = 60f;
    Camera cam;

    public float IdealZoomAmount
    {
        get { return idealZoomAmount; }
        set { idealZoomAmount = Mathf.Clamp(value, minZoomAmount, maxZoomAmount); }
    }

    void Start()
    {
        cam = GetComponent<Camera>();
        if (cam)
        {
            defaultFov = cam.fieldOfView;
        }
    }

    void OnPinch(PinchGesture gesture)
    {
        IdealZoomAmount += gesture.Delta * Sensitivity;
    }

    void Update()
    {
        ZoomAmount = Mathf.Lerp(ZoomAmount, IdealZoomAmount, Mathf.Clamp(SmoothSpeed * Time.deltaTime, 0f, 1f));
        if (Mathf.Abs(ZoomAmount - IdealZoomAmount) < 0.01f)
        {
            ZoomAmount = IdealZoomAmount;
        }
        if (cam)
        {
            cam.fieldOfView = defaultFov - ZoomAmount;
        }
    }
}
