using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays through the sequencer rows, adjusting the outputs of a Synthesizer.
/// </summary>
public class SequencedRedirection : MonoBehaviour
{
	public bool playOnStart;
	public int tempoDivisor = 1;
	public bool playOnBeam = true;
	
	// State information used to populate the sequencer.
	public SequencerState buttonStateGrid;
	
	// Represents the SynthNodes to which this sequencer may redirect.
	// Make sure this is the same length as the buttonStateGrid has rows.
	public List<SynthNode> outputs = new List<SynthNode>();
	
	// The sequencer object created for this SynthNode.
	private PureDataSequencer sequencer;
	
	// Indicates that the state has changed and the sequencer must be changed accordingly.
	private bool sequencerStateChanged = false;

	void OnNetworkConnected()
	{
		// Each grid row maps to one output node by index, so the counts must match.
		Assert.Condition(outputs.Count == buttonStateGrid.RowCount, "wrong number of outputs for this sequencer");
		
		SynthNode node = GetComponent<SynthNode>();
		
		// Configure and play sequencer.
		sequencer = gameObject.AddComponent<PureDataSequencer>();
		sequencer.Initialize(node);
		sequencer.StepCount = buttonStateGrid.StepCount;
		sequencer.SetTempoDivisor(tempoDivisor);
		sequencer.UseBeamActivation(playOnBeam);
		sequencer.StepChanged += delegate(PureDataSequencer _, int step) {
			buttonStateGrid.OnStepChanged(step);
		};
		
		sequencerStateChanged = true;
		
		// Set up listener for changes in the state grid.
		buttonStateGrid.StateChanged += delegate(SequencerState grid, int step, int row) {
			sequencerStateChanged = true;
		};

		// This type of component really needs to be active.
		node.SetActive(true);
		
		if (playOnStart)
		{
			sequencer.Play();
		}
	}
	
	void Update()
	{
		// Update the sequencer if the buttonStateGrid has changed.
		if (sequencerStateChanged)
		{
			sequencer.Clear();
			// Steps are iterated inside rows here. Message order within a step follows row order.
			for (int lineIndex = 0; lineIndex < buttonStateGrid.RowCount; lineIndex++)
			{
				int outputIndex = outputs[lineIndex].GetIndex();
				for (int stepIndex = 0; stepIndex < buttonStateGrid.StepCount; stepIndex++)
				{
					// Every cell sends an explicit on or off for its output, so turning a button
					// off also clears that route.
					sequencer.AddNodeOutputMessage(stepIndex, outputIndex, buttonStateGrid.GetState(stepIndex, lineIndex) != 0);
				}
			}
			
			sequencerStateChanged = false;
		}
	}
}
