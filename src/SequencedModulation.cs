using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays through the sequencer rows, modulating the components of a Synthesizer.
/// </summary>
public class SequencedModulation : MonoBehaviour
{
	public bool playOnStart;
	public bool resetOnPlay;
	public bool useNodeActivation;
	public bool updateLate;
	public int tempoDivisor = 1;
	public bool playOnBeam = true;
	
	// State information used to populate the sequencer.
	public SequencerState buttonStateGrid;
	
	// A list of notes to apply to the SynthNode at any given step.
	// The notes should be in groups of a fixed length.
	// The group's length is one less than the number of states in buttonStateGrid.
	// There must be at least as many notes in this list as there are entries in the grid.
	// The last note in each group is an "off" state.
	// For example, if you wanted to modulate three parameters with three "normal"
	// parameters (not an "off" state), your notes would be an array of 12 values,
	// with each group of four referring to a different parameter.
	public bool sustain = true;
	public List<SynthParams> notes = new List<SynthParams>();
	
	// This is applied to the node when the sequencer is deactivated, if sustain is false.
	private SynthParams silence = new SynthParams(0, SynthParams.WaveShape.Any, -10, 0);
	
	// The sequencer object created for this SynthNode.
	private PureDataSequencer sequencer;
	
	// Indicates that the state has changed and the sequencer must be changed accordingly.
	private bool sequencerStateChanged = false;
	
	/// <summary>
	/// The sequencer is built here rather than in Awake. GetSequencer returns null until this has
	/// run.
	/// </summary>
	void OnNetworkConnected()
	{
		Assert.NonNull(buttonStateGrid, "missing button state grid");
		
		// Configure and play sequencer.
		sequencer = gameObject.AddComponent<PureDataSequencer>();
		sequencer.Initialize(GetComponent<SynthNode>());
		sequencer.StepCount = buttonStateGrid.StepCount;
		sequencer.SetTempoDivisor(tempoDivisor);
		sequencer.UseBeamActivation(playOnBeam);
		sequencer.UseNodeActivation(useNodeActivation);
		sequencer.ResetOnPlay(resetOnPlay);
		sequencer.SetUpdateLate(updateLate);
		sequencer.StepChanged += delegate(PureDataSequencer _, int step) {
			buttonStateGrid.OnStepChanged(step);
		};
		
		// Set up listener for changes in the state grid.
		buttonStateGrid.StateChanged += delegate(SequencerState grid, int step, int row) {
			sequencerStateChanged = true;
		};
		
		if (playOnStart)
		{
			sequencer.Play();
		}
		
		// This forces the first Update to fill the sequencer from the current grid before any
		// button is pressed.
		sequencerStateChanged = true;
	}
	
	void Update()
	{
		// Update the sequencer if the button states have changed.
		if (sequencerStateChanged)
		{
			// The whole pattern is rebuilt from scratch on any change, so Clear must come before
			// the messages are added again.
			sequencer.Clear();
			
			for (int step = 0; step < sequencer.StepCount; step++)
			{
				List<int> activeRows = new List<int>();
				for (int i = 0; i < notes.Count; i++)
				{
					// State 0 means the button is off. Rows past the grid's RowCount or steps past
					// its StepCount are skipped, so a notes list longer than the grid is
					// tolerated.
					if (step < buttonStateGrid.StepCount && i < buttonStateGrid.RowCount && buttonStateGrid.GetState(step, i) != 0)
					{
						// Each row owns a block of StateCount - 1 notes and state s picks entry s
						// - 1 of it. With StateCount 5, row 2 in state 3 reads notes[2 * 4 + 2] =
						// notes[10].
						int noteIndex = i * (buttonStateGrid.StateCount - 1) + buttonStateGrid.GetState(step, i) - 1;
						sequencer.AddNodeModulationMessage(step, notes[noteIndex]);
						sequencer.AddNodeTriggerMessage(step);
						activeRows.Add(i);
					}
				}

				// With sustain off, a step with no active rows sends the silence parameters so the
				// last note does not keep sounding.
				if (activeRows.Count == 0 && !sustain)
				{
					sequencer.AddNodeModulationMessage(step, silence);
				}
				
				// The verifier is handed the list of active rows for every step, including an
				// empty list, so it sees rests as well as notes.
				if (verifier != null)
				{
					sequencer.AddMessage(step, verifier.NoteMessage(step, activeRows));
				}
			}
			
			sequencerStateChanged = false;
		}
	}
	
	public SequenceVerifier verifier;
	
	public PureDataSequencer GetSequencer()
	{
		return sequencer;
	}
}
