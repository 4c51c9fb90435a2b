/*
 * Base for sound tracks: MasterTrackStart adds a GamePdComponent, creates an "ambient-track~"
 * instance on channelNumber, and sends the starting gain and reverb gain. Subclasses must call
 * MasterTrackStart before Play or any other message, because component is null until then.
 */
using UnityEngine;

public abstract class AmbientTrack : MonoBehaviour {
    public int channelNumber = 3;
    public float masterGain = 0.3f;
    public float reverbGain = 0.3f;
    
    [System.NonSerialized]
    protected GamePdComponent component;
    [HideInInspector]
    protected bool walking;
    [HideInInspector]
    protected FractCharacterController playerMovement;

    public void Play() {
        component.SendComponentMessage("play", "bang");
    }

    protected void MasterTrackStart(string trackName) {
        component = gameObject.AddComponent<GamePdComponent>();
        playerMovement = GetComponent<FractCharacterController>();
        component.Create("ambient-track~", channelNumber, trackName);
        // The 10 after each gain fills the same slot that SynthWorld's setters use for rampTime.
        component.SendComponentMessage("set-gain", "list", masterGain, 10);
        component.SendComponentMessage("set-reverb-gain", "list", reverbGain, 10);
    }

    protected void MasterTrackUpdate() {}
}
