/*
 * Fades, dims and scales a group of child renderers and switches their colliders, based on HUD
 * activity and attached interpolators. Interpolator and HUD events call Refresh, which derives
 * Showing and Clickable. A change in Showing starts CalculateFade, which steps fade toward 0 or 1
 * and reapplies color and scale each frame. Each hologram uses its own material copy, so color
 * changes never touch the shared asset. Colliders are enabled only while both Showing and
 * Clickable hold.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Hologram : MonoBehaviour
{
    public Interpolator clickableInterpolator, hoverInterpolator;
    public Material hologramMaterial;
    /// <summary>
    /// Per-instance clone of hologramMaterial, assigned to the tracked renderers and destroyed in
    /// OnDestroy.
    /// </summary>
    Material instanceMaterial;

    [HideInInspector]
    public List<Interpolator> showingInterpolators = new List<Interpolator>();

    /// <summary>
    /// Only renderers and colliders that were enabled at Start are tracked, so ones disabled in the
    /// scene are never switched on.
    /// </summary>
    List<Renderer> renderers = new List<Renderer>();
    List<Collider> colliders = new List<Collider>();

    bool _showing = true; bool Showing
    {
        get
        {
            return _showing;
        }
        set
        {
            // Acting only on a real change avoids restarting the fade. If a fade is already
            // running, it rereads Showing every frame instead.
            if (value != _showing)
            {
                _showing = value;
                foreach (var co in colliders)
                    if (co != null)
                        co.enabled = _showing && Clickable;
                if (!calculatingFade)
                    StartCoroutine(CalculateFade());
            }
        }
    }

    bool _clickable = true; bool Clickable
    {
        get
        {
            return _clickable;
        }
        set
        {
            if (value != _clickable)
            {
                _clickable = value;

                foreach (var co in colliders)
                    if (co != null)
                        co.enabled = Showing && _clickable;
            }
        }
    }

    void Awake()
    {
        // The authored scale is captured in Awake so RefreshScale always scales relative to it
        // rather than compounding.
        initialScale = transform.localScale;
    }
    
    void Start ()
    {
        if (hologramMaterial != null)
            instanceMaterial = Instantiate(hologramMaterial) as Material;

        // Every descendant is moved onto the Hologram layer, including objects without renderers
        // or colliders.
        var layer = LayerMask.NameToLayer("Hologram");
        var transforms = GetComponentsInChildren<Transform>();
        foreach (var t in transforms)
            t.gameObject.layer = layer;

        foreach (var interpolator in showingInterpolators)
            interpolator.ValueChanged += OnInterpolatorChange;
        if (clickableInterpolator != null)
            clickableInterpolator.ValueChanged += OnInterpolatorChange;
        if (hoverInterpolator != null)
            hoverInterpolator.ValueChanged += OnInterpolatorChange;

        // Relies on Hud.Instance, which Hud sets in its own Awake.
        Hud.Instance.ActivationChanged += OnHudActivationChanged;

        foreach (var r in GetComponentsInChildren<Renderer>())
            if (r.enabled)
            {
                renderers.Add(r);
                if (instanceMaterial != null)
                    r.sharedMaterial = instanceMaterial;
            }

        foreach (var co in GetComponentsInChildren<Collider>())
            if (co.enabled)
                colliders.Add(co);

        // Holding the flag stops the Showing setter from starting a fade coroutine during the
        // first Refresh; the fade starts where Showing is.
        calculatingFade = true;
        Refresh();
        fade = Showing ? 1 : 0;
        RefreshColor();
        RefreshScale();
        calculatingFade = false;
    }

    void OnDestroy()
    {
        foreach (var interpolator in showingInterpolators)
            interpolator.ValueChanged -= OnInterpolatorChange;
        if (clickableInterpolator != null)
            clickableInterpolator.ValueChanged -= OnInterpolatorChange;
        if (hoverInterpolator != null)
            hoverInterpolator.ValueChanged -= OnInterpolatorChange;
        Hud.Instance.ActivationChanged -= OnHudActivationChanged;
        if (instanceMaterial != null)
            Destroy(instanceMaterial);
    }

    void OnHudActivationChanged(Hud hud)
    {
        Refresh();
    }

    void OnInterpolatorChange(Interpolator i)
    {
        Refresh();
    }

    /// <summary>
    /// showing requires the HUD's target to be active and every showing interpolator to be at value
    /// 1 or more. A single interpolator still moving (e.g. 0.99) hides the hologram.
    /// </summary>
    void Refresh()
    {
        var showing = Hud.IsActive;
        foreach (var i in showingInterpolators)
            if (i.Value < 1.0f)
                showing = false;

        // Clickable needs the interpolator to reach exactly 1.0. With no interpolator the hologram
        // is always clickable.
        var clickable = clickableInterpolator == null || clickableInterpolator.Value == 1.0f;

        Showing = showing;
        Clickable = clickable;
        RefreshColor();
    }

    void RefreshColor()
    {
        if (instanceMaterial != null)
        {
            float mult = 0f;

            // mult is the clickable value plus the hover value, each 0 to 1, giving 0 to 2. It is
            // then remapped to 0.3 to 1.7.
            mult += clickableInterpolator != null ? (clickableInterpolator.Value)
                : Clickable ? 1 : 0;
            mult += hoverInterpolator != null ? (hoverInterpolator.Value)
                : 0;
            
            mult = mult * 0.7f + 0.3f;
            
            var c = hologramMaterial.color;

            // Below 1 the base color is darkened: clickable 0 and hover 0 give 0.3, which is 30%
            // brightness. At 1 or above, 2 - mult blends toward white: clickable 1 and hover 1
            // give 1.7, so mult becomes 0.3 and each channel moves 70% toward white.
            if (mult < 1f)
            {
                c = new Color(c.r * mult, c.g * mult, c.b * mult, c.a);
            }
            else
            {
                mult = 2f - mult;
                c = new Color(1f - (1f - c.r) * mult, 1f - (1f - c.g) * mult, 1f - (1f - c.b) * mult, c.a);
            }

            // Cubing fade makes the color drop off fast; fade 0.5 multiplies color and alpha by
            // 0.125.
            instanceMaterial.color = (c * fade * fade * fade);
        }
        // Renderers are hidden only when fade is exactly 0, which CalculateFade's snap guarantees
        // at the end of a fade-out.
        foreach (var r in renderers)
            r.enabled = (fade != 0.0f);
    }

    void RefreshScale()
    {
        // Scale runs from 75% at fade 0 to 100% at fade 1; for example, fade 0.5 gives 0.8125.
        float mult = 0.75f + 0.25f * fade * fade;

        transform.localScale = new Vector3(
            initialScale.x * mult,
            initialScale.y * mult,
            initialScale.z * mult);
    }

    Vector3 initialScale;
    float fade;
    IEnumerator CalculateFade()
    {
        // Returns at once if another fade is already running, since that one follows Showing
        // changes itself.
        if (calculatingFade)
            yield break;
        calculatingFade = true;
        // A random delay of up to 0.15 s staggers holograms so a group does not fade in lockstep.
        yield return new WaitForSeconds(Random.value * 0.15f);
        float target = Showing ? 1 : 0;
        while (fade != target)
        {
            // A step of deltaTime / 0.1 makes a full 0-to-1 fade take about 0.1 seconds.
            fade = Mathf.MoveTowards(fade, target, Time.deltaTime / 0.1f);
            // Snapping within 1/512 guarantees the loop ends and fade lands on exactly 0 or 1.
            if (Mathf.Abs(fade - target) < 1 / 512f)
                fade = target;
            RefreshColor();
            RefreshScale();
            yield return null;
            // The target is reread after each frame, so reversing Showing mid-fade turns the same
            // coroutine around.
            target = Showing ? 1 : 0;
        }
        calculatingFade = false;
    }

    bool calculatingFade;
}
