/*
 * Shows only a fixed set of rows, out of 128, for each of three instruments. At Start, every
 * texture renderer gets its own instrument's mask. The button grids get the mask of whichever
 * instrument the interpolator value rounds to, rebuilt only when that instrument changes.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class SequencerDisplayScaleSwitcher : MonoBehaviour {
    [Serializable]
    public class InstrumentTextureRenderers {
        public List<SequencerStateTextureRenderer> textureRenderers;
    }

	public Interpolator instrumentInterpolator;
	public List<SequencerButtonGrid> buttonGrids;
	public List<InstrumentTextureRenderers> instrumentTextureRenderers;
	/// <summary>
	/// One offset per instrument index, added to each entry of notes. Instrument 1 leaves rows 36 +
	/// 0 through 36 + 29 visible. The largest row used is 60 + 29 = 89, which stays under 128.
	/// </summary>
	private int[] offsets = new int[] { 60, 36, 48 };
    private int[] notes = new int[] { 0, 3, 5, 7, 10, 12, 15, 17, 19, 22, 24, 27, 29 };
	/// <summary>
	/// Starting at -1 makes the first Refresh always apply a mask.
	/// </summary>
	private int oldInstrument = -1;

	void Start() {
		instrumentInterpolator.ValueChanged += (a) => { Refresh(); };
		// Expects at least three entries in instrumentTextureRenderers.
		for(int instrument = 0; instrument < 3; instrument++) {
			var hiddenRows = MakeHiddenRows(instrument);
			var renderers = instrumentTextureRenderers[instrument].textureRenderers;
            foreach(var r in renderers) {
                r.SetHiddenRows(hiddenRows);
            }
		}
        Refresh();
	}

	List<bool> MakeHiddenRows(int instrument) {
		var ret = new List<bool>();
		for(int i = 0; i < 128; i++) {
			ret.Add(true);
		}
        foreach(int note in notes) {
		    ret[note + offsets[instrument]] = false;
		}
        return ret;
	}

	void Refresh() {
		int instrument = Mathf.RoundToInt(instrumentInterpolator.Value);
		if(instrument != oldInstrument) {
			oldInstrument = instrument;
			var hiddenRows = MakeHiddenRows(instrument);
			foreach(var grid in buttonGrids) {
				grid.SetHiddenRows(hiddenRows);
			}
		}
	}
}
