/*
 * Lets an XY pad paint a sequencer grid. Once the scene is initialized, it sizes the pad to the
 * step count and the number of visible rows. Each LateUpdate maps the pad target to a cell,
 * skipping hidden rows. A press picks the paint value as the opposite of the first cell touched,
 * and holding writes that value to every cell the pad passes.
 */
using UnityEngine;

public class SequencerStateInput : MonoBehaviour {
	public XYPadInterpolation xYPad;
	public SequencerState sequencerState;
	public SequencerButtonGrid gridForHiddenRows;
	Interpolator pressInterpolator;
	Interpolator xInterpolator;
	Interpolator yInterpolator;
	bool isPainting;
	bool wasPainting;
	int paintValue;
	bool initialized;
	
	public void SetSequencerState(SequencerState s) {
		// The pad was sized once at initialization, so only a grid of the same size may replace
		// the current one.
		Assert.Condition(
			sequencerState.StepCount == s.StepCount &&
			sequencerState.RowCount == s.RowCount &&
			sequencerState.StateCount == s.StateCount,
			"new and old grids should be the same size"
		);
		sequencerState = s;
	}

	void Start() {
		SceneManager.Instance.InitializationDone += () => {
			pressInterpolator = xYPad.pressInterpolators[0];
			xInterpolator = xYPad.xInterpolators[0];
			yInterpolator = xYPad.yInterpolators[0];
			xYPad.XSteps = sequencerState.StepCount;
			xYPad.YSteps = CalculateRows();
			pressInterpolator.TargetChanged += (a) => {
				isPainting = pressInterpolator.TargetValue != 0;
			};
			initialized = true;
		};
	}

	/// <summary>
	/// Subtracts every hidden flag, including any at an index beyond RowCount.
	/// </summary>
	int CalculateRows() {
		int ret = sequencerState.RowCount;
		foreach(bool hidden in gridForHiddenRows.hiddenRows) {
			if(hidden) {
				ret--;
			}
		}
		return ret;
	}

	/// <summary>
	/// i counts visible rows and y counts real rows. With hidden [true, false, true, false] and i
	/// 1, y passes row 0, uses up i at row 1, passes row 2, and stops at row 3.
	/// </summary>
	void SequencerStateCell(out int x, out int y) {
		x = Mathf.RoundToInt(xInterpolator.TargetValue);
		y = 0;
		int i = 0;
		// A single-row pad always maps to the first visible row.
		if(xYPad.YSteps > 1) {
			i = Mathf.RoundToInt(yInterpolator.TargetValue);
		}
		while(i > 0 || (gridForHiddenRows.hiddenRows.Count > y && gridForHiddenRows.hiddenRows[y])) {
			if(!(gridForHiddenRows.hiddenRows.Count > y && gridForHiddenRows.hiddenRows[y])) {
				i--;
			}
			y++;
		}
	}
	
	void LateUpdate() {
		if(!initialized) {
			return;
		}
		int x, y;
		SequencerStateCell(out x, out y);
		if(isPainting && !wasPainting) {
			// Decided only on the first frame of a press, so one drag paints or erases
			// consistently.
			paintValue = sequencerState.GetState(x, y) == 0 ? 1 : 0;
		}
		wasPainting = isPainting;

		if(isPainting) {
			sequencerState.SetState(x, y, paintValue);
		}
	}
}
