/*
 * Holds a step-by-row grid of integer cell states in a serialized flat list indexed step + row *
 * StepCount. It also keeps a dictionary of the nonzero cells keyed by (step, row). SetState
 * enforces the per-step polyphony and the optional cap on active cells, raises StateChanged and
 * asks for a save. Clear, ForceRefresh, loading and the StateCount and cap setters all go through
 * it. Any size change wipes the grid. Save data is a flat list of step, row, state triples.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

public class SequencerState : SavableComponent {
    public delegate void StateChangedHandler(SequencerState sequencerState, int step, int row);
    public event StateChangedHandler StateChanged;
    public delegate void StepChangedHandler(SequencerState sequencerState, int step);
    public event StepChangedHandler StepChanged;

    /// <summary>
    /// 0 means no cap on active cells.
    /// </summary>
    [SerializeField, HideInInspector]
    int maxActiveButtons;
    /// <summary>
    /// Most nonzero rows allowed in one step. A value of 0 or less switches the limit off.
    /// </summary>
    [SerializeField]
    int polyphony = 1;
    [SerializeField, HideInInspector]
    int stepCount = 16;
    [SerializeField, HideInInspector]
    int rowCount = 2;
    [HideInInspector, SerializeField]
    private int stateCount = 2;

    [HideInInspector, SerializeField]
    private List<int> savedState = new List<int>();
    /// <summary>
    /// Only nonzero cells are present. A Dictionary field is not serialized by Unity, so Awake
    /// rebuilds it from savedState.
    /// </summary>
    public Dictionary<Vector2, int> activeButtons = new Dictionary<Vector2, int>();

    public int StepCount {
        get {
            return stepCount;
        }
        set {
            ResizeArray(value, rowCount);
        }
    }

    public int RowCount {
        get {
            return rowCount;
        }
        set {
            ResizeArray(stepCount, value);
        }
    }

    public int StateCount {
        get {
            return stateCount;
        }
        // Lowering the count clamps existing cells: going from 4 to 3 turns state 3 into 2.
        // Raising it changes no cells.
        set {
            Assert.Condition(value >= 2);
            if(value != stateCount) {
                stateCount = value;
                for(int step = 0; step < StepCount; step++) {
                    for(int row = 0; row < RowCount; row++) {
                        if(GetState(step, row) >= stateCount) {
                            SetState(step, row, stateCount - 1);
                        }
                    }
                }
            }
        }
    }

    public int MaxActiveButtons {
        get {
            return maxActiveButtons;
        }
        set {
            Assert.Condition(value >= 0);
            maxActiveButtons = value;
            // Each SetState to 0 removes one key, so the loop ends. The cell removed is whichever
            // entry enumerates first.
            while(maxActiveButtons > 0 && activeButtons.Count > maxActiveButtons) {
                var kp = activeButtons.First();
                SetState((int)kp.Key.x, (int)kp.Key.y, 0);
            }
        }
    }

    public int ActiveButtonCount {
        get {
            return activeButtons.Count;
        }
    }

    public IEnumerable<Vector2> ActiveButtonIndexes {
        get {
            return activeButtons.Keys;
        }
    }

    public void OnStepChanged(int step) {
        if(StepChanged != null) {
            StepChanged(this, step);
        }
    }

    public int GetState(int step, int row) {
        Assert.Condition(step >= 0 && step < stepCount, "step out of range");
        Assert.Condition(row >= 0 && row < rowCount, "row out of range");
        Assert.Condition(savedState != null, "use of SequencerState before initialization");
        Assert.Condition(savedState.Count == StepCount * RowCount, "use of SequencerState before initialization");
        // Step 3, row 1 with 16 steps gives index 3 + 16 = 19.
        return savedState[step + row * StepCount];
    }

    public void SetState(int step, int row, int state) {
        Assert.Condition(state >= 0 && state < stateCount);
        if(GetState(step, row) != state) {
            // Counts the other nonzero rows in this step, then clears rows from the highest index
            // down until fewer than polyphony remain. With polyphony 2, rows 0 and 1 on, and row 3
            // being set, row 1 is cleared and row 0 stays.
            if(state != 0 && polyphony > 0) {
                int counter = 0;
                for(int i = 0; i < RowCount; i++) {
                    if(i != row && GetState(step, i) != 0) {
                        counter++;
                    }
                }
                for(int i = RowCount - 1; i >= 0 && counter >= polyphony; i--) {
                    if(i != row && GetState(step, i) != 0) {
                        SetState(step, i, 0);
                        counter--;
                    }
                }
            }

            if(state == 0) {
                activeButtons.Remove(new Vector2(step, row));
                savedState[step + row * StepCount] = state;
            } else if(maxActiveButtons == 0 || activeButtons.Count < maxActiveButtons || activeButtons.ContainsKey(new Vector2(step, row))) {
                activeButtons[new Vector2(step, row)] = state;
                savedState[step + row * StepCount] = state;
            }

            if(StateChanged != null) {
                StateChanged(this, step, row);
            }
        }
        // Runs on every call, including calls that change nothing.
        base.OnSaveNeeded();
    }

    public void Clear() {
        // Copies the keys first, because SetState removes entries from the dictionary during the
        // loop.
        foreach(var v in activeButtons.Keys.ToArray()) {
            SetState((int)v.x, (int)v.y, 0);
        }
    }

    void Awake() {
        // Resizes first so the list length matches before GetState's assertions run.
        ResizeArray(stepCount, rowCount);
        ForceRefresh();
    }

    /// <summary>
    /// Sets each cell to 0 and back. This re-adds nonzero cells to activeButtons, reapplies
    /// polyphony and the cap, and fires StateChanged for them. Zero cells cause no events.
    /// </summary>
    void ForceRefresh() {
        for(int step = 0; step < StepCount; step++) {
            for(int row = 0; row < RowCount; row++) {
                var state = GetState(step, row);
                SetState(step, row, 0);
                SetState(step, row, state);
            }
        }
    }

    public override void SaveLoad(Serializer serializer) {
        List<int> activeButtonList = null;
        if(!serializer.IsLoading()) {
            activeButtonList = new List<int>();
            foreach(var index in activeButtons.Keys) {
                activeButtonList.Add((int)index.x);
                activeButtonList.Add((int)index.y);
                activeButtonList.Add(activeButtons[index]);
            }
        }
        // DoVariable takes the list by ref: it fills the list when loading and reads it when
        // saving.
        serializer.DoVariable("activeButtons", ref activeButtonList);
        if(serializer.IsLoading()) {
            Clear();
            // Drops a trailing incomplete triple (7 entries are read as 6). Cells outside the
            // current size are skipped, and states are clamped to StateCount - 1.
            for(int i = 0; i < activeButtonList.Count / 3 * 3; i += 3) {
                int step = activeButtonList[i];
                int row = activeButtonList[i + 1];
                int state = activeButtonList[i + 2];
                if(step < stepCount && row < rowCount) {
                    SetState(step, row, Mathf.Min(state, stateCount - 1));
                }
            }
            ForceRefresh();
        }
    }

    void ResizeArray(int newStepCount, int newRowCount) {
        // Also runs when the stored list length does not match the size, so Awake repairs a bad
        // serialized list. Any resize wipes the whole grid, switching the active cells off first.
        if(stepCount != newStepCount || rowCount != newRowCount || savedState.Count != stepCount * rowCount) {
            Clear();
            stepCount = newStepCount;
            rowCount = newRowCount;
            savedState.Clear();
            for(int i = 0; i < stepCount * rowCount; i++) {
                savedState.Add(0);
            }
        }
    }
}
