/*
 * A single-line text input for a menu that takes key presses from OnGUI only while the menu's
 * showing target is 1. Each typed visible character is offered to TextFilter subscribers along
 * with the would-be text, and any subscriber can veto it. Backspace removes the last character.
 * The input manager's typing mode follows whether the menu is being shown.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class MenuTextField : MonoBehaviour {
	public delegate void TextFilterHandler(string text, System.Action suppressChange);
	public event TextFilterHandler TextFilter;
	public delegate void TextChangedHandler();
	public event TextChangedHandler TextChanged;

	public Menu thisMenu;
	public TextMesh textMesh;

	private string _text;
	public string Text {
		get { return _text; }
		set {
			// Setting the same text does nothing. A change restarts the blink so the caret shows
			// at once, then raises TextChanged.
			if (_text != value) {
				_text = value;
				blinkOffset = Time.time;
				RefreshTextMesh();

				if (TextChanged != null) {
					TextChanged();
				}
			}
		}
	}

	private float blinkOffset;

	private void Start() {
		Text = string.Empty;

		thisMenu.showingInterpolator.TargetChanged += (Interpolator a) => {
			InputManager.InTypingMode = thisMenu.showingInterpolator.TargetValue != 0f;
		};
	}

	private void Update() {
		// Refreshes every frame while the menu is visible at all, so the caret also blinks during
		// the fade.
		if (thisMenu.showingInterpolator.Value != 0f) {
			RefreshTextMesh();
		}
	}

	private void RefreshTextMesh() {
		// Caret shows for the first half of each second since the last edit: 0.5 s on, 0.5 s off.
		textMesh.text = Text + (((int)((Time.time - blinkOffset)*2) % 2 == 0) ? "|" : string.Empty);
		
	}

	private bool IsVisibleChar(char c) {
		return c == ' ' || Char.IsLetterOrDigit(c) || Char.IsSymbol(c) || Char.IsPunctuation(c);
	}

	private void OnGUI() {
		if (thisMenu.showingInterpolator.TargetValue != 1f) {
			return;
		}

		Event e = Event.current;
		if (e.type == EventType.KeyDown) {
			char c = e.character;
			if (IsVisibleChar(c)) {
				bool valid = true;
				if (TextFilter != null) {
					// Any subscriber that calls the delegate rejects the character, and the text
					// stays unchanged.
					TextFilter(Text + c, delegate { valid = false; });
				}
				if (valid) {
					Text += c;
				}
			}
			else if (e.keyCode == KeyCode.Backspace && Text.Length > 0) {
				Text = Text.Remove(Text.Length - 1);
			}
		}
	}
}
