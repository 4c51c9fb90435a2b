// The game's check of a sequencer's pattern against a target tune: each step is compared as the pattern is rebuilt, and the step's message tells Pd whether it matches.
using System.Collections.Generic;
using UnityEngine;

public class SequenceVerifier : MonoBehaviour {
	/// <summary>
	/// The row that must be the only one on at each step, or -1 for a rest.
	/// </summary>
	public List<int> targetRows = new List<int>();
	/// <summary>
	/// Moved to 1 while every target step matches, else to 0.
	/// </summary>
	public Interpolator solvedInterpolator;
	public string receiver = "sequence-verifier";

	private List<bool> matches = new List<bool>();

	/// <summary>
	/// The steps come in order on each rebuild, so the pattern is judged at the last target step.
	/// The message is a list of the step and 1 or 0 for a match.
	/// </summary>
	public GamePd.Message NoteMessage(int step, List<int> activeRows) {
		bool match = step < targetRows.Count && (targetRows[step] < 0 ? activeRows.Count == 0 : activeRows.Count == 1 && activeRows[0] == targetRows[step]);
		while (matches.Count <= step) {
			matches.Add(false);
		}
		matches[step] = match;
		if (step == targetRows.Count - 1 && solvedInterpolator != null) {
			solvedInterpolator.MoveTo(matches.GetRange(0, targetRows.Count).TrueForAll(m => m) ? 1 : 0);
		}
		return new GamePd.Message(receiver, "list", step, match ? 1 : 0);
	}
}
