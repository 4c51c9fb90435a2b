/*
 * Keeps HUD state as a singleton, renders the HUD camera into a screen-sized texture, and toggles
 * the HUD from the alternate button. IsActive reads the interpolator's target, and Awake's handler
 * reacts to target changes by setting cursor mode and notifying ActivationChanged subscribers. In
 * Update, a short press pops the top menu, or closes the HUD when no menu is open. A long press or
 * drag only restores the cursor.
 */
using UnityEngine;
using System.Collections.Generic;

public class Hud : MonoBehaviour
{
    public Camera mainCamera;
    public Camera hudCamera;
    public Interpolator hudActiveInterpolator;
    public Material foregroundMaterial;

    /// <summary>
    /// The handlers sit in a plain list, so adding the same handler twice calls it twice, and
    /// remove drops only one copy.
    /// </summary>
    private List<ActivationChangedHandler> activationChangedHandlers = new List<ActivationChangedHandler>();
    public event ActivationChangedHandler ActivationChanged
    {
        add { activationChangedHandlers.Add(value); }
        remove { activationChangedHandlers.Remove(value); }
    }
    public static Hud Instance { get; private set; }

    public static float Opacity
    {
        get
        {
            // Squaring the value eases opacity in; for example, 0.5 gives 0.25.
            float val = Instance.hudActiveInterpolator.Value;
            return val*val;
        }
    }

    public static bool IsActive
    {
        get
        {
            return Instance.hudActiveInterpolator.TargetValue != 0.0f;
        }
        set
        {
            // Activation happens only while a scene is playing, but deactivation is always
            // allowed.
            if (SceneManager.Instance.Playing || !value)
                Instance.hudActiveInterpolator.MoveTo(value ? 1 : 0);
        }
    }

    public static Camera HudCamera
	{
	    get
	    {
	        return Instance.hudCamera;
	    }
	}

    public static RenderTexture HudTexture
    {
        get;
        private set;
    }

    void Awake()
    {
        Instance = this;
        // This runs when the target changes, not when the motion ends, so the cursor and
        // subscribers switch at the start of the transition.
        hudActiveInterpolator.TargetChanged += _ =>
        {
            if (IsActive)
                Cursor.SetCursorMode(Cursor.CursorMode.Free);
            else
                Cursor.SetCursorMode(Cursor.CursorMode.Fixed);

            foreach (var h in activationChangedHandlers)
                h(this);
        };
    }

    void OnPreCull()
    {
        hudCamera.transparencySortMode = TransparencySortMode.Orthographic;
        // Initialize HudTexture if necessary
        if (HudTexture == null)
        {
            // The texture is created lazily before the first cull, at screen size with a 32-bit
            // depth buffer.
            HudTexture = new RenderTexture(
                Screen.width, Screen.height, 32,
                RenderTextureFormat.ARGB32);
            hudCamera.targetTexture = HudTexture;
        }

        // Re-initialize HudTexture if necessary
        if (hudCamera.targetTexture == null)
            hudCamera.targetTexture = HudTexture;
        // On a resize, the same RenderTexture object is released and resized in place, so
        // HudTexture keeps its reference.
        if (HudTexture.width != Screen.width || HudTexture.height != Screen.height)
        {
            HudTexture.Release();
            HudTexture.width = Screen.width;
            HudTexture.height = Screen.height;
            hudCamera.rect = hudCamera.rect; // Force hudCamera to recalc pixelRect
            hudCamera.ResetProjectionMatrix();
        }
    }

    /// <summary>
    /// -1 means no press is being tracked. The press that activates the HUD comes through the
    /// inactive branch, so its release is ignored.
    /// </summary>
    double timeButtonHeld = -1;
    Vector2 oldCursorPos;
    float cursorMovement;
    void Update()
    {
        if (!IsActive)
        {
            if (InputManager.GetAlternateButtonDown())
                hudActiveInterpolator.MoveTo(1);
        }
        else
        {
            if (InputManager.GetAlternateButtonDown())
            {
                timeButtonHeld = 0;
                oldCursorPos = Cursor.CursorPosition;
                cursorMovement = 0;
                // With no menu open, the cursor is held fixed while the button is down.
                if (MenuManager.StackEmpty)
                {
                    Cursor.SetCursorMode(Cursor.CursorMode.Fixed);
                }
            }
            else if (InputManager.GetAlternateButton())
            {
                if (timeButtonHeld >= 0)
                {
                    timeButtonHeld += Time.deltaTime;
                    cursorMovement += InputManager.GetCursorAxes(false).magnitude;
                }
            }
            else if (InputManager.GetAlternateButtonUp())
            {
                if (timeButtonHeld >= 0)
                {
                    // On release, a free cursor is restored to where it was when the press began.
                    if (Cursor.GetCursorMode() != Cursor.CursorMode.Free)
                    {
                        Cursor.SetCursorMode(Cursor.CursorMode.Free);
                        Cursor.CursorPosition = oldCursorPos;
                    }

                    // For example, a 0.1 s press with 12 units of movement counts as a tap. A 0.3
                    // s hold, or 40 units of movement, does not.
                    if (timeButtonHeld < 0.25f && cursorMovement < 30)
                    {
                        if (!MenuManager.StackEmpty)
                            MenuManager.PopMenu();
                        else
                            hudActiveInterpolator.MoveTo(0);
                    }
                }
                timeButtonHeld = -1;
            }
        }
    }

    public delegate void ActivationChangedHandler(Hud hud);
}
