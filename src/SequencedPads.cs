using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays through the sequencer rows, playing for button-sequencer notes.
/// </summary>
public class SequencedPads : MonoBehaviour
{
	public bool playOnStart;
	public bool resetOnPlay;
	public bool useNodeActivation;
	public int tempoDivisor = 1;
	public bool playOnBeam = true;
	
	// The sequencer voices to activate.
	public SequencedPadVoices voices;
	
	// A list of notes to add to the given sequencer steps.
	public List<int> notes;

	// State information used to populate the sequencer.
	public SequencerState buttonStateGrid;
	
	// The sequencer object created for this SynthNode.
	private PureDataSequencer sequencer;
	
	// Indicates that the state has changed and the sequencer must be changed accordingly.
	private bool sequencerStateChanged = false;
	
	void OnNetworkConnected()
	{
		Assert.NonNull(buttonStateGrid, "missing button state grid");
		
		// Configure and play sequencer.
		sequencer = gameObject.AddComponent<PureDataSequencer>();
		sequencer.Initialize(GetComponent<SynthNode>());
		sequencer.StepCount = buttonStateGrid.StepCount;
		sequencer.SetTempoDivisor(tempoDivisor);
		sequencer.UseBeamActivation(playOnBeam);
		sequencer.ResetOnPlay(resetOnPlay);
		sequencer.UseNodeActivation(useNodeActivation);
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
		
		sequencerStateChanged = true;
	}
	
	void Update()
	{
		// Update the sequencer if the button states have changed.
		if (sequencerStateChanged)
		{
			// The voices component must already have run OnNetworkConnected, or this returns null.
			GamePdComponent voiceGraph = voices.GetGamePdComponent();
			
			sequencer.Clear();
			
			for (int step = 0; step < sequencer.StepCount; step++)
			{
				// Each step sends prepare, then one play per active row, then flush. The order
				// brackets the notes of one step so they are handled as a chord.
				sequencer.AddMessage(step, voiceGraph.ComponentMessage("prepare", "bang"));
				
				for (int i = 0; i < notes.Count; i++)
				{
					if (step < buttonStateGrid.StepCount && i < buttonStateGrid.RowCount && buttonStateGrid.GetState(step, i) != 0)
					{
						// notes[i] is the pitch for row i. There is only one note per row, so any
						// nonzero state plays the same pitch.
						sequencer.AddMessage(step, voiceGraph.ComponentMessage("play", "float", notes[i]));
					}
				}
				
				sequencer.AddMessage(step, voiceGraph.ComponentMessage("flush", "bang"));
			}
			
			sequencerStateChanged = false;
		}
	}
}
