/*
 * Instantiates a button prefab under the parent and wires its named child interpolators to events:
 * seek presses, loop length while sliding, and the final loop length on release. Play, Stop and
 * Queue drive the play interpolator. While queued, it bounces between 0 and 1 each time it stops,
 * until Play or Stop clears the flag. DisplayLoop moves the three loop indicators.
 */
using UnityEngine;

class SequencerPlaybackButton {
    public delegate void ButtonHandler(SequencerPlaybackButton button);
    public event ButtonHandler SeekButtonPressed;
    public event ButtonHandler LoopLengthChanged;
    public event ButtonHandler LoopLengthFinalized;

    Interpolator playInterpolator;
    Interpolator loopLengthInterpolator;
    Interpolator loopStartIndicator;
    Interpolator loopMiddleIndicator;
    Interpolator loopEndIndicator;
    bool queued;

    public SequencerPlaybackButton(GameObject prefab, Transform parent, Vector3 position) {
        var transform = ((GameObject)GameObject.Instantiate(prefab)).transform;
        transform.parent = parent;
        transform.localPosition = position;
        transform.localRotation = Quaternion.identity;
        transform.localScale = Vector3.one;

        // The prefab must contain these child names. If one is missing, Find returns null and the
        // GetComponent call on it throws.
        playInterpolator = transform.Find("PlayInterpolator").GetComponent<Interpolator>();
        playInterpolator.Stopped += QueuePingPong;

        var seekInterpolator = transform.Find("SeekInterpolator").GetComponent<Interpolator>();
        // Acts as a momentary button: settling at 1 sends it back to 0 and raises
        // SeekButtonPressed once.
        seekInterpolator.Stopped += (interpolator) => {
            if(interpolator.Value == 1) {
                interpolator.MoveTo(0);
                if(SeekButtonPressed != null) {
                    SeekButtonPressed(this);
                }
            }
        };

        loopLengthInterpolator = transform.Find("LoopLengthInterpolator").GetComponent<Interpolator>();
        loopLengthInterpolator.Length = 7;
        loopLengthInterpolator.TargetChanged += (a) => {
            if(LoopLengthChanged != null) {
                LoopLengthChanged(this);
            }
        };
        
        var loopLengthIsSlidingInterpolator = transform.Find("LoopLengthIsSlidingInterpolator").GetComponent<Interpolator>();
        // Starting a slide (target 1) also raises LoopLengthChanged. Releasing (target 0) raises
        // LoopLengthFinalized.
        loopLengthIsSlidingInterpolator.TargetChanged += (interpolator) => {
            if(interpolator.TargetValue == 1 && LoopLengthChanged != null) {
                LoopLengthChanged(this);
            }
            if(interpolator.TargetValue == 0 && LoopLengthFinalized != null) {
                LoopLengthFinalized(this);
            }
        };
        
        loopStartIndicator = transform.Find("LoopStartIndicator").GetComponent<Interpolator>();
        loopMiddleIndicator = transform.Find("LoopMiddleIndicator").GetComponent<Interpolator>();
        loopEndIndicator = transform.Find("LoopEndIndicator").GetComponent<Interpolator>();
    }



    public int LoopLength {
        get {
            // The target is offset by one, so a target of 0 reports a length of 1.
            return (int)loopLengthInterpolator.TargetValue + 1;
        }
    }

    public void DisplayLoop(bool first, bool middle, bool last) {
        loopStartIndicator.MoveTo(first ? 1 : 0);
        loopMiddleIndicator.MoveTo(middle ? 1 : 0);
        loopEndIndicator.MoveTo(last ? 1 : 0);
    }

    public void Play() {
        queued = false;
        playInterpolator.MoveTo(1);
    }

    public void Stop() {
        queued = false;
        playInterpolator.MoveTo(0);
    }

    /// <summary>
    /// Starts the bounce only once. Later Queue calls while queued do nothing, because Stopped
    /// drives each further bounce.
    /// </summary>
    public void Queue() {
        if(!queued) {
            queued = true;
            QueuePingPong(playInterpolator);
        }
    }



    /// <summary>
    /// Reverses direction each time the interpolator stops. Once Play or Stop clears queued, a
    /// Stopped event leaves the value where it is.
    /// </summary>
    void QueuePingPong(Interpolator interpolator) {
        if(queued) {
            if(interpolator.Value == 1) {
                interpolator.MoveTo(0);
            } else {
                interpolator.MoveTo(1);
            }
        }
    }
}
