/*
 * Wraps a pooled GamePdComponent for a SynthNode. Initialize pushes rolloff, pan, gain and the
 * node index to it, Update keeps it at this object's position, and OnDestroy hands it back to the
 * synth pool.
 */
using UnityEngine;

public class SynthInstrument : MonoBehaviour {
	[HideInInspector]
	public SynthNode node;
	
	public float gain = 1.0f;
	public SynthRolloff rolloff = new SynthRolloff(SynthRolloff.rolloffTypes.Cos, 20.0f);
	public float panAmount = 1.0f;
	
	private bool muted;
	
	private GamePdComponent component;
	
	private float fadeTime = 2.5f;
	
	public GamePdComponent GetComponent() {
		return component;
	}
	
	public void SetMuted(bool muted) {
		// Stored so that a later Initialize also starts at zero gain.
		this.muted = muted;
		if (component) {
			component.SendComponentMessage("set-gain", "list", muted ? 0 : gain, 50);
		}
	}
	
	public void Initialize(GamePdComponent component) {
		this.component = component;
		// Transform tracking is only needed when panning or distance rolloff applies.
		component.UseTransform(panAmount > 0 || rolloff.maxDistance > 0);
		component.SnapTransform();
		
		rolloff.SendRolloff(component);
		component.SendComponentMessage("set-pan-amount", "float", panAmount);
		
		component.SendComponentMessage("set-gain", "list", muted ? 0 : gain, fadeTime);
		
		component.SendComponentMessage ("set-node", "float", node.GetIndex());
	}
	
	private void Update() {
		if (component) {
			component.transform.position = this.transform.position;
		}
	}
	
	private void OnDestroy() {
		if (component) {
			component.Loadbang();
			SampleManager.Get().SynthPool.Return(component);
			component = null;
		}
	}
}
