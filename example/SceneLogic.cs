// The scene's settings, input, effects and a small puzzle of interpolator logic: three switches that must be
// turned on in order (CheckedOrderInterpolation) to open a door, a lamp lit by any switch (CombinedInterpolation),
// a dial's range (RangeInterpolation), a snapped lever (SnappedInterpolation) and a goal that waits on the door.
// The player touches it on a wall left of its way (the player part's floor): the switches at (-4..-2, 1.7, 12) are
// clicked with the crosshair, GoalDone above the middle one (-3, 2.7, 12) too, and the lever below it (-3, 0.7, 12) is
// dragged sideways with the Interact button held (Mouse X).
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public static partial class Scene
{
	public static Interpolator[] switches;
	public static Interpolator door, lamp, dial, dialInRange, lever, leverSteps, leverMoving, goalDone, goalHighlight;

	public static void BuildLogic()
	{
		var settings = Add<Settings>(Node("Settings"));
		Value("VSync", settings.transform, i => i.initialValue = 1);
		Value("Gamma", settings.transform, i => i.initialValue = 0.5f);
		Value("Antialiasing", settings.transform, i => i.initialValue = 1);
		Value("UnlockAll", settings.transform);
		Value("HighLatency", settings.transform);
		Value("MouseSensitivity", settings.transform, i => i.initialValue = 0.5f);
		Add<InputManager>(Node("InputManager"));
		Add<EffectsManager>(Node("EffectsManager"), e => { e.fadeMaterial = new Material(Shader.Find("Fade")); e.whiteMaterial = new Material(Shader.Find("White")); });

		var puzzle = Node("Puzzle").transform;
		switches = new[] { Value("Switch1", puzzle), Value("Switch2", puzzle), Value("Switch3", puzzle) };
		door = Value("Door", puzzle, i => i.time = 1f);
		Add<CheckedOrderInterpolation>(puzzle.gameObject, c => { c.inputs.AddRange(switches); c.successInterpolators.Add(door); });
		lamp = Value("Lamp", puzzle);
		Add<CombinedInterpolation>(Node("LampLogic", puzzle), c => { c.inputs.AddRange(switches); c.outputs.Add(lamp); c.combinationType = CombinedInterpolation.CombinationType.Max; });
		dial = Value("Dial", puzzle, i => { i.linear = true; i.time = 2f; i.playOnStart = true; });
		dialInRange = Value("DialInRange", puzzle);
		Add<RangeInterpolation>(Node("DialRange", puzzle), r => { r.input = dial; r.inRange = dialInRange; r.min = 0.4f; r.max = 0.6f; });
		lever = Value("Lever", puzzle);
		leverMoving = Value("LeverMoving", puzzle);
		leverSteps = Value("LeverSteps", puzzle);
		Add<SnappedInterpolation>(Node("LeverSnap", puzzle), s => { s.source = lever; s.sourceChanging = leverMoving; s.targets.Add(leverSteps); s.steps = 5; });
		goalDone = Value("GoalDone", puzzle);
		goalHighlight = Value("GoalHighlight", puzzle);
		var doorGoal = Add<Goal>(Node("DoorGoal", puzzle), g => { g.satisfied = door; });
		Add<Goal>(Node("FinalGoal", puzzle), g => { g.dependencies.Add(doorGoal); g.satisfied = goalDone; g.highlight.Add(goalHighlight); });
		var panel = new Vector3(0.8f, 0.8f, 0.2f);
		for (int s = 0; s < 3; s++) Touch(switches[s], new Vector3(s - 4, 1.7f, 12), false, panel);
		Touch(goalDone, new Vector3(-3, 2.7f, 12), false, panel);
		Touch(lever, new Vector3(-3, 0.7f, 12), true, panel).GetComponent<SlideInterpolation>().isSlidingInterpolators.Add(leverMoving);

		// The puzzle's achievement, kept once the door's goal is satisfied.
		Achieve(door, SteamManager.Achievement.EL1);
	}

	static void LogicStatus(List<string> parts)
	{
		parts.Add(string.Format(CultureInfo.InvariantCulture, "switches {0:0.0} {1:0.0} {2:0.0}, lamp {3:0.00}, door {4:0.00}, dial {5:0.00} in range {6:0.0}, goal highlight {7:0.0}, lever {8:0.00} step {9:0}",
			switches[0].Value, switches[1].Value, switches[2].Value, lamp.Value, door.Value, dial.Value, dialInRange.Value, goalHighlight.Value, lever.Value, leverSteps.Value));
	}
}
