// Stand-in for the Unity engine (UnityEngine): input, GUI events and the immediate-mode GUI.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public enum KeyCode {
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, Comma = 44, Minus = 45, Period = 46, Slash = 47,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		Semicolon = 59, Equals = 61, LeftBracket = 91, Backslash = 92, RightBracket = 93, BackQuote = 96,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z, Delete = 127,
		UpArrow = 273, DownArrow, RightArrow, LeftArrow,
		F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
		RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt
	}

	public enum EventType { MouseDown = 0, MouseUp = 1, MouseMove = 2, KeyDown = 4, KeyUp = 5, Repaint = 7, Used = 12 }

	public static class Input {
		static List<KeyCode> hostKeys = new List<KeyCode>();
		static HashSet<KeyCode> keys = new HashSet<KeyCode>(), prevKeys = new HashSet<KeyCode>();
		static HashSet<string> hostButtons = new HashSet<string>(), buttons = new HashSet<string>(), prevButtons = new HashSet<string>();
		static Dictionary<string, float> hostAxes = new Dictionary<string, float>(), axes = new Dictionary<string, float>();
		static Vector3 hostMouse, mouse;
		static bool[] hostMb = new bool[3], mb = new bool[3], prevMb = new bool[3];
		static List<char> typed = new List<char>();
		internal static List<Event> events = new List<Event>();
		static GameObject pressed;
		static bool reset;

		public static bool GetKey(KeyCode key) { return !reset && keys.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return GetKey(key) && !prevKeys.Contains(key); }
		public static bool GetKey(string name) { return GetKey(Key(name)); }
		public static bool GetKeyDown(string name) { return GetKeyDown(Key(name)); }
		/// <summary>
		/// A button name that was never set reads as not held in this stub, unlike Unity, which
		/// throws an ArgumentException for a button that is not set up in its input manager.
		/// </summary>
		public static bool GetButton(string name) { return !reset && buttons.Contains(name); }
		public static bool GetButtonDown(string name) { return GetButton(name) && !prevButtons.Contains(name); }
		public static bool GetButtonUp(string name) { return !reset && !buttons.Contains(name) && prevButtons.Contains(name); }
		/// <summary>
		/// An axis that was never set reads as 0 in this stub, unlike Unity, which throws an
		/// ArgumentException for an axis that is not set up in its input manager.
		/// </summary>
		public static float GetAxisRaw(string name) { float v; return !reset && axes.TryGetValue(name, out v) ? v : 0; }
		public static bool GetMouseButton(int button) { return !reset && mb[button]; }
		public static bool GetMouseButtonDown(int button) { return GetMouseButton(button) && !prevMb[button]; }
		// Unity 4 keeps a locked cursor at the centre of the view.
		public static Vector3 mousePosition { get { return Screen.lockCursor ? new Vector3(Screen.width / 2, Screen.height / 2, 0) : mouse; } }
		// Everything reads as released and zero until the next frame.
		public static void ResetInputAxes() { reset = true; }

		// Host side: what is set here becomes visible at the next frame's start.
		public static void SetKey(KeyCode key, bool down) {
			hostKeys.Remove(key);
			if (down) hostKeys.Add(key);
		}
		public static void SetKey(string keyName, bool down) { SetKey(Key(keyName), down); }
		public static void SetButton(string name, bool down) {
			if (down) hostButtons.Add(name); else hostButtons.Remove(name);
		}
		public static void SetAxis(string name, float value) { hostAxes[name] = value; }
		public static void SetMousePosition(Vector3 position) { hostMouse = position; }
		public static void SetMouseButton(int button, bool down) { hostMb[button] = down; }
		public static void Type(string text) { typed.AddRange(text); }

		internal static void Clear() {
			hostKeys.Clear(); keys.Clear(); prevKeys.Clear();
			hostButtons.Clear(); buttons.Clear(); prevButtons.Clear();
			hostAxes.Clear(); axes.Clear();
			hostMouse = mouse = Vector3.zero;
			for (int i = 0; i < 3; i++) hostMb[i] = mb[i] = prevMb[i] = false;
			typed.Clear(); events.Clear();
			pressed = null; reset = false;
			Event.current = null;
		}

		internal static void BeginFrame() {
			reset = false;
			prevKeys = keys; keys = new HashSet<KeyCode>(hostKeys);
			prevButtons = buttons; buttons = new HashSet<string>(hostButtons);
			axes = new Dictionary<string, float>(hostAxes);
			Vector3 lastMouse = mouse;
			mouse = hostMouse;
			bool[] t = prevMb; prevMb = mb; mb = t;
			Array.Copy(hostMb, mb, 3);

			events.Clear();
			foreach (KeyCode k in hostKeys)
				if (!prevKeys.Contains(k)) events.Add(KeyEvent(EventType.KeyDown, k, (int)k >= 32 && (int)k < 127 ? (char)k : '\0'));
			foreach (KeyCode k in prevKeys)
				if (!keys.Contains(k)) events.Add(KeyEvent(EventType.KeyUp, k, '\0'));
			if (mouse != lastMouse) events.Add(Event.At(EventType.MouseMove));
			for (int i = 0; i < 3; i++)
				if (mb[i] != prevMb[i]) events.Add(Event.At(mb[i] ? EventType.MouseDown : EventType.MouseUp));
			foreach (char c in typed) {
				int lower = char.ToLowerInvariant(c);
				events.Add(KeyEvent(EventType.KeyDown, Enum.IsDefined(typeof(KeyCode), lower) ? (KeyCode)lower : KeyCode.None, c));
			}
			typed.Clear();

			// Unity sends OnMouseUp to the object that got OnMouseDown.
			if (mb[0] && !prevMb[0]) {
				Camera cam = Camera.main;
				RaycastHit hit;
				if (cam != null && Physics.Raycast(cam.ScreenPointToRay(mousePosition), out hit)) {
					pressed = hit.collider.gameObject;
					pressed.SendMessage("OnMouseDown", null, SendMessageOptions.DontRequireReceiver);
				}
			} else if (!mb[0] && prevMb[0]) {
				if (pressed != null) pressed.SendMessage("OnMouseUp", null, SendMessageOptions.DontRequireReceiver);
				pressed = null;
			}
		}

		static Event KeyEvent(EventType type, KeyCode k, char c) {
			Event e = Event.At(type);
			e.keyCode = k;
			e.character = c;
			return e;
		}

		// Unity's key names: "a", "1", "[", "space", "f12", "up", "left shift"...
		static string Name(KeyCode k) {
			int v = (int)k;
			if (v > 32 && v < 127) return ((char)v).ToString();
			if (k >= KeyCode.F1 && k <= KeyCode.F12) return "f" + (v - 281);
			switch (k) {
			case KeyCode.Backspace: return "backspace";
			case KeyCode.Tab: return "tab";
			case KeyCode.Return: return "return";
			case KeyCode.Escape: return "escape";
			case KeyCode.Space: return "space";
			case KeyCode.UpArrow: return "up";
			case KeyCode.DownArrow: return "down";
			case KeyCode.RightArrow: return "right";
			case KeyCode.LeftArrow: return "left";
			case KeyCode.RightShift: return "right shift";
			case KeyCode.LeftShift: return "left shift";
			case KeyCode.RightControl: return "right ctrl";
			case KeyCode.LeftControl: return "left ctrl";
			case KeyCode.RightAlt: return "right alt";
			case KeyCode.LeftAlt: return "left alt";
			}
			return null;
		}

		static KeyCode Key(string name) {
			name = name.ToLowerInvariant();
			foreach (KeyCode k in Enum.GetValues(typeof(KeyCode)))
				if (Name(k) == name) return k;
			throw new ArgumentException("Input Key named: " + name + " is unknown");
		}
	}

	public class Event {
		static Event cur;
		public static Event current { get { return cur; } internal set { cur = value; GUILayout.Reset(); } }
		public EventType type { get; set; }
		public KeyCode keyCode { get; set; }
		public char character { get; set; }
		public Vector2 mousePosition { get; set; }

		internal static List<Event> FrameEvents() {
			List<Event> list = new List<Event>(Input.events);
			list.Add(At(EventType.Repaint));
			return list;
		}

		// GUI coordinates: y runs down from the top of the screen.
		internal static Event At(EventType type) {
			Vector3 m = Input.mousePosition;
			return new Event { type = type, mousePosition = new Vector2(m.x, Screen.height - m.y) };
		}
	}

	public class GUIContent {
		public static GUIContent none { get { return new GUIContent(); } }
	}

	public class GUIStyleState {
		public Texture2D background { get; set; }
	}

	public class GUIStyle {
		public string name { get; set; }
		public GUIStyleState normal { get; set; } = new GUIStyleState();
		public static implicit operator GUIStyle(string name) { return new GUIStyle { name = name }; }
	}

	public class GUISkin { }

	public class GUILayoutOption {
		internal float width;
	}

	public static class GUI {
		public static Color color { get; set; } = Color.white;
		public static Color contentColor { get; set; } = Color.white;
		public static Color backgroundColor { get; set; } = Color.white;
		public static GUISkin skin { get; set; }
		public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

		public static readonly List<(Rect position, string text)> Labels = new List<(Rect, string)>(); // drawn in this frame's repaint
		public static void Label(Rect position, string text) { if (Event.current != null && Event.current.type == EventType.Repaint) Labels.Add((position, text)); }
		/// <summary>
		/// Draws nothing in this stub, unlike Unity, which renders the texture during a repaint.
		/// </summary>
		public static void DrawTexture(Rect position, Texture image) { }
		/// <summary>
		/// Content and style are ignored, and any MouseUp inside the rectangle counts as a click
		/// here, even when the press began elsewhere. Unity returns true only when the press also
		/// started on the same button.
		/// </summary>
		public static bool Button(Rect position, GUIContent content, GUIStyle style) { return Clicked(position); }
		public static bool Toggle(Rect position, bool value, GUIContent content, GUIStyle style) { return Clicked(position) ? !value : value; }

		// A click is a MouseUp inside the rectangle; the control that takes it uses the event up.
		internal static bool Clicked(Rect r) {
			Event e = Event.current;
			if (e == null || e.type != EventType.MouseUp) return false;
			Vector2 p = e.mousePosition;
			if (p.x < r.x || p.y < r.y || p.x >= r.x + r.width || p.y >= r.y + r.height) return false;
			e.type = EventType.Used;
			return true;
		}
	}

	public static class GUIUtility {
		public static void RotateAroundPivot(float angle, Vector2 pivot) {
			Matrix4x4 to = Matrix4x4.TRS(new Vector3(pivot.x, pivot.y, 0), Quaternion.Euler(0, 0, angle), Vector3.one);
			GUI.matrix = to * Matrix4x4.TRS(new Vector3(-pivot.x, -pivot.y, 0), Quaternion.identity, Vector3.one) * GUI.matrix;
		}
	}

	// Lays controls out top-down from the area's origin, one line each; in a horizontal group side by side.
	public static class GUILayout {
		/// <summary>
		/// Every control gets a fixed 20-unit line, and in a horizontal group a fixed 100-unit
		/// width unless a Width option is given. Styles and text length are ignored, unlike Unity,
		/// which measures content in a separate Layout event.
		/// </summary>
		public const float LineHeight = 20, ItemWidth = 100;

		class Group { public float x, y, w, cx, cy, h; public bool horizontal, area; }
		static List<Group> stack = new List<Group>();

		internal static void Reset() {
			stack.Clear();
			stack.Add(new Group { w = Screen.width });
		}

		static Group Top { get { if (stack.Count == 0) Reset(); return stack[stack.Count - 1]; } }

		static float Width(GUILayoutOption[] options, float otherwise) {
			foreach (GUILayoutOption o in options) if (o.width > 0) return o.width;
			return otherwise;
		}

		static Rect Next(float w, float h) {
			Group g = Top;
			Rect r = new Rect(g.cx, g.cy, w, h);
			if (g.horizontal) { g.cx += w; g.h = Mathf.Max(g.h, h); } else g.cy += h;
			return r;
		}

		static Rect Next(GUILayoutOption[] options) {
			Group g = Top;
			return Next(Width(options, g.horizontal ? ItemWidth : g.w), LineHeight);
		}

		static void Begin(bool horizontal, GUILayoutOption[] options) {
			Group g = Top;
			float w = Width(options, g.horizontal ? ItemWidth : g.w);
			stack.Add(new Group { x = g.cx, y = g.cy, cx = g.cx, cy = g.cy, w = w, horizontal = horizontal });
		}

		static void End() {
			if (stack.Count < 2) return;
			Group g = Top;
			stack.RemoveAt(stack.Count - 1);
			if (!g.area) Next(g.horizontal ? g.cx - g.x : g.w, g.horizontal ? g.h : g.cy - g.y);
		}

		public static GUILayoutOption Width(float width) { return new GUILayoutOption { width = width }; }
		public static void BeginArea(Rect screenRect) {
			if (stack.Count == 0) Reset();
			stack.Add(new Group { x = screenRect.x, y = screenRect.y, cx = screenRect.x, cy = screenRect.y, w = screenRect.width, area = true });
		}
		public static void EndArea() { End(); }
		public static void BeginVertical(params GUILayoutOption[] options) { Begin(false, options); }
		public static void BeginVertical(GUIStyle style, params GUILayoutOption[] options) { Begin(false, options); }
		public static void EndVertical() { End(); }
		public static void BeginHorizontal(params GUILayoutOption[] options) { Begin(true, options); }
		public static void EndHorizontal() { End(); }
		public static void Label(string text, params GUILayoutOption[] options) { GUI.Label(Next(options), text); }
		public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { GUI.Label(Next(options), text); }
		public static bool Button(string text, params GUILayoutOption[] options) { return GUI.Clicked(Next(options)); }
		public static bool Toggle(bool value, string text, params GUILayoutOption[] options) { return GUI.Clicked(Next(options)) ? !value : value; }
	}
}
