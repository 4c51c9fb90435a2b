using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// An Interpolator eases from one value to another over time.
/// </summary>
public class Interpolator : SavableComponent
{
    /// <summary>
    /// Called only when the value changes.
    /// </summary>
    public delegate void InterpolationEventHandler(Interpolator s);
    public event InterpolationEventHandler ValueChanged;
    /// <summary>
    /// Called only when the target value changes.
    /// </summary>
    public event InterpolationEventHandler TargetChanged;
    /// <summary>
    /// Called when movement to a new value begins
    /// </summary>
    public event InterpolationEventHandler Started;
    /// <summary>
    /// Called when movement to a value ends.
    /// </summary>
    public event InterpolationEventHandler Stopped;
    /// <summary>
    /// Called when the length changes.
    /// </summary>
    public event InterpolationEventHandler LengthChanged;

    /// <summary>
    /// When true, Value and TargetValue are reported modulo Length, while the raw values keep
    /// counting past it.
    /// </summary>
    public bool wrap;

    /// <summary>
    /// Upper limit of the range of target values. Value and TargetValue vary from 0 to length.
    /// </summary>
    public float Length 
    { 
        get
        {
            return length;
        }
        set
        {
            // Length is used as a divisor in NormalizedValue and in the stop tolerance, so zero is
            // rejected.
            Assert.Condition(value != 0, "can't set interpolator length to 0");
            if (length != value)
            {
                length = value;
                // only if not at 0
                if (current != 0 && ValueChanged != null)
                {
                    ValueChanged(this);
                }
                if (LengthChanged != null)
                {
                    LengthChanged(this);
                }
                OnSaveNeeded();
            }
        }
    }

    /// <summary>
    /// Value between 0 and 1.
    /// </summary>
    public float NormalizedValue
    { 
        get 
        {
            return Value / length;
        }
    }

    public float Value
    {
        get
        {
            if (wrap)
            {
                return Mathf.Repeat(current, length);
            }
            else
            {
                return current;
            }
        }
    }

    public float RawValue
    {
        get
        {
            return current;
        }
    }

    public float TargetValue
    {
        get
        {
            if (wrap)
            {
                return Mathf.Repeat(targetValue, length);
            }
            else
            {
                return targetValue;
            }
        }
    }

    public float RawTargetValue
    {
        get
        {
            return targetValue;
        }
    }

    public float NormalizedTargetValue
    { 
        get 
        {
            return TargetValue / length;
        }
    }

    /// <summary>
    /// False if not moving.
    /// </summary>
    public bool IsMoving
    {
        get
        {
            return smoothing;
        }
    }

    public bool oneShot;

    /// <summary>
    /// Use linear interpolation rather than slow-out slow-in.
    /// </summary>
    public bool linear;

    /// <summary>
    /// Moving time.
    /// </summary>
    public float time = 0.25f;

    /// <summary>
    /// Move at most this fast.
    /// </summary>
    public float maxSpeed;

    /// <summary>
    /// How long it takes to move downwards. If false, we use "time" for both directions.
    /// </summary>
    public bool differentDownwardsTime;

    /// <summary>
    /// Moving downwards time
    /// </summary>
    public float downwardsTime;

    public bool playOnStart;

    public bool useFixedUpdate;

    public float initialValue = 0f;

    private float length = 1f;

    private float current = 0f;

    private float velocity = 0f;

    private float targetValue = 0f;

    private bool smoothing = false;

    /// <summary>
    /// Move smoothly to a new value.
    /// </summary>
    public void MoveTo(float newValue)
    {        
        // A one-shot interpolator only ever moves upwards; a request below the current target is
        // dropped with no event.
        if (oneShot && newValue < targetValue)
        {
            return;
        }

        if (targetValue != newValue)
        {
            targetValue = newValue;
            // Clear any velocity that points away from the new target, so SmoothDamp does not
            // first overshoot backwards.
            if ((velocity > 0) != (targetValue > current))
            {
                velocity = 0;
            }
            if (TargetChanged != null)
            {
                TargetChanged(this);
            }
            // Only one smoothing coroutine runs at a time; the running one picks up the new
            // targetValue on its next frame.
            if (!smoothing)
            {
                StartCoroutine(DoSmoothing());
            }
            OnSaveNeeded();
        }
    }

    /// <summary>
    /// Immediately move to a new value.
    /// </summary>
    public void WarpTo(float newValue)
    {
        // Compare before assigning, because the events below depend on what actually changed.
        bool valueChanged = (current != newValue);
        bool targetValueChanged = (targetValue != newValue);
        // Stopped is raised only when no coroutine is running; a running coroutine notices current
        // == targetValue, exits its loop and raises Stopped itself.
        bool movedToTarget = (!smoothing && valueChanged);

        current = newValue;
        targetValue = newValue;
        velocity = 0;

        if (valueChanged && ValueChanged != null)
        {
            ValueChanged(this);
        }
        if (targetValueChanged)
        {
            if (TargetChanged != null)
            {
                TargetChanged(this);
            }

            OnSaveNeeded();
        }
        if (movedToTarget && Stopped != null)
        {
            Stopped(this);
        }
    }

    private void Awake()
    {
        if (initialValue != 0)
        {
            // Skipped when initialValue is 0 because the fields already start at 0, so no events
            // or save are triggered.
            WarpTo(initialValue);
        }
        if (playOnStart)
        {
            // playOnStart always aims for 1, whatever Length is.
            MoveTo(1);
        }
    }

    /// <summary>
    /// Deactivation stops the smoothing coroutine; reactivation resumes an unfinished move.
    /// </summary>
    private void OnDisable()
    {
        smoothing = false;
    }

    private void OnEnable()
    {
        if (!smoothing)
        {
            StartCoroutine(DoSmoothing());
        }
    }

    /// <summary>
    /// Do actual smooth interpolation over time (coroutine).
    /// </summary>
    private IEnumerator DoSmoothing()
    {
        // Nothing to do, so neither Started nor Stopped is raised.
        if (targetValue == current)
        {
            yield break;
        }

        smoothing = true;

        if (Started != null)
        {
            Started(this);
        }

        // The stop tolerance shrinks as Length grows, e.g. 0.001 for Length 1 and 0.0001 for
        // Length 10.
        while (Mathf.Abs(targetValue - current) > 0.001 / Length)
        {
            // wait one frame
            if (useFixedUpdate)
            {
                yield return new WaitForFixedUpdate();
            }
            else
            {
                yield return null;
            }

            float interpolationTime;
            // Upward moves always use time; downwardsTime is used only when moving down with
            // differentDownwardsTime set.
            if (targetValue > current || !differentDownwardsTime)
            {
                interpolationTime = time;
            }
            else
            {
                interpolationTime = downwardsTime;
            }

            if (linear)
            {
                // Covers 1 unit per interpolationTime seconds, e.g. with time 0.25 a move from 0
                // to 2 takes 0.5 s.
                current = Mathf.MoveTowards(current, targetValue, Time.deltaTime / interpolationTime);
            }
            else
            {
                // make sure we start moving
                float absVelocity = Mathf.Abs(velocity);
                const float velocityBonus = 10;
                // Minimum speed is a tenth of the linear rate, e.g. 0.4 units/s for time 0.25, so
                // SmoothDamp does not crawl at the start.
                float minVelocity = (1.0f / interpolationTime) / velocityBonus;
                if (absVelocity < minVelocity)
                {
                    velocity = (targetValue > current) ? minVelocity : -minVelocity;
                }

                // A maxSpeed of 0 or less means no limit.
                current = Mathf.SmoothDamp(current, targetValue, ref velocity, interpolationTime, maxSpeed > 0 ? maxSpeed : float.PositiveInfinity);
            }
            
            if (ValueChanged != null)
            {
                ValueChanged(this);
            }
        }

        // Snap exactly onto the target so the small remaining error inside the tolerance is never
        // reported.
        current = targetValue;
        velocity = 0;

        if (ValueChanged != null)
        {
            ValueChanged(this);
        }

        smoothing = false;

        if (Stopped != null) {
            Stopped(this);
        }
    }

    public override void SaveLoad(Serializer serializer)
    {
        // Only the target is saved; loading warps straight to it instead of resuming the motion.
        float copyTargetValue = targetValue;
        serializer.DoVariable(
            "value", ref copyTargetValue
            );
        if (serializer.IsLoading())
        {
            WarpTo(copyTargetValue);
        }
    }
}
