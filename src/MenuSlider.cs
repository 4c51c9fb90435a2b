/*
 * A slider widget whose label is a single text mesh.
 */
using UnityEngine;

public class MenuSlider : MenuWidget {
	public TextMesh textMesh;

	public override void SetText(string text) {
		textMesh.text = text;
	}
}
