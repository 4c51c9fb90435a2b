using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A grid of step sequencer buttons that can display a portion of a SequencerState (or all of it).
/// </summary>
public class SequencerButtonGrid : MonoBehaviour
{
	/// <summary>
	/// The prefab object for step sequencer buttons.
	/// New objects of this type will be instantiated to fill this grid.
	/// </summary>
	public GameObject buttonPrefab;
	
	/// <summary>
	/// The prefab object for row indicator lights.
	/// New objects of this type will be instantiated along the X axis to.
	/// indicate a currently-playing step.
	/// </summary>
	public GameObject indicatorPrefab;
	
	/// <summary>
	/// The SequencerState to populate the buttons from. This can be changed at runtime to
	/// control which grid is being displayed right now.
	/// </summary>
	public SequencerState buttonStateGrid;
	
	/// <summary>
	/// A list of Interpolators that move to make steps available when previous steps are disabled.
	/// </summary>
	public List<Interpolator> stepsLeftInterpolators;
	
	/// <summary>
	/// The number of steps in the grid. Set to zero to show all steps in the grid.
	/// </summary>
	public int displayedSteps;
	
	/// <summary>
	/// The number of rows in the grid. Set to zero to show all rows in the grid.
	/// </summary>
	public int displayedRows;
	
	/// <summary>
	/// An interpolator that will move to let the user see a different set of steps.
	/// </summary>
	public Interpolator stepScrollInterpolator;
	
	/// <summary>
	/// An interpolator that will switch between rows to move to let the user see a
	/// different set of rows.
	/// </summary>
	public Interpolator rowScrollInterpolator;
	
	/// <summary>
	/// A list of rows to hide from view, in order of row.
	/// This can be used to hide certain rows in a SequencerState from display.
	/// Since hiding a row changes which button is at what position, this class must be
	/// in charge of preventing flickering as steps updates come in.
	/// This means this class has control over which row in the state grid each button is
	/// tied to, and thus over what they do when they are pressed.
	/// Rows that don't make sense for this value should be those hidden by Interpolators.
	/// </summary>
	public List<bool> hiddenRows;
	
	public Vector3 stepDelta = new Vector3(0.8f, 0, 0);
	public Vector3 rowDelta = new Vector3(0, 0, 0.3f);
	public Vector3 indicatorDelta = new Vector3(0, 0, 0.15f);
	private StepSequencerButton[,] buttons;
	Dictionary<StepSequencerButton, Vector2> buttonPositions = new Dictionary<StepSequencerButton, Vector2>();
	Dictionary<Vector2, StepSequencerButton> buttonsByPosition = new Dictionary<Vector2, StepSequencerButton>();
	private List<StepSequencerIndicator> indicators = new List<StepSequencerIndicator>();
	
	/// <summary>
	/// Set a new grid. This would be called if not all rows are visible so that a different set of
	/// buttons can be easily configured.
	/// </summary>
	public void SetSequencerState(SequencerState sequencerState)
	{
		// Buttons were sized for the original grid in Awake, so any replacement must have
		// identical dimensions and state count.
		Assert.Condition(sequencerState.StepCount == buttonStateGrid.StepCount &&
						 sequencerState.RowCount == buttonStateGrid.RowCount &&
						 sequencerState.StateCount == buttonStateGrid.StateCount,
						 "new and old grids should be the same size");
		if (buttonStateGrid != sequencerState)
		{
			// Unsubscribing from the old grid stops its changes from writing into buttons that now
			// show the new one.
			buttonStateGrid.StateChanged -= SequencerStateChangedHandler;
			buttonStateGrid.StepChanged -= StepChangedHandler;
			buttonStateGrid = sequencerState;
			
			buttonStateGrid.StateChanged += SequencerStateChangedHandler;
			buttonStateGrid.StepChanged += StepChangedHandler;
			
			RefreshAllButtons();
		}
	}
	
	/// <summary>
	/// Sets a new list of rows to be hidden.
	/// </summary>
	public void SetHiddenRows(List<bool> newHiddenRows)
	{
		// A copy is taken so later edits to the caller's list do not change the layout without a
		// refresh.
		hiddenRows = new List<bool>(newHiddenRows);
		RefreshRows();
	}
	
	void Awake()
	{
		// Get the value of steps to display,
		// making sure it doesn't exceed the limit of the associated SequencerState.
		Assert.Condition(displayedSteps == 0 || displayedSteps <= buttonStateGrid.StepCount,
						 "DisplayedSteps is too high for this SequencerState");
		
		// Get the step interpolator if not provided.
		Assert.Condition(displayedSteps == 0 || stepScrollInterpolator != null,
		                 "Missing step scroll interpolator");
		
		if (displayedSteps != 0)
		{
			// The scroll range is StepCount - displayedSteps and is never below 1. With 16 steps
			// and 8 shown, the range is 0 to 8.
			stepScrollInterpolator.Length = Mathf.Max(1, buttonStateGrid.StepCount - displayedSteps);
			stepScrollInterpolator.ValueChanged += delegate(Interpolator a) {
				RefreshAllButtons();
			};
		}
		
		// Follow a similar process for the displayed rows.
		Assert.Condition(displayedRows == 0 || displayedRows <= buttonStateGrid.RowCount,
		                 "DisplayedRows is too high for this SequencerState");
		
		if (displayedRows != 0 && rowScrollInterpolator != null)
		{
			rowScrollInterpolator.Length = Mathf.Max(1, buttonStateGrid.RowCount - displayedRows);
			rowScrollInterpolator.ValueChanged += delegate(Interpolator a) {
				RefreshAllButtons();
			};
		}
		
		// The count of visible rows: RowCount minus every true entry in hiddenRows.
		int visibleRows = buttonStateGrid.RowCount;
		foreach (bool hidden in hiddenRows)
		{
			if (hidden) visibleRows--;
		}
			
		// Do some math to find out how many rows and steps we'll have.
		int rows = (displayedRows == 0) ? visibleRows : displayedRows;
		int steps = (displayedSteps == 0) ? buttonStateGrid.StepCount : displayedSteps;
		
		// Create the grid and center it on the transform.
		buttons = new StepSequencerButton[steps, rows];
		for (int step = 0; step < steps; step++)
		{
			if (indicatorPrefab != null)
			{
				// Create indicator.
				Vector3 position = (((float)rows / 2) * rowDelta) + ((step - (steps - 1) / 2f) * stepDelta) + indicatorDelta;
				indicators.Add(new StepSequencerIndicator(indicatorPrefab, transform, position));
			}
			
			for (int row = 0; row < rows; row++)
			{
				// Create button.
				Vector3 position = (row - (rows - 1) / 2f) * rowDelta + (step - (steps - 1) / 2f) * stepDelta;
				StepSequencerButton button = new StepSequencerButton(buttonPrefab, transform, position, buttonStateGrid.StateCount);
				button.StateChanged += ButtonStateChangedHandler;
				buttons[step, row] = button;
			}
		}
		
		// Sent after the whole button array exists, so receivers can rely on every button being
		// created.
		SendMessage("OnSequencerButtonsCreated", null, SendMessageOptions.DontRequireReceiver);
	}
	
	void Start()
	{
		// RefreshRows fills the position maps, so it must run before the state handlers are
		// subscribed. Those handlers look buttons up by position.
		RefreshRows();
		
		// Listen for updates to the active button grid.
		buttonStateGrid.StateChanged += SequencerStateChangedHandler;
		buttonStateGrid.StepChanged  += StepChangedHandler;
	}
	
	void OnDestroy(){
		buttonStateGrid.StateChanged -= SequencerStateChangedHandler;
		buttonStateGrid.StepChanged  -= StepChangedHandler;
	}
	
	/// <summary>
	/// Modifies the positions at which each button should be drawn, according to which rows are
	/// hidden. Updates button references according to the same system.
	/// </summary>
	private void RefreshRows()
	{
		buttonPositions.Clear();
		buttonsByPosition.Clear();
		for (int step = 0; step < buttons.GetLength(0); step++)
		{
			int row = 0;
			for (int renderedRow = 0; renderedRow < buttons.GetLength(1); renderedRow++)
			{
				// Hidden grid rows are skipped, so rendered row r maps to the r-th visible grid
				// row. With rows 1 and 2 hidden, rendered rows 0 and 1 map to grid rows 0 and 3.
				while (hiddenRows.Count > row && hiddenRows[row]) { row++; }
				Vector2 position = new Vector2(step, row);
				// Both maps are kept in step. A button's stored position is the unscrolled grid
				// cell it shows.
				buttonPositions[buttons[step, renderedRow]] = position;
				buttonsByPosition[position] = buttons[step, renderedRow];
				row++;
			}
		}
		
		RefreshAllButtons();
	}
	
	/// <summary>
	/// Sets every displayed button's state from the state grid, according to the current row and
	/// step scroll interpolator positions.
	/// </summary>
	private void RefreshAllButtons()
	{
		Vector2 offset = ScrollOffset();
		foreach (Vector2 position in buttonsByPosition.Keys)
		{
			// The scroll offset is added here and subtracted again in the handler, so each button
			// reads the grid cell currently under it.
			SequencerStateChangedHandler(buttonStateGrid, (int) (position.x + offset.x), (int) (position.y + offset.y));
		}
	}
	
	/// <summary>
	/// Returns the currently-effective grid scroll.
	/// </summary>
	private Vector2 ScrollOffset()
	{
		Vector2 scrollOffset = Vector2.zero;
		if (displayedSteps > 0 && stepScrollInterpolator != null)
		{
			// Interpolator values are rounded so a mid-animation scroll still maps to whole cells.
			scrollOffset.x = Mathf.Round(stepScrollInterpolator.Value);
		}
		if (displayedRows > 0 && rowScrollInterpolator != null)
		{
			scrollOffset.y = Mathf.Round(rowScrollInterpolator.Value);
		}
		return scrollOffset;
	}
	
	/// <summary>
	/// Handles updates to the sequencer state by updating associated buttons.
	/// </summary>
	private void SequencerStateChangedHandler(SequencerState grid, int step, int row)
	{
		// The state-grid cell is converted to a button position. Cells that are scrolled out or
		// hidden have no key and are ignored. A button scrolled past the grid's end shows off.
		Vector2 position = new Vector2(step, row) - ScrollOffset();
		if (buttonsByPosition.ContainsKey(position))
		{
			StepSequencerButton button = buttonsByPosition[position];
			
			button.State = step < grid.StepCount && row < grid.RowCount ? grid.GetState(step, row) : 0;
			
			// Move left-steps interpolators to show what's available to them when steps are disabled.
			foreach (Interpolator interpolator in stepsLeftInterpolators)
			{
				// The interpolators show the remaining button budget, MaxActiveButtons minus
				// ActiveButtonCount.
				interpolator.MoveTo(buttonStateGrid.MaxActiveButtons - buttonStateGrid.ActiveButtonCount);
			}
		}
	}
	
	/// <summary>
	/// Handles updates to the button states by updating associated sequencer state.
	/// </summary>
	private void ButtonStateChangedHandler(StepSequencerButton button)
	{
		Vector2 position = buttonPositions[button] + ScrollOffset();
		// This guards against writing past the grid when scrolling goes further than the grid
		// allows. The upper bound is not checked against negative positions.
		if (position.x < buttonStateGrid.StepCount && position.y < buttonStateGrid.RowCount)
		{
			buttonStateGrid.SetState((int) position.x, (int) position.y, button.State);
		}
	}
	
	/// <summary>
	/// Handles step updates by pulsing buttons as necessary.
	/// </summary>
	private void StepChangedHandler(SequencerState grid, int step)
	{
		Vector2 scrollOffset = ScrollOffset();

		// Indicators are indexed by displayed column, so the playing step is shifted by the scroll
		// and ignored when it is out of view.
		if (step - scrollOffset.x >= 0 && step - scrollOffset.x < indicators.Count)
		{
			indicators[step - (int)scrollOffset.x].Play();
		}

		for (int row = 0; row < grid.RowCount; row++)
		{
			Vector2 position = new Vector2(step, row) - scrollOffset;
			if (buttonsByPosition.ContainsKey(position))
			{
				StepSequencerButton button = buttonsByPosition[position];
				
				// Only buttons that are on pulse on the playhead.
				if (button.State != 0)
				{
					button.Pulse();
				}
			}
		}
	}
}

class StepSequencerIndicator
{
	private Animation animation;
	
	public StepSequencerIndicator(GameObject prefab, Transform parent, Vector3 position)
	{
		GameObject newChild = (GameObject) Object.Instantiate(prefab);
		Transform childTransform = newChild.transform;
		childTransform.parent = parent;
		childTransform.localPosition = position;
		childTransform.localRotation = Quaternion.identity;
		childTransform.localScale = Vector3.one;
		animation = newChild.animation;
	}

	public void Play()
	{
		animation.Play();
	}
}

class StepSequencerButton
{
	private Interpolator stateInterpolator;
	private Interpolator pulseInterpolator;
	
	public delegate void StateChangedHandler(StepSequencerButton button);
	public event StateChangedHandler StateChanged;

	public StepSequencerButton(GameObject prefab, Transform parent, Vector3 position, int numStates)
	{
		GameObject newChild = (GameObject) Object.Instantiate(prefab);
		Transform childTransform = newChild.transform;
		childTransform.parent = parent;
		childTransform.localPosition = position;
		childTransform.localRotation = Quaternion.identity;
		childTransform.localScale = Vector3.one;
		
		stateInterpolator = childTransform.GetComponent<Interpolator>();
		// State values run from 0 to numStates - 1, which are the interpolator's stops.
		stateInterpolator.Length = numStates - 1;
		
		// The event fires on target changes, including ones made through the State setter. A
		// refresh from the grid therefore echoes back through ButtonStateChangedHandler into
		// SetState.
		stateInterpolator.TargetChanged += InterpolatorChangedHandler;
		
		pulseInterpolator = childTransform.Find("EdgePulse").GetComponent<Interpolator>();
	}
	
	public int State
	{
		// State reads the interpolator's target, not its animated value, so it changes as soon as
		// it is set.
		get { return (int) stateInterpolator.TargetValue; }
		set { stateInterpolator.MoveTo(value); }
	}
	
	public void Pulse()
	{
		// Warping to 0 first restarts the pulse even if the previous pulse is still running.
		pulseInterpolator.WarpTo(0);
		pulseInterpolator.MoveTo(1);
	}
	
	private void InterpolatorChangedHandler(Interpolator i)
	{
		if (StateChanged != null) StateChanged(this);
	}
}
