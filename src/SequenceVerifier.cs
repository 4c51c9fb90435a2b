// A check of a sequencer's pattern against a target tune: each step is compared as the pattern is rebuilt, and the step's message tells Pd whether it matches.
using System.Collections.Generic;
using UnityEngine;

public class SequenceVerifier : MonoBehaviour {
	/// <summary>
	/// The row that must be the only one on at each step, or -1 for a rest.
	/// </summary>
	public List<int> targetRows = new List<int>();
	public string receiver = "sequence-verifier";

	/// <summary>
	/// The message is a list of the step and 1 or 0 for a match.
	/// </summary>
	public GamePd.Message NoteMessage(int step, List<int> activeRows) {
		bool match = step < targetRows.Count && (targetRows[step] < 0 ? activeRows.Count == 0 : activeRows.Count == 1 && activeRows[0] == targetRows[step]);
		return new GamePd.Message(receiver, "list", step, match ? 1 : 0);
	}
}
