/*
 * Drives first-person look and an on-screen cursor from a single scene instance, whose static
 * state Awake resets and whose static methods reach it through instance. On each unfrozen Update
 * while the scene plays, input either turns the body (yaw) and the cursorDirection pivot (pitch)
 * or moves the cursor's screen point. The camera then eases toward lookDirection, and a raycast
 * under the cursor sends Enter, Exit, Down and Up messages. The drawn position smoothly follows
 * the pivot's projection, and OnGUI stamps the current textures along the path from the last drawn
 * point. Fixed mode makes the camera follow the pivot; Free mode moves the cursor on screen
 * without turning the camera.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class Cursor : MonoBehaviour
{
    /// <summary>
    /// Set by Awake. Get asserts that it is present, but CursorPosition, SetCursorMode,
    /// RotatePlayer and LockCursorDelayed dereference it directly, so each of them needs a Cursor
    /// in the scene.
    /// </summary>
    private static Cursor instance = null;
    private static CursorMode cursorMode;
    private static HoverType hoverType;
    private static float hoverTime;
    private static Transform lookTarget;
    private static bool lookInstantly;
    private static bool frozen;
    private static MonoBehaviour lockRolloverObject;
    /// <summary>
    /// Screen pixel position where the cursor is drawn. It trails CalculateCursorPosition through
    /// SmoothDamp, whose velocity is kept as a Vector3 and also sets the crosshair alpha in Fixed
    /// mode.
    /// </summary>
    private static Vector2 smoothedScreenCursor;
    private static Vector3 smoothedScreenCursorVelocity;
    /// <summary>
    /// Position drawn on the previous repaint, which is where the trail stamped by RenderFrame
    /// starts.
    /// </summary>
    private static Vector2 lastScreenCursor;

    public float screenCursorSmoothTime = 0.04f;
    /// <summary>
    /// Fraction of the remaining look angle closed per second, applied as 1 - (1 - f)^deltaTime;
    /// eventLookSmoothFactor replaces it while a look target is set.
    /// </summary>
    public float lookSmoothFactor = 0.9995f;
    public float eventLookSmoothFactor = 0.99f;
    public float cursorScale = 1.0f;
    public int animationFps = 60;
    public float maxVerticalLookAngle = 90;
    /// <summary>
    /// Degrees of extra pitch when jumpInterpolator.Value is 1.
    /// </summary>
    public float jumpAngleOffset = 10;

    public AnimatedCursor exploreTextures;
    public AnimatedCursor cursorTextures;
    public AnimatedCursor hoverTextures;
    public AnimatedCursor dragHorizontalTextures;
    public AnimatedCursor dragVerticalTextures;

    /// <summary>
    /// World direction the camera eases toward; it stays zero until UpdateLook first fills it.
    /// </summary>
    private Vector3 lookDirection;
    public Interpolator jumpInterpolator;
    /// <summary>
    /// Its forward is the cursor ray. MoveCursorEuler and SetCursorPosition put pitch on this pivot
    /// and yaw on the body transform.
    /// </summary>
    public Transform cursorDirection;
    /// <summary>
    /// Kept together with its mode so that Up goes to the collider that got Down, under the same
    /// message prefix, even if the hover or the mode has changed since.
    /// </summary>
    private Collider lastDown;
    private CursorMode lastDownMode;
    private Collider lastHover;
    private CursorMode lastHoverMode;

    public static Transform CursorDirection { get {
        return Get().cursorDirection;
    } }

    public static Vector2 SmoothedCursorPosition { get {
        return smoothedScreenCursor;
    } }

    /// <summary>
    /// Reading projects the pivot's forward onto the screen. Writing aims the pivot at the point
    /// and snaps the drawn cursor there, so no trail is drawn.
    /// </summary>
    public static Vector2 CursorPosition { get {
        return instance.CalculateCursorPosition();
    } set {
        instance.SetCursorPosition(value);
        instance.SnapCursor();
    } }

    public static void SetFrozen(bool frozen) {
        Cursor.frozen = frozen;
    }

    /// <summary>
    /// Switching to Fixed re-aims the pivot at the screen point of the camera's look direction and
    /// snaps, so the crosshair starts where the camera points.
    /// </summary>
    public static void SetCursorMode(CursorMode newMode) {
        cursorMode = newMode;
        if (newMode == CursorMode.Fixed) {
            instance.SetCursorPosition(Camera.main.WorldToScreenPoint(Camera.main.transform.position + instance.lookDirection));
            instance.SnapCursor();
        }
    }

    public static CursorMode GetCursorMode() {
        return cursorMode;
    }

    /// <summary>
    /// hoverTime restarts only on a real change, so the animation plays from frame 0 for each new
    /// hover type and is not restarted by repeated calls with the same type.
    /// </summary>
    public static void SetHoverType(HoverType newHoverType) {
        if (newHoverType != hoverType) {
            hoverType = newHoverType;
            hoverTime = 0;
        }
    }

    /// <summary>
    /// While this is non-null, UpdateRollover skips its raycast and keeps lastHover, so no Enter or
    /// Exit is sent; Down and Up still go to the last hovered collider.
    /// </summary>
    public static void LockRollover(MonoBehaviour rolloverObject) {
        lockRolloverObject = rolloverObject;
    }

    /// <summary>
    /// Turns the body and lookDirection by the same yaw, so the camera's goal turns with the player
    /// instead of lagging behind. FractCharacterController calls it with each change in its
    /// platform's yaw.
    /// </summary>
    public static void RotatePlayer(float yRotation) {
        Quaternion rotation = Quaternion.Euler(0, yRotation, 0);
        instance.transform.rotation *= rotation;
        instance.lookDirection = rotation * instance.lookDirection;
    }

    public static void LockCursorDelayed(bool lockCursor) {
        instance.StartCoroutine(LockCursorCoroutine(lockCursor));
    }

    /// <summary>
    /// Waits two frames before writing. Each setting is first written with its opposite value, and
    /// the final state is lockCursor equal to the argument and showCursor its inverse.
    /// </summary>
    private static IEnumerator LockCursorCoroutine(bool lockCursor) {
        yield return null;
        yield return null;
        // HACK: See http://forum.unity3d.com/threads/130778-screen-lockCursor-and-screen-showCursor-broken-on-mac?p=1049049&viewfull=1#post1049049
        Screen.lockCursor = !lockCursor;
        Screen.lockCursor = lockCursor;
        Screen.showCursor = lockCursor;
        Screen.showCursor = !lockCursor;
    }

    /// <summary>
    /// Sets a target that UpdateLook aims lookDirection at every frame. The instant variant closes
    /// the whole angle in one frame and also points the cursor pivot at the target.
    /// </summary>
    public static void LookAtInstantly(Transform newLookTarget) {
        lookTarget = newLookTarget;
        lookInstantly = true;
    }

    public static void LookAt(Transform newLookTarget) {
        lookTarget = newLookTarget;
        lookInstantly = false;
    }

    /// <summary>
    /// With no target, UpdateLook follows the pivot in Fixed mode and keeps the last lookDirection
    /// in Free and Hidden mode.
    /// </summary>
    public static void FreeLook() {
        lookTarget = null;
        lookInstantly = false;
    }

    /// <summary>
    /// Tests the per-axis euler differences built by DeltaRotation, not the exact relative
    /// rotation, against maxDelta degrees.
    /// </summary>
    public static bool IsLookingAt(Vector3 pos, float maxDelta = 2) {
        Transform camera = Camera.main.transform;
        float delta;
        Vector3 axis;
        DeltaRotation(camera.rotation, Quaternion.LookRotation(pos - camera.position)).ToAngleAxis(out delta, out axis);
        return delta <= maxDelta;
    }

    public static void ResetToHorizontal() {
        Cursor cursor = Get();
        // Clears pitch (x) on the body and the cursor pivot and keeps yaw and roll. The camera
        // pitch is cleared too, as WarpTo(0) below leaves no jump offset.
        cursor.transform.rotation = Quaternion.Euler(Vector3.Scale(cursor.transform.eulerAngles, new Vector3(0, 1, 1)));
        cursor.cursorDirection.rotation = Quaternion.Euler(Vector3.Scale(cursor.cursorDirection.eulerAngles, new Vector3(0, 1, 1)));
        Vector3 cameraAngles = Camera.main.transform.rotation.eulerAngles;
        cameraAngles.x = 0;
        Camera.main.transform.rotation = Quaternion.Euler(cameraAngles);
        cursor.jumpInterpolator.WarpTo(0);
    }

    private static Cursor Get() {
        Assert.NonNull(instance, "no Cursor in this scene");
        return instance;
    }

    /// <summary>
    /// Builds the rotation from each axis's shortest signed difference. For example, x going from
    /// 350 to 10 gives 20, not -340, so the result stays a small turn even across the 0/360 wrap.
    /// </summary>
    private static Quaternion DeltaRotation(Quaternion a, Quaternion b) {
        Vector3 aRot = a.eulerAngles;
        Vector3 bRot = b.eulerAngles;
        Vector3 deltaRot = new Vector3(
            Mathf.DeltaAngle(aRot.x, bRot.x),
            Mathf.DeltaAngle(aRot.y, bRot.y),
            Mathf.DeltaAngle(aRot.z, bRot.z));
        return Quaternion.Euler(deltaRot);
    }

    /// <summary>
    /// Static fields outlive a scene load, so each one is reset here for every new Cursor.
    /// </summary>
    private void Awake() {
        instance = this;

        cursorMode = CursorMode.Fixed;
        hoverType = HoverType.Normal;
        hoverTime = 0;
        lookTarget = null;
        lookInstantly = false;
        frozen = false;
        lockRolloverObject = null;
        // Integer division: on a 1365-pixel-wide screen the cursor starts at x 682.
        smoothedScreenCursor = new Vector2(Screen.width/2, Screen.height/2);
        smoothedScreenCursorVelocity = Vector3.zero;
        lastScreenCursor = smoothedScreenCursor;
    }

    /// <summary>
    /// Only built players capture the pointer at start; in the editor it stays free.
    /// </summary>
    private void Start() {
        if (!Application.isEditor) {
            Screen.lockCursor = true;
            Screen.showCursor = false;
        }
    }

    /// <summary>
    /// Regaining focus while in full screen re-locks the pointer after the two-frame delay.
    /// </summary>
    private void OnApplicationFocus(bool focus) {
        if (focus && Screen.fullScreen) {
            LockCursorDelayed(true);
        }
    }

    private void Update() {
        // Fix for Unity bug: Screen.lockCursor being set to false by itself.
        Screen.showCursor = !Screen.lockCursor;

        if (frozen) {
            // The rest of this method requires raycasts that fail to execute if
            // the program is paused.
            return;
        }

        // Input and look run only while playing. UpdateRollover still runs but casts no ray, so a
        // hovered collider gets Exit once play stops.
        if (SceneManager.Instance.Playing) {
            UpdateCursor();
            UpdateLook();
        }
        UpdateRollover();

        // Reset only by SetHoverType; RenderCursor holds the animation on its last frame.
        hoverTime += Time.deltaTime;

        // The Vector2 widens to a Vector3 with z 0 for SmoothDamp and is narrowed back. Free mode
        // then overwrites the result, but the velocity still updates.
        smoothedScreenCursor = (Vector2) Vector3.SmoothDamp(smoothedScreenCursor, CalculateCursorPosition(), ref smoothedScreenCursorVelocity, screenCursorSmoothTime);
        if (cursorMode == CursorMode.Free) {
            // No smoothing in Free mode.
            smoothedScreenCursor = CalculateCursorPosition();
        }

        // The "0" means the left button.
        // Avoid locking the cursor if people are pressing the fullscreen button.
        if (!Screen.lockCursor && Input.GetMouseButtonDown(0) && Input.mousePosition.y < Screen.height) {
            Debug.Log("Locking cursor after press at " + Input.mousePosition);
            if (cursorMode == CursorMode.Free) {
                // Fix for a bug where the cursor is not reset otherwise.
                CursorPosition = Input.mousePosition;
            }
            Screen.lockCursor = true;
            Screen.showCursor = false;
        } else if (Input.GetKeyDown(KeyCode.Escape)) {
            Screen.lockCursor = false;
            Screen.showCursor = true;
        }
    }

    /// <summary>
    /// Drawing only on Repaint matters because RenderCursor also moves lastScreenCursor. Running it
    /// first on a layout or input event would shrink the trail to nothing.
    /// </summary>
    private void OnGUI() {
        if (SceneManager.Instance.Playing) {
            if (Screen.lockCursor) {
                if (Event.current.type.Equals(EventType.Repaint)) {
                    RenderCursor();
                }
            }
        }
    }

    public static Vector3 LookDirection { get {
        return Get().lookDirection;
    } set {
        Get().lookDirection = value;
    } }

    /// <summary>
    /// The goal direction comes from the target, the pivot, or the kept lookDirection. Jump pitch
    /// is added about the camera's right axis, and then part of the angle toward the goal is
    /// applied.
    /// </summary>
    private void UpdateLook() {
        Transform camera = Camera.main.transform;

        if (lookTarget != null) {
            lookDirection = (lookTarget.position - camera.position).normalized;

        } else if (GetCursorMode() != CursorMode.Free && GetCursorMode() != CursorMode.Hidden ||
            lookDirection == Vector3.zero) {
            // && binds tighter than ||, so Fixed mode always follows the pivot, while Free and
            // Hidden follow it only while lookDirection is still zero.
            lookDirection = cursorDirection.forward;
        }
        Vector3 totalLookDirection = lookDirection;
        // For example, Value 0.5 with jumpAngleOffset 10 tilts the goal by 5 degrees.
        float jumpOffset = jumpInterpolator.Value * jumpAngleOffset;
        totalLookDirection = Quaternion.AngleAxis(jumpOffset, camera.transform.right) * totalLookDirection;

        float delta;
        Vector3 axis;
        DeltaRotation(camera.rotation, Quaternion.LookRotation(totalLookDirection)).ToAngleAxis(out delta, out axis);
        if (delta >= 0.01f) {
            // Any angle beyond 35 degrees is applied in full and only the rest is eased. With
            // delta 50, smoothing 0.9995 and deltaTime 0.016, the offset is 15 and the remaining
            // 35 shrinks to about 35 × 0.115 ≈ 4, so the camera turns about 19 degrees this frame.
            // A target removes the offset, and lookInstantly makes the factor 1, which closes the
            // whole angle. Angles under 0.01 degrees are applied unchanged.
            float offset = Mathf.Max(0, delta - 35);
            float smoothFactor = lookSmoothFactor;
            if (lookTarget != null) {
                offset = 0;
                smoothFactor = eventLookSmoothFactor;
                if (lookInstantly) {
                    smoothFactor = 1;
                }
            }
            delta -= offset;
            delta *= 1 - Mathf.Pow(1 - smoothFactor, Time.deltaTime);
            delta += offset;
        }
        Quaternion rotation = Quaternion.AngleAxis(delta, axis);
        // Only the x and y euler parts are added to the camera; the rotation's roll is dropped.
        Vector2 angles = rotation.eulerAngles;
        AddCameraEulerRotation(angles.x, angles.y);
        // Aims the pivot too, so the cursor ray matches the camera that was just turned.
        if (lookTarget != null && lookInstantly) {
            cursorDirection.LookAt(lookTarget);
        }
    }

    /// <summary>
    /// ResetWorldToCameraMatrix makes the following projections use the new rotation at once. In
    /// Free mode the pivot is re-aimed at the old screen point, so the cursor stays put on screen
    /// while the view turns.
    /// </summary>
    private void AddCameraEulerRotation(float x, float y) {
        // CURSOR: This runs with each frame. Screen update thing has to happen,
        // but that's for maintaining where the screen is if calculations lead
        // to a mismatch.
        Vector2 oldScreenPosition = CalculateCursorPosition();
        Vector3 angles = Camera.main.transform.localEulerAngles;
        angles.x += x;
        angles.y += y;
        Camera.main.transform.localEulerAngles = angles;
        Camera.main.ResetWorldToCameraMatrix();
        if (cursorMode == CursorMode.Free) {
            SetCursorPosition(oldScreenPosition);
        }
    }

    /// <summary>
    /// Projects the point one unit along the pivot's forward from the camera position; depth is
    /// dropped.
    /// </summary>
    private Vector2 CalculateCursorPosition() {
        Camera.main.ResetWorldToCameraMatrix();
        return Camera.main.WorldToScreenPoint(Camera.main.transform.position + cursorDirection.forward);
    }

    private static Vector2 ClampToScreen(Vector2 v) {
        return new Vector2(Mathf.Clamp(v.x, 0, Screen.width), Mathf.Clamp(v.y, 0, Screen.height));
    }

    /// <summary>
    /// The point is clamped to the screen and turned into a ray direction. That direction aims the
    /// body on the level plane (yaw) and the pivot fully. The camera's rotation is saved and
    /// restored, so it keeps its orientation if it sits under those transforms.
    /// </summary>
    private void SetCursorPosition(Vector2 newPosition) {
        // CURSOR: called only when needed.
        Camera.main.ResetWorldToCameraMatrix();
        newPosition = ClampToScreen(newPosition);
        Quaternion saveRotation = Camera.main.transform.rotation;
        Vector3 cursorPointTo = Camera.main.transform.position + Camera.main.ScreenPointToRay(newPosition).direction;
        transform.LookAt(new Vector3(cursorPointTo.x, transform.position.y, cursorPointTo.z));
        cursorDirection.LookAt(cursorPointTo);
        Camera.main.transform.rotation = saveRotation;
        Camera.main.ResetWorldToCameraMatrix();
    }

    /// <summary>
    /// Making the last and smoothed points equal leaves no trail on the next draw.
    /// </summary>
    private void SnapCursor() {
        // CURSOR: regular call.
        smoothedScreenCursor = CalculateCursorPosition();
        lastScreenCursor = smoothedScreenCursor;
    }

    /// <summary>
    /// Pitch goes on the pivot and yaw on the body. DeltaAngle maps 0–360 to -180–180 before
    /// clamping: 350 plus -20 gives 330, which is read as -30 and stays inside ±90. With debug mode
    /// on, the limit is ±89.9 instead.
    /// </summary>
    private void MoveCursorEuler(float x, float y) {
        // CURSOR: works odd, but it voids differences from when the camera
        // itself is moved from minute differences of loss of precision.
        Quaternion saveRotation = Camera.main.transform.rotation;
        Vector3 angles;
        float maxAngle = maxVerticalLookAngle;
        if (DebugMode.IsOn()) {
            maxAngle = 89.9f;
        }
        angles = cursorDirection.localEulerAngles;
        angles.x += x;
        angles.x = Mathf.Clamp(Mathf.DeltaAngle(0, angles.x), -maxAngle, maxAngle);
        cursorDirection.localEulerAngles = angles;
        angles = transform.localEulerAngles;
        angles.y += y;
        transform.localEulerAngles = angles;
        Camera.main.transform.rotation = saveRotation;
    }

    /// <summary>
    /// Hidden mode draws nothing but still advances lastScreenCursor. In Fixed mode, alpha is the
    /// smoothing speed divided by 10 and capped at 1, so a crosshair moving 5 pixels per second is
    /// drawn at half alpha and a still one vanishes.
    /// </summary>
    private void RenderCursor() {
        if (cursorMode != CursorMode.Hidden) {
            if (cursorMode == CursorMode.Fixed) {
                float alpha = Mathf.Min(1, smoothedScreenCursorVelocity.magnitude / 10);
                GUI.color = new Color(1, 1, 1, alpha);
            }
            // Hover types take precedence over the mode; otherwise Fixed uses exploreTextures, and
            // Free and Hidden use cursorTextures.
            AnimatedCursor cursorType;
            if (hoverType == HoverType.Button) {
                cursorType = hoverTextures;
            } else if (hoverType == HoverType.DragHorizontal) {
                cursorType = dragHorizontalTextures;
            } else if (hoverType == HoverType.DragVertical) {
                cursorType = dragVerticalTextures;
            } else if (cursorMode == CursorMode.Fixed) {
                cursorType = exploreTextures;
            } else {
                cursorType = cursorTextures;
            }
            // The frame is hoverTime × fps, held on the last frame: at 60 fps and 0.1 s of hover
            // it is frame 6, unless the list is shorter. Free mode always shows the last frame.
            // foreground must be non-empty, and background must be at least as long.
            int frame = Mathf.Min((int) (hoverTime * animationFps), cursorType.foreground.Count - 1);
            if (cursorMode == CursorMode.Free) {
                frame = cursorType.foreground.Count - 1;
            }
            RenderFrame(cursorType.background[frame]);
            RenderFrame(cursorType.foreground[frame]);
            GUI.color = Color.white;
        }
        lastScreenCursor = smoothedScreenCursor;
    }

    private void RenderFrame(Texture2D texture) {
        Vector2 delta = smoothedScreenCursor - lastScreenCursor;
        // One stamp is drawn per 4 pixels moved, with at least one: a 20-pixel move gives 5 stamps
        // at 20%, 40% … 100% of the way. Size is scaled to a 1080-pixel-high reference, so a
        // 32-pixel texture at scale 1 on a 720-pixel screen draws about 21 pixels wide.
        int steps = (int) Mathf.Max(1, delta.magnitude / 4);
        float size = cursorScale * texture.width * Screen.height / 1080f;
        for (int i = 0; i < steps; i++) {
            float f = (i + 1f) / steps;
            Vector2 step = lastScreenCursor + delta * f;
            // GUI y runs down from the top while screen y runs up, hence Screen.height - y.
            Rect rect = new Rect(step.x - size/2, Screen.height - step.y - size/2, size, size);
            GUI.DrawTexture(rect, texture);
        }
    }

    private void UpdateCursor() {
        // In Free mode the axes are added to the screen point as pixels. In Fixed mode a quarter
        // of them turn the pivot and body in degrees, with y negated unless the MouseInvertY
        // setting is nonzero. Hidden mode ignores input.
        Vector2 axes = InputManager.GetCursorAxes(cursorMode == CursorMode.Free, hoverType != HoverType.Normal);
        if (cursorMode == CursorMode.Free) {
            if ((axes != Vector2.zero)) {
                SetCursorPosition(CalculateCursorPosition() + axes);
            }
        } else if (cursorMode == CursorMode.Fixed) {
            bool inverted = Settings.Get("MouseInvertY").TargetValue != 0;
            MoveCursorEuler((inverted ? 1 : -1) * axes.y / 4, axes.x / 4);
        }
    }

    private void SendEvent(Collider target, CursorMode mode, string eventName) {
        // For example, "Enter" sends OnCursorEnter in Free mode and OnCrosshairEnter in other
        // modes; a receiver is optional.
        string type = mode == CursorMode.Free ? "Cursor" : "Crosshair";
        target.SendMessage("On" + type + eventName, SendMessageOptions.DontRequireReceiver);
    }

    private void UpdateRollover() {
        if (lockRolloverObject == null) {
            Vector2 mousePosition = CalculateCursorPosition();
            RaycastHit hit = new RaycastHit();
            if (SceneManager.Instance.Playing) {
                // Rays reach 600 units, or 2500 with debug mode on.
                float distance = 600;
                if (DebugMode.IsOn()) {
                    distance = 2500;
                }
                if (Hud.IsActive) {
                    // Only the Hologram layer on the HUD camera is hit. When that raycast is
                    // skipped or misses, the main camera's ray is cast into the world.
                    Physics.Raycast(Hud.HudCamera.ScreenPointToRay(mousePosition), out hit, distance, 1 << LayerMask.NameToLayer("Hologram"));
                }
                if (hit.collider == null) {
                    Physics.Raycast(Camera.main.ScreenPointToRay(mousePosition), out hit, distance);
                }
            }
            Collider hoverCollider = hit.collider;
            Ray myRay = Camera.main.ScreenPointToRay(mousePosition);
            Debug.DrawRay(myRay.origin, myRay.direction, Color.blue);
            if (hoverCollider) {
                Debug.DrawLine(Camera.main.transform.position, hit.point);
            }
            // A mode change alone also sends Exit under the old prefix and Enter under the new
            // one, even for the same collider.
            if (lastHover != hoverCollider || lastHoverMode != cursorMode) {
                if (lastHover != null) {
                    SendEvent(lastHover, lastHoverMode, "Exit");
                }
                if (hoverCollider != null) {
                    SendEvent(hoverCollider, cursorMode, "Enter");
                }
            }
            lastHover = hoverCollider;
            lastHoverMode = cursorMode;
        }
        // Presses and releases count only while the pointer is locked.
        if (Screen.lockCursor) {
            if (InputManager.GetButtonDown()) {
                lastDown = lastHover;
                lastDownMode = cursorMode;
                if (lastDown != null) {
                    SendEvent(lastDown, cursorMode, "Down");
                }
            }
            // A mode change forces the Up, so a held press does not outlive the mode it started
            // in.
            if (InputManager.GetButtonUp() || cursorMode != lastDownMode) {
                if (lastDown != null) {
                    SendEvent(lastDown, lastDownMode, "Up");
                    lastDown = null;
                }
            }
        }
    }

    /// <summary>
    /// Serializable so the Inspector can fill it; both lists are indexed by the same frame number.
    /// </summary>
    [System.SerializableAttribute]
    public class AnimatedCursor {
        public List<Texture2D> foreground;
        public List<Texture2D> background;
    }

    public enum HoverType {
        Normal, Button, DragHorizontal, DragVertical
    }

    /// <summary>
    /// Fixed turns the camera with the cursor pivot, Free moves the cursor over a still view, and
    /// Hidden takes no input and is not drawn.
    /// </summary>
    public enum CursorMode {
        Fixed, Free, Hidden
    }
}
