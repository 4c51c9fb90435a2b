/*
 * Full-screen post effect. On first render it builds a material from crtShader; then each frame it
 * sets grid, cursor, fog, fade, HUD and setting values on the material and blits the source
 * through it, or copies the frame unchanged when there is no material. FixedUpdate makes the grid
 * drift and smooths the cursor point the grid centres on. Start links the antialiasing effects to
 * the Antialiasing setting.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ScreenEffect : MonoBehaviour
{
    /// <summary>
    /// All of these are switched on or off together by ApplyAntialiasing.
    /// </summary>
    public List<AntialiasingAsPostEffect> antialiasingEffects = new List<AntialiasingAsPostEffect>();
    public Shader crtShader;
    public float gridSize = 180.0f;
    public float smoothing = 1.0f;
    public float edgeMaskSmoothing = 0.5f;
    public float jitterAmount = 0.2f;
    public float jitterTime = 1.0f;
    /// <summary>
    /// Each curve is evaluated at Hud.Opacity from 0 to 1. The defaults rise from 0.1 to 0.2 here;
    /// background falls from 1.0 to 0.6 and phosphor rises from 0.4 to 0.8.
    /// </summary>
    public AnimationCurve barrelAmount = new AnimationCurve(new Keyframe(0.0f, 0.1f), new Keyframe(1.0f, 0.2f));
    public AnimationCurve backgroundAmount = new AnimationCurve(new Keyframe(0.0f, 1.0f), new Keyframe(1.0f, 0.6f));
    public AnimationCurve phosphorAmount = new AnimationCurve(new Keyframe(0.0f, 0.4f), new Keyframe(1.0f, 0.8f));
    public Texture2D loadingTexture;

    private Material crtMaterial;
    /// <summary>
    /// (-1, -1) means no position yet; the first FixedUpdate sets it to the screen centre.
    /// </summary>
    private Vector2 cursorPos = new Vector2(-1.0f, -1.0f);
    private Vector3 gridOffset;
    private Vector3 gridOffsetVelocity;

    /// <summary>
    /// Lazily creates the material on first render; when unsupported it disables the component, and
    /// that frame is copied through unchanged.
    /// </summary>
    void Init()
    {
        if (!crtMaterial)
        {
            if (!SystemInfo.supportsImageEffects || !SystemInfo.supportsRenderTextures)
            {
                Debug.Log("Image effects not supported");
                enabled = false;
            }

            if (crtShader.isSupported)
            {
                Debug.Log("Screen effect shader supported");
                crtMaterial = new Material(crtShader);
                crtMaterial.SetTexture("_LoadingTex", loadingTexture);
            }
            else
            {
                Debug.LogError("Screen effect shader not supported");
                enabled = false;
            }

            // we use depth textures directly, so enable them. more here http://unity3d.com/support/documentation/Manual/Camera%20Depth%20Texture.html
            Camera.main.depthTextureMode |= DepthTextureMode.Depth;
        }
    }

    void Start()
    {
        // The setting is re-applied each time its interpolator raises Stopped.
        Settings.Get("Antialiasing").Stopped += (delegate(Interpolator obj)
        {
            ApplyAntialiasing();
        });
        ApplyAntialiasing();
    }

    void ApplyAntialiasing()
    {
        foreach (AntialiasingAsPostEffect effect in antialiasingEffects)
        {
            // Any target value other than 0 turns the effects on.
            effect.enabled = (Settings.Get("Antialiasing").TargetValue != 0.0f);
        }
    }

    void FixedUpdate()
    {
        // The target is a new random point within jitterAmount each fixed step, so the offset
        // wanders in x and y, with z staying 0; jitterTime sets how slowly it follows.
        gridOffset = Vector3.SmoothDamp(gridOffset, UnityEngine.Random.insideUnitCircle * jitterAmount, ref gridOffsetVelocity, jitterTime);

        // smooth the cursor position that the grid is centered on, starting from the screen center
        if (cursorPos.x < 0.0f)
        {
            // Integer division, so 1920x1080 gives (960, 540).
            cursorPos = new Vector2(Screen.width / 2, Screen.height / 2);
        }
        else
        {
            // The weight kept on the old position is 0.15^dt, so 15% of the gap remains after one
            // second whatever the step rate. With dt = 0.02 the weight is about 0.963, moving
            // about 3.7% toward the cursor per step.
            cursorPos = Vector2.Lerp(Cursor.SmoothedCursorPosition, cursorPos, Mathf.Pow(0.15f, Time.deltaTime));
        }
    }

    void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        Init();
        if (!crtMaterial)
        {
            Graphics.Blit(source, destination);
            return;
        }

        // Screens shorter than 1080 pixels shrink the grid and taller ones don't enlarge it. At
        // 720 the factor is 0.667, so 180 becomes 120 vertically and about 213 horizontally at
        // 16:9.
        float sizeFactor = Mathf.Min((float)Screen.height / 1080, 1);
        crtMaterial.SetVector("gridSize", sizeFactor * gridSize * new Vector2((float)Screen.width / Screen.height, 1));
        // Maps the cursor pixel into 0.05..0.95 as x / width × 0.9 + 0.05, so a centred cursor
        // gives 0.5, then adds the jitter offset.
        crtMaterial.SetVector("gridCenter", new Vector2(cursorPos.x / Screen.width * 0.9f - 0.45f + 0.5f, cursorPos.y / Screen.height * 0.9f - 0.45f + 0.5f) + (Vector2)gridOffset);

        // The vertical field of view in radians; the horizontal one is taken as aspect times
        // vertical.
        float fovRadians = Mathf.Deg2Rad * camera.fieldOfView;
        crtMaterial.SetVector("fov", new Vector2(camera.aspect * fovRadians, fovRadians));

        // fog color
        crtMaterial.SetVector("fogColor", Weather.FogColor);

        float fade = SceneManager.Instance.fadeInterpolator.Value;
        // Non-zero only during a loading scene change, growing as fade falls toward 0.
        float loadingPowFade = (SceneManager.IsSceneChangeForLoading ? 1 - fade : 0);
        float playerFade = Player.GetFadeAmount();

        // Cubing makes the fade steep: at fade 0.5 these amounts drop to 12.5%.
        crtMaterial.SetFloat("backgroundAmount", backgroundAmount.Evaluate(Hud.Opacity) * fade * fade * fade);
        crtMaterial.SetFloat("phosphorAmount", phosphorAmount.Evaluate(Hud.Opacity) * fade * fade * fade);
        // Fourth power: at fade 0.5 this is (0.5)^4 = 0.0625.
        crtMaterial.SetFloat("loadingAmount", loadingPowFade * loadingPowFade * loadingPowFade * loadingPowFade);
        crtMaterial.SetFloat("noiseAmount", 1.0f - fade*fade);
        // Noise uses the larger of the scene-fade and player-fade terms; with fade 1 and
        // playerFade 0.3 it is 0.7.
        crtMaterial.SetFloat("noiseAmount", Mathf.Max((1.0f - fade*fade), (1.0f - playerFade)));

        const float seedRepeat = 5007.23f;
        // Time wraps every 5007.23 seconds and is scaled to 0..1.
        crtMaterial.SetFloat("seed", Mathf.Repeat(Time.time, seedRepeat) / seedRepeat);
        crtMaterial.SetFloat("smoothing", smoothing);
        crtMaterial.SetFloat("edgeMaskAmount", Hud.Opacity);
        crtMaterial.SetFloat("edgeMaskSmoothing", edgeMaskSmoothing);
        crtMaterial.SetFloat("barrelAmount", barrelAmount.Evaluate(Hud.Opacity));
        // A setting of 0.5 gives gamma 1.0; higher settings lower the value.
        crtMaterial.SetFloat("gamma", 1.5f - Settings.Get("Gamma").Value);
        crtMaterial.SetTexture("_HoloTex", Hud.HudTexture);

        Graphics.Blit(source, destination, crtMaterial);
    }
}
