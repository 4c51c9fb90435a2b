// Job 7: interpolator logic, driven through real Interpolator coroutines as frames run.
using UnityEngine;
using Xunit;

namespace GameTests;
using Assert = Xunit.Assert;

/// <summary>
/// xUnit makes a new instance for every fact, so this constructor builds and activates the logic
/// again before each test.
/// </summary>
public class InterpolatorLogicTests : World
{
	public InterpolatorLogicTests()
	{
		Scene.BuildLogic();
		Scene.Activate();
	}

	[Fact]
	public void SwitchesInOrderOpenTheDoorAndLightTheNextGoal()
	{
		// One frame runs first so that every value starts from the scene's first update, not from
		// before it.
		Frames(1);
		Assert.Equal(0f, Scene.goalHighlight.Value);
		// The switches are moved to 1 in list order, three seconds apart; that accepted order
		// leaves the lamp at 1, and six more seconds bring the door and the goal highlight to 1.
		foreach (var s in Scene.switches) { s.MoveTo(1); Run(3f); }
		Assert.Equal(1f, Scene.lamp.Value);
		Run(6f);
		Assert.Equal(1f, Scene.door.Value);
		Assert.Equal(1f, Scene.goalHighlight.Value);
	}

	[Fact]
	public void SwitchesOutOfOrderAllGoBackAndTheDoorStaysShut()
	{
		Frames(1);
		// Moving switch 1 before switch 0 breaks the order. After the last switch settles, every
		// switch is back at 0, the door is shut and the lamp's target is 0.
		Scene.switches[1].MoveTo(1); Run(3f);
		Scene.switches[0].MoveTo(1); Run(3f);
		Scene.switches[2].MoveTo(1); Run(6f);
		foreach (var s in Scene.switches) Assert.Equal(0f, s.Value);
		Assert.Equal(0f, Scene.door.Value);
		Assert.Equal(0f, Scene.lamp.TargetValue);
	}

	[Fact]
	public void ASwitchDeactivatedMidMoveFinishesItOnceReactivatedAndMovesAgain()
	{
		Frames(1);
		var flip = Scene.switches[0];
		flip.MoveTo(1); Frames(3);
		// The switch is deactivated for one frame, three frames into its move. The asserts after
		// reactivation show the move still ends at 1 and a later MoveTo(0) still runs.
		flip.gameObject.SetActive(false); Frames(1);
		flip.gameObject.SetActive(true); Run(2f);
		Assert.Equal(1f, flip.Value);
		flip.MoveTo(0); Run(2f);
		Assert.Equal(0f, flip.Value);
	}

	[Fact]
	public void RangeFollowsTheDialInAndOut()
	{
		Run(1f);
		// One second in, the dial is between 0.4 and 0.6 and dialInRange targets 1. After 1.5 s
		// more the dial is at 1 and the target falls to 0.
		Assert.InRange(Scene.dial.Value, 0.4f, 0.6f);
		Assert.Equal(1f, Scene.dialInRange.TargetValue);
		Run(1.5f);
		Assert.Equal(1f, Scene.dial.Value);
		Assert.Equal(0f, Scene.dialInRange.TargetValue);
	}

	[Fact]
	public void LeverSnapsToTheNearestStepWhenReleased()
	{
		Frames(1);
		// While leverMoving is 1, a lever at 0.3 gives leverSteps a target of 1. Once it drops to
		// 0 the lever settles at 0.25, so step 1 sits at 0.25, the step nearest 0.3.
		Scene.leverMoving.WarpTo(1);
		Scene.lever.MoveTo(0.3f);
		Run(3f);
		Assert.Equal(1f, Scene.leverSteps.TargetValue);
		Scene.leverMoving.WarpTo(0);
		Run(3f);
		Assert.Equal(0.25f, Scene.lever.Value, 3);
	}
}
