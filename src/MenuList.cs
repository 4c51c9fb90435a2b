/*
 * Shows a scrollable list of up to ten names in one text mesh and keeps a filename text field in
 * step with it. SetChoices replaces the list, sizes the scroll pad, and resets the scroll position
 * and the filename. The rounded value of scrollInterpolator picks the first visible row, and
 * pressing on the list copies the row under the pointer into the field. The field rejects text
 * longer than 40 characters or text with characters outside a small set, and each accepted change
 * is passed on through FilenameChanged.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MenuList : MonoBehaviour {
	/// <summary>
	/// Number of rows shown at once; longer lists need scrolling.
	/// </summary>
	private const int EntryCount = 10;

	public delegate void FilenameChangedHandler();
	public event FilenameChangedHandler FilenameChanged;

	public Menu thisMenu;
	public TextMesh listMesh;
	public MenuTextField textField;
	public Interpolator listYInterpolator;
	public Interpolator listPressInterpolator;
	public Interpolator scrollInterpolator;
	public Interpolator scrollShowingInterpolator;
	public XYPadInterpolation scrollPad;

	private List<string> choices = new List<string>();

	public string Filename {
		get { return textField.Text; }
		set { textField.Text = value; }
	}

	/// <summary>
	/// This is an exact, case-sensitive match, so a typed name counts only if it equals a listed
	/// entry.
	/// </summary>
	public bool FilenameExists {
		get { return choices.Contains(Filename); }
	}

	private void Start() {
		textField.TextFilter += (string text, System.Action suppressChange) => {
			if (text.Length > 40) {
				suppressChange();
			}
			else {
				foreach (char c in text) {
					if (!IsValidCharacter(c)) {
						suppressChange();
						break;
					}
				}
			}
		};
		textField.TextChanged += () => {
			if (FilenameChanged != null) {
				FilenameChanged();
			}
		};

		// Both the press state and the row target re-run the selection, so dragging across rows
		// while pressed keeps selecting.
		listPressInterpolator.TargetChanged += (Interpolator _) => { HandleClickOrDrag(); };
		listYInterpolator.TargetChanged += (Interpolator _) => { HandleClickOrDrag(); };
		scrollInterpolator.ValueChanged += (Interpolator _) => { RefreshListDisplay(); };
	}

	private void HandleClickOrDrag() {
		// A nonzero press target means pressed. Example: a scroll value of 2.4 rounds to 2, and a
		// row target of 3 gives index 5.
		if (listPressInterpolator.TargetValue != 0f) {
			int start = Mathf.RoundToInt(scrollInterpolator.Value);
			int index = start + Mathf.RoundToInt(listYInterpolator.TargetValue);
			if (index < choices.Count && Filename != choices[index]) {
				Filename = choices[index];
			}
		}
	}

	public void SetChoices(IEnumerable<string> newChoices) {
		choices = new List<string>(newChoices);

		// With 12 choices, YSteps is 12 - 10 + 1 = 3, giving scroll positions 0, 1 and 2, and
		// position 2 shows entries 2 to 11. Lists of ten or fewer hide the scroll bar and use 2
		// steps.
		if (choices.Count <= EntryCount) {
			scrollShowingInterpolator.MoveTo(0f);
			scrollPad.YSteps = 2;
		}
		else {
			scrollShowingInterpolator.MoveTo(1f);
			scrollPad.YSteps = choices.Count - EntryCount + 1;
		}
		scrollInterpolator.WarpTo(0f);
		// Clearing the name raises FilenameChanged if the field held text.
		Filename = string.Empty;
		RefreshListDisplay();
	}

	private void RefreshListDisplay() {
		string choiceText = string.Empty;
		int start = Mathf.RoundToInt(scrollInterpolator.Value);
		// The loop stops at ten rows or at the list length, whichever comes first.
		for (int i = 0; i < EntryCount && i < choices.Count; ++i) {
			choiceText += choices[start + i] + "\n";
		}
		listMesh.text = choiceText;
	}

	private bool IsValidCharacter(char c) {
		return ('a' <= c && c <= 'z') || ('A' <= c && c <= 'Z') || ('0' <= c && c <= '9') || c == '.' || c == '_' || c == '-' || c == ' ' || c == '(' || c == ')';
	}
}
