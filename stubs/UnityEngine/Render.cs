// Stand-in for the Unity engine (UnityEngine): cameras, the inert renderer side (it holds what is set; image effects, render textures and shaders count as supported), animation and audio.
using System.Collections.Generic;

namespace UnityEngine {
	/// <summary>
	/// Imitates Unity cameras, which map points between world and screen with a pinhole model, and
	/// audio sources, which take their play position from Time.time. Renderer, material, texture
	/// and animation objects only keep what game code sets.
	/// </summary>
	public enum LightType { Spot = 0, Directional = 1, Point = 2 }
	public enum RenderTextureFormat { ARGB32 = 0 }
	public enum FogMode { ExponentialSquared = 3 }
	[System.Flags] public enum DepthTextureMode { None = 0, Depth = 1 }
	public enum TransparencySortMode { Default = 0, Orthographic = 2 }
	public enum FilterMode { Point = 0 }
	public enum TextureWrapMode { Repeat = 0, Clamp = 1 }

	public class Camera : Behaviour {
		public float fieldOfView = 60, nearClipPlane = 0.3f, farClipPlane = 1000;
		public Rect rect = new Rect(0, 0, 1, 1);
		public Color backgroundColor;
		public RenderTexture targetTexture;
		public DepthTextureMode depthTextureMode;
		public TransparencySortMode transparencySortMode;

		public static Camera main { get {
			foreach (Camera c in FindObjectsOfType(typeof(Camera)))
				if (c.enabled && c.gameObject.tag == "MainCamera") return c;
			return null;
		} }
		// The camera rendering now, else the main one.
		internal static Camera rendering;
		public static Camera current { get { return rendering ?? main; } }
		/// <summary>
		/// This is always the whole screen's ratio and ignores rect. In Unity, aspect follows the
		/// camera's pixel rect and can be set.
		/// </summary>
		public float aspect { get { return (float)Screen.width / Screen.height; } }
		// Unity's camera space looks down -z.
		public Matrix4x4 worldToCameraMatrix { get { return Matrix4x4.TRS(transform.position, transform.rotation, new Vector3(1, 1, -1)).inverse; } }
		public void ResetWorldToCameraMatrix() {}
		public void ResetProjectionMatrix() {}

		float TanHalfFov { get { return Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); } }

		public Vector3 WorldToScreenPoint(Vector3 p) {
			Vector3 v = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			float h = v.z * TanHalfFov;
			return new Vector3((v.x / (h * aspect) + 1) * 0.5f * Screen.width, (v.y / h + 1) * 0.5f * Screen.height, v.z);
		}

		// A point in view: in front, between the clip planes, and on the screen.
		internal bool Sees(Vector3 p) {
			Vector3 s = WorldToScreenPoint(p);
			return s.z >= nearClipPlane && s.z <= farClipPlane && s.x >= 0 && s.x <= Screen.width && s.y >= 0 && s.y <= Screen.height;
		}

		public Ray ScreenPointToRay(Vector3 p) {
			float t = TanHalfFov;
			Vector3 d = transform.rotation * new Vector3((p.x / Screen.width * 2 - 1) * t * aspect, (p.y / Screen.height * 2 - 1) * t, 1);
			return new Ray(transform.position + d * nearClipPlane, d.normalized);
		}
	}

	public class Shader : Object {
		public bool isSupported { get { return true; } }
		/// <summary>
		/// Every name gives a new Shader here, while Unity returns null for a shader it cannot
		/// find.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Material : Object {
		Dictionary<string, float> floats = new Dictionary<string, float>();
		Dictionary<string, Vector4> vectors = new Dictionary<string, Vector4>();
		Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
		public Shader shader;
		public Color color = Color.white;
		public Texture mainTexture;
		public Vector2 mainTextureScale = new Vector2(1, 1);

		internal Material() {}
		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source) {
			name = source.name; shader = source.shader; color = source.color;
			mainTexture = source.mainTexture; mainTextureScale = source.mainTextureScale;
			floats = new Dictionary<string, float>(source.floats);
			vectors = new Dictionary<string, Vector4>(source.vectors);
			textures = new Dictionary<string, Texture>(source.textures);
		}
		public void SetFloat(string name, float value) { floats[name] = value; }
		public void SetVector(string name, Vector4 value) { vectors[name] = value; }
		public void SetTexture(string name, Texture value) { textures[name] = value; }
		public float GetFloat(string name) { float v; floats.TryGetValue(name, out v); return v; }
	}

	public class Renderer : Component {
		Material shared;
		bool ownMaterial;
		public bool enabled { get; set; } = true;
		public Material sharedMaterial { get { return shared; } set { shared = value; ownMaterial = false; } }
		// As in Unity, reading material gives this renderer its own copy of the shared one.
		public Material material {
			get {
				if (!ownMaterial) { shared = shared == null ? new Material() : new Material(shared); ownMaterial = true; }
				return shared;
			}
			set { shared = value; ownMaterial = true; }
		}
	}

	public class Texture : Object {
		public int width { get; set; }
		public int height { get; set; }
		public FilterMode filterMode { get; set; }
		public TextureWrapMode wrapMode { get; set; }
	}

	public class Texture2D : Texture {
		Color[] pixels;
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
		public void SetPixels(Color[] colors) { pixels = (Color[])colors.Clone(); }
		/// <summary>
		/// Reads the stored array directly, so it throws before SetPixels and for coordinates off
		/// the texture. Unity clamps or repeats those coordinates by wrapMode.
		/// </summary>
		public Color GetPixel(int x, int y) { return pixels[x + y * width]; }
		public void Apply() {}
	}

	public class RenderTexture : Texture {
		public RenderTexture(int width, int height, int depth, RenderTextureFormat format) { this.width = width; this.height = height; }
		public void Release() {}
	}

	public class Mesh : Object {
		public Vector3[] vertices { get; set; }
		public Vector2[] uv { get; set; }
		public int[] triangles { get; set; }
		public void RecalculateBounds() {}
		public void RecalculateNormals() {}
	}

	public class MeshFilter : Component { public Mesh mesh { get; set; } }

	public class Light : Behaviour {
		public LightType type = LightType.Point;
		public Color color = Color.white;
		public float range = 10;
	}

	public static class RenderSettings {
		public static Color fogColor { get; set; }
		public static FogMode fogMode { get; set; }
		public static float fogDensity { get; set; }
	}

	public static class QualitySettings { public static int vSyncCount { get; set; } }

	public static class SystemInfo {
		public static bool supportsImageEffects { get { return true; } }
		public static bool supportsRenderTextures { get { return true; } }
	}

	public static class Graphics { public static void Blit(Texture source, RenderTexture dest, Material mat) {} public static void Blit(Texture source, RenderTexture dest) {} }

	public static class Gizmos {
		public static Color color { get; set; }
		public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
		public static void DrawLine(Vector3 from, Vector3 to) {}
		public static void DrawRay(Vector3 from, Vector3 direction) {}
		public static void DrawCube(Vector3 center, Vector3 size) {}
		public static void DrawSphere(Vector3 center, float radius) {}
		public static void DrawWireSphere(Vector3 center, float radius) {}
	}

	public class ParticleEmitter : Component {
		public bool emit { get; set; } = true;
		public Vector3 worldVelocity { get; set; }
	}

	public class ParticleSystem : Component { public float emissionRate { get; set; } }

	public class TextMesh : Component { public string text { get; set; } }

	public class AnimationState : TrackedReference { public int layer { get; set; } }

	public class Animation : Behaviour {
		Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
		// Not Unity's: the clip last played ("" for the default clip), null before any.
		public string lastPlayed;
		public bool Play() { lastPlayed = ""; return true; }
		/// <summary>
		/// Always true here, while Unity returns false when it has no clip of that name.
		/// </summary>
		public bool Play(string name) { lastPlayed = name; return true; }
		/// <summary>
		/// An unknown name makes and keeps a new state here, while Unity gives null.
		/// </summary>
		public AnimationState this[string name] { get {
			AnimationState s;
			if (!states.TryGetValue(name, out s)) states[name] = s = new AnimationState();
			return s;
		} }
	}

	public class AudioClip : Object {
		public int samples { get; set; }
		public int frequency { get; set; } = 44100;
	}

	public class AudioSource : Behaviour {
		bool playing;
		double start;
		public AudioClip clip { get; set; }
		public bool loop { get; set; }
		public float volume { get; set; } = 1;
		public float pitch { get; set; } = 1;

		// The play position in samples from Time.time, or -1 when not playing.
		long Position() {
			if (!playing || clip == null) return -1;
			// Position advances one second per second of Time.time whatever pitch is, while in
			// Unity pitch changes the playback speed.
			long s = (long)System.Math.Max(0, System.Math.Round((Time.time - start) * clip.frequency));
			if (loop) return clip.samples > 0 ? s % clip.samples : 0;
			return s < clip.samples ? s : -1;
		}
		public bool isPlaying { get { return Position() >= 0; } }
		public int timeSamples { get { return (int)System.Math.Max(0, Position()); } }
		public void Play() { Play(0); }
		// The delay is in samples at 44.1 kHz.
		public void Play(ulong delay) { playing = true; start = Time.time + delay / 44100.0; }
		public void Stop() { playing = false; }
	}
}
