/*
 * Draws a SequencerState into a 16x16 point-filtered texture: one pixel column per step and one
 * pixel row per visible grid row, with alpha taken from the cell state. Property setters,
 * SetHiddenRows and the grid's StateChanged event only set a dirty flag. Update then redraws at
 * most once per frame.
 */
using UnityEngine;
using System.Collections.Generic;

public class SequencerStateTextureRenderer : MonoBehaviour {
    public Color color = Color.white;
    public SequencerState grid;
	public bool applyToSelf;
    public int height = 16;
    public List<bool> hiddenRows;
	int rowBegin;
	int rowEnd;
	Texture2D tex;
	Material mat;
	bool dirty;
	
	public int RowBegin {
		get {
			return rowBegin;
		}
		set {
			rowBegin = value;
			dirty = true;
		}
	}
	
	public int RowEnd {
		get {
			return rowEnd;
		}
		set {
			rowEnd = value;
			dirty = true;
		}
	}
	
	public Material DisplayMaterial {
		get;
		private set;
	}
	
	public void SetHiddenRows(List<bool> newHiddenRows) {
		// Takes a copy, so later changes to the caller's list have no effect here.
		hiddenRows = new List<bool>(newHiddenRows);
		dirty = true;
	}
	
	void Awake() {
		RowBegin = 0;
		RowEnd = int.MaxValue;
		DisplayMaterial = new Material(Shader.Find("Transparent/Cutout/Soft Edge Unlit"));
	}

	void Start() {
		tex = new Texture2D(16, 16);
		tex.filterMode = FilterMode.Point;
		tex.wrapMode = TextureWrapMode.Clamp;
		DisplayMaterial.mainTexture = tex;
		// Shows only the used part of the texture: 8 steps give an x scale of 0.5.
		DisplayMaterial.mainTextureScale = new Vector2(grid.StepCount / 16.0f, height / 16.0f);
		grid.StateChanged += (_1, _2, _3) => { dirty = true; };
		UpdateTexture();
		if(applyToSelf) {
			renderer.sharedMaterial = DisplayMaterial;
		}
	}

	void Update() {
		if(dirty) {
			dirty = false;
			UpdateTexture();
		}
	}
	
	void UpdateTexture() {
		Assert.Condition(height <= 16);
		Color[] data = new Color[16 * 16];
		for(int i = 0; i < data.Length; i++) {
			data[i] = color;
			data[i].a = 0;
		}
		// Draws rows RowBegin up to RowEnd, capped at RowCount; the default int.MaxValue covers
		// all rows.
		int rowEnd = Mathf.Min(RowEnd, grid.RowCount);
		int rowCount = 0;
		for(int row = RowBegin; row < rowEnd; row++) {
			if(hiddenRows == null || row >= hiddenRows.Count || !hiddenRows[row]) {
				rowCount++;
			}
		}
		// Centers the rows when fewer than height: height 16 with 4 rows gives offset 6 and pixel
		// rows 6–9. More rows than height share pixels: 32 rows use j * 16 / 32, and Max keeps the
		// stronger cell.
		int rowOffset = Mathf.Max(0, height - rowCount) / 2;
		int rowDivisor = Mathf.Max(height, rowCount);
		for(int step = 0; step < grid.StepCount; step++) {
			int j = 0;
			for(int row = RowBegin; row < rowEnd; row++) {
				if(hiddenRows != null && row < hiddenRows.Count && hiddenRows[row]) {
					continue;
				}
				// Normalizes the state to 0–1: with StateCount 3, state 1 gives 0.5.
				float state = grid.GetState(step, row) / (grid.StateCount - 1.0f);
				int index = step;
				int top = Mathf.FloorToInt((j + rowOffset) * height / rowDivisor);
				data[index + top * 16].a = Mathf.Max(data[index + top * 16].a, state);
				j++;
			}
		}
		tex.SetPixels(data);
		tex.Apply();
	}
}
