/*
 * Draws a transport row of displayedSteps buttons, shifted by the step scroll interpolator, that
 * seek or set a loop on every listed modulation and sample sequencer. The first modulation
 * sequencer supplies the step count and the playing step for display. A seek marks queuedStep
 * until playback reaches that step. The loop range stays visible as the full sequence until a
 * button changes it.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Class that controls a playback bar to represent a transport for step sequencers.
/// </summary>
public class SequencerPlaybackBar : MonoBehaviour
{
	public GameObject buttonPrefab;
	public List<SequencedModulation> sequencers;
	public List<SequencedSamples> loopSequencers;
	public Interpolator stepScrollInterpolator;
	public int displayedSteps = 8;
	public Vector3 stepDelta = new Vector3(0.8f, 0, 0);
	private List<SequencerPlaybackButton> buttons;
	/// <summary>
	/// A value of -1 means no step is queued or playing.
	/// </summary>
	private int queuedStep = -1, playingStep = -1;
	/// <summary>
	/// loopEnd is exclusive; it is set to the first sequencer's StepCount once initialization is
	/// done.
	/// </summary>
	private int loopStart = 0, loopEnd = 100;
	
	private int ScrollOffset()
	{
		if (stepScrollInterpolator != null)
		{
			return Mathf.RoundToInt(stepScrollInterpolator.Value);
		}
		else return 0;
	}
	
	void Start()
	{
		// Create the buttons.
		buttons = new List<SequencerPlaybackButton>();
		for (int button = 0; button < displayedSteps; button++)
		{
			Vector3 position = (button - (displayedSteps - 1) / 2f) * stepDelta;
			SequencerPlaybackButton newButton = new SequencerPlaybackButton(buttonPrefab, transform, position);
			buttons.Add(newButton);
			// This is a per-iteration copy, so each delegate keeps its own button index.
			int buttonStep = button;
			newButton.SeekButtonPressed += delegate(SequencerPlaybackButton s) {
				int step = ScrollOffset() + buttonStep;
				queuedStep = step;
				loopStart = 0;
				// A seek resets the loop range to the full sequence.
				loopEnd = sequencers[0].GetSequencer().StepCount;
				foreach (SequencedModulation sequencer in sequencers)
				{
					sequencer.GetSequencer().SeekTo(step);
				}
				foreach (SequencedSamples sequencer in loopSequencers)
				{
					sequencer.GetSequencer().SeekTo(step);
				}
				Refresh();
			};
			
			newButton.LoopLengthChanged += delegate(SequencerPlaybackButton s) {
				loopStart = buttonStep + ScrollOffset();
				// For example, button 2 at scroll offset 4 with LoopLength 3 gives steps 6 to 9,
				// capped at StepCount.
				loopEnd = Mathf.Min(loopStart + newButton.LoopLength, sequencers[0].GetSequencer().StepCount);
				Refresh();
			};
			
			// The sequencers only receive the loop when it is finalized; while the length changes,
			// only the display updates.
			newButton.LoopLengthFinalized += delegate(SequencerPlaybackButton s) {
				foreach (SequencedModulation sequencer in sequencers)
				{
					sequencer.GetSequencer().SetLoop(loopStart, loopEnd);
				}
				foreach (SequencedSamples sequencer in loopSequencers)
				{
					sequencer.GetSequencer().SetLoop(loopStart, loopEnd);
				}
				queuedStep = loopStart;
				Refresh();
			};
		}
		
		SceneManager.Instance.InitializationDone += delegate() {
			loopEnd = sequencers[0].GetSequencer().StepCount;
			
			sequencers[0].GetSequencer().StepChanged += delegate(PureDataSequencer s, int step) {
				playingStep = step;
				// The queued highlight ends once playback arrives at the sought step.
				if (playingStep == queuedStep)
				{
					queuedStep = -1;
				}
				Refresh();
			};
			
			if (stepScrollInterpolator != null) {
				stepScrollInterpolator.ValueChanged += delegate(Interpolator a) {
					Refresh();
				};
			}
			
			Refresh();
		};
	}
	
	private void Refresh()
	{
		for (int i = 0; i < buttons.Count; i++)
		{
			int step = i + ScrollOffset();
			// A queued step shows in preference to the playing step.
			if (step == queuedStep) buttons[i].Queue();
			else if (step == playingStep) buttons[i].Play();
			else buttons[i].Stop();
			
			// A loop covering the whole sequence is drawn with no loop markers.
			if (loopStart == 0 && loopEnd == sequencers[0].GetSequencer().StepCount)
			{
				buttons[i].DisplayLoop(false, false, false);
			}
			else
			{
				// With loopStart 6 and loopEnd 9, step 6 is marked as the start, steps 6 to 8 as
				// inside, and step 8 as the end.
				buttons[i].DisplayLoop(step == loopStart, step >= loopStart && step < loopEnd, step == loopEnd - 1);
			}
		}
	}
}
