using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Component that can change the SequencerState used by one or more SequencerButtonGrid components and one or more
/// SequencerStateInput components.
/// </summary>
public class SequencerButtonGridSwitcher : MonoBehaviour
{
	/// <summary>
	/// The SequencerButtonGrid to update.
	/// </summary>
	public SequencerButtonGrid buttonGrid;
	
	/// <summary>
	/// The SequencerStateInput to update. This and the SequencerButtonGrid can both be assigned.
	/// </summary>
	public SequencerStateInput sequencerStateInput;
	
	/// <summary>
	/// An interpolator to use to select the row grids.
	/// </summary>
	public Interpolator instrumentInterpolator;
	
	/// <summary>
	/// A list of interpolators that change grids according to the above value.
	/// </summary>
	public List<Interpolator> patternInterpolators;
	
	/// <summary>
	/// A list of all possible row grid sets. Each set of sequencer states will be one section to display
	/// depending on the instrumentInterpolator state and the corresponding patternInterpolator state.
	/// </summary>
	public List<InstrumentPatternSet> instrumentPatternSets;
	
	/// <summary>
	/// A class representing a set of step patterns to display and switch between.
	/// </summary>
	[System.Serializable]
	public class InstrumentPatternSet
	{
		/// <summary>
		/// A list of step patterns to display at once.
		/// </summary>
		public List<SequencerState> patterns;
	}
	
	void Awake()
	{
		// Assign a callback to the instrumentInterpolator if provided.
		if (instrumentInterpolator != null)
		{
			// Instrument stops run from 0 to the number of sets minus 1.
			instrumentInterpolator.Length = instrumentPatternSets.Count - 1;
			instrumentInterpolator.ValueChanged += delegate(Interpolator a) {
				Refresh();
			};
		}
		
		// Assign a callback to each patternInterpolator that will update the grid.
		if (patternInterpolators != null)
		{
			foreach (Interpolator interpolator in patternInterpolators)
			{
				// Every pattern interpolator takes its length from the first set, so all sets are
				// expected to hold the same number of patterns.
				interpolator.Length = instrumentPatternSets[0].patterns.Count - 1;
				interpolator.ValueChanged += delegate(Interpolator a) {
					Refresh();
				};
			}
		}
	}
	
	private void Refresh() {
		int instrument = 0;
		if (instrumentInterpolator != null)
		{
			instrument = Mathf.RoundToInt(instrumentInterpolator.Value);
		}
		
		int pattern = 0;
		if (patternInterpolators != null)
		{
			// Each instrument has its own pattern interpolator, picked by instrument index. The
			// list needs at least as many entries as there are instrument sets.
			pattern = Mathf.RoundToInt(patternInterpolators[instrument].Value);
		}
		
		// Every pattern must match the size of the grid the button grid was built for, or
		// SetSequencerState asserts.
		SequencerState sequencerState = instrumentPatternSets[instrument].patterns[pattern];
		if (buttonGrid != null)
		{
			buttonGrid.SetSequencerState(sequencerState);
		}
		
		if (sequencerStateInput != null)
		{
			sequencerStateInput.SetSequencerState(sequencerState);
		}
	}
}
