/*
 * Builds a step sequence that plays samples according to a SequencerState grid. Each grid row gets
 * its own voice, and a cell's nonzero state picks samples[state - 1]. Two proximity checks run
 * side by side: one creates and destroys the per-row voices as the player nears or leaves, and the
 * other loads and unloads the samples at the SampleManager buffer distances. Grid edits only set a
 * flag. Update rebuilds the sequencer messages through RefreshSequencer, and only while voices
 * exist.
 */
using System.Collections.Generic;
using UnityEngine;
 
 /// <summary>
 /// Component for playing through SequencerState rows and playing a sound for every row.
 /// </summary>
 public class SequencedSamples : MonoBehaviour
 {
	// State information used to populate the sequencer.
	public SequencerState buttonStateGrid;
	public List<Sample> samples = new List<Sample>();
	public bool resetOnPlay;
	public int tempoDivisor = 1;
	
	private PureDataSequencer sequencer;
	private bool sequencerStateChanged = false;
	private List<SampledSoundVoice> voices = new List<SampledSoundVoice>();

	 void OnNetworkConnected()
	 {
	 	// Find loudest sample in list.
	 	float range = 0;
	 	foreach (Sample s in samples)
	 	{
	 		range = Mathf.Max(range, s.outputParams.rolloff.maxDistance);
	 	}
	 	
		// Load voices when the player comes into range.
		PlayerProximityCheck proximity = gameObject.AddComponent<PlayerProximityCheck>();
		// The voice radius sits 5 to 6 units past the largest rolloff maxDistance, so a largest
		// maxDistance of 20 gives inner 25 and outer 26; a zero range keeps both radii at zero.
		proximity.innerRadius = range == 0 ? 0 : range + 5;
		proximity.outerRadius = range == 0 ? 0 : range + 6;
		proximity.EnteredRange += delegate(PlayerProximityCheck v) {
			for (int which = 0; which < buttonStateGrid.RowCount; which++)
			{
				// RefreshSequencer reads voices by row index, so the list is filled with one voice
				// per grid row.
				voices.Add(gameObject.AddComponent<SampledSoundVoice>());
				voices[which].Initialize(true);
				voices[which].SetTarget(transform);
			}
			RefreshSequencer();
		};
		
		proximity.LeftRange += delegate(PlayerProximityCheck v) {
			foreach (SampledSoundVoice voice in voices)
			{
				Destroy(voice);
			}
			voices.Clear();
			// With the list cleared, RefreshSequencer adds no messages, which leaves the sequencer
			// empty while the player is away.
			RefreshSequencer();
		};
		
		foreach (Sample s in samples)
		{
			Assert.Condition(s.mono, "SequencedSamples doesn't support stereo sounds");
			SampleManager.Get().PrepareSample(s);
		}
		
		// Load samples when the player comes into range.
		proximity = gameObject.AddComponent<PlayerProximityCheck>();
		proximity.innerRadius = range == 0 ? 0 : range + SampleManager.LoadingInnerBuffer;
		proximity.outerRadius = range == 0 ? 0 : range + SampleManager.LoadingOuterBuffer;
		proximity.EnteredRange += delegate(PlayerProximityCheck v) {
			foreach (Sample s in samples)
			{
				SampleManager.Get().LoadSample(s);
			}
		};
		
		proximity.LeftRange += delegate(PlayerProximityCheck v) {
			foreach (Sample s in samples)
			{
				SampleManager.Get().UnloadSample(s);
			}
		};
		
		// Configure and play sequencer.
		sequencer = gameObject.AddComponent<PureDataSequencer>();
		// No SynthNode is passed; every message added below comes from the voices' PlayMessage
		// callbacks.
		sequencer.Initialize(null);
		sequencer.StepCount = buttonStateGrid.StepCount;
		sequencer.SetTempoDivisor(tempoDivisor);
		sequencer.ResetOnPlay(resetOnPlay);
		sequencer.StepChanged += delegate(PureDataSequencer s, int step) {
			buttonStateGrid.OnStepChanged(step);
		};
		
		// Set up listener for changes in the state grid.
		buttonStateGrid.StateChanged += delegate(SequencerState grid, int step, int row) {
			sequencerStateChanged = true;
		};
		
		// Unlike the other sequenced components, this one plays at once; there is no playOnStart
		// switch.
		sequencer.Play();
		sequencerStateChanged = true;
	}
	
	public PureDataSequencer GetSequencer()
	{
		return sequencer;
	}
	
	private void RefreshSequencer()
	{
		sequencer.Clear();
		
		if (voices != null && voices.Count > 0)
		{
			for (int step = 0; step < buttonStateGrid.StepCount; step++)
			{
				for (int which = 0; which < buttonStateGrid.RowCount; which++)
				{
					// The state is a 1-based index into samples and 0 means silent; for example,
					// state 2 plays samples[1] on this row's voice.
					int sample = buttonStateGrid.GetState(step, which);
					if (sample != 0)
					{
						voices[which].PlayMessage(
							delegate(GamePd.Message m) {
								sequencer.AddMessage(step, m);
							},
							samples[sample - 1]);
					}
				}
			}
		}
		
		sequencerStateChanged = false;
	}
	
	void Update()
	{
		// Update the sequencer if the button states have changed.
		if (sequencerStateChanged && voices.Count > 0)
		{
			RefreshSequencer();
		}
	}
}
