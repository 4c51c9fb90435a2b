// Stand-in for the Unity engine (UnityEngine): the object model, the frame loop, coroutines, Transform, Time, Application, Screen, Debug, and the host API (Engine).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }
	[Flags] public enum HideFlags { None = 0, HideInHierarchy = 1 }
	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, LinuxPlayer = 13 }

	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
	}

	public class Object
	{
		string objectName;
		internal bool destroyed;
		public HideFlags hideFlags { get; set; }

		public virtual string name { get { return objectName; } set { objectName = value; } }

		internal static bool IsNull(Object o) { return (object)o == null || o.destroyed; }
		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			return an || bn ? an && bn : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }
		public override bool Equals(object o) { return o is Object ? this == (Object)o : o == null && IsNull(this); }
		public override int GetHashCode() { return base.GetHashCode(); }
		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		public static Object Instantiate(Object original) { return Cloner.Clone(original, null, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Cloner.Clone(original, position, rotation); }
		public static void Destroy(Object obj) { if (!IsNull(obj)) Engine.destroyQueue.Add(obj); }
		public static Object[] FindObjectsOfType(Type type)
		{
			if (type == typeof(GameObject)) return Engine.objects.Where(g => g.activeInHierarchy).ToArray();
			var found = Engine.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).Where(c => !c.destroyed && type.IsInstanceOfType(c)).ToArray();
			var result = (Object[])Array.CreateInstance(type, found.Length);
			Array.Copy(found, result, found.Length);
			return result;
		}
	}

	public class ScriptableObject : Object
	{
		/// <summary>
		/// No Awake or OnEnable runs on the new instance here, while Unity calls both.
		/// </summary>
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)Activator.CreateInstance(typeof(T), true); }
	}

	public class TrackedReference
	{
		public static implicit operator bool(TrackedReference r) { return r != null; }
	}

	public static class Resources
	{
		static Dictionary<string, Object> loaded = new Dictionary<string, Object>();

		// A blank placeholder of the asked type: the game's assets are not here.
		public static Object Load(string path, Type systemTypeInstance)
		{
			Object o;
			// Unity returns null when nothing is found at the path; this stub never returns null.
			if (!loaded.TryGetValue(path, out o) || o == null)
			{
				o = (Object)Activator.CreateInstance(systemTypeInstance, true);
				o.name = path;
				loaded[path] = o;
			}
			return o;
		}
	}

	public sealed class GameObject : Object
	{
		internal List<Component> components = new List<Component>();
		bool active = true;
		public string tag = "Untagged";
		public int layer;
		public Transform transform { get; private set; }

		public GameObject() : this("New Game Object") { }
		public GameObject(string name)
		{
			this.name = name;
			Engine.objects.Add(this);
			transform = new Transform();
			transform.gameObject = this;
			components.Add(transform);
		}

		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy { get { return active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

		public void SetActive(bool value)
		{
			if (active == value) return;
			bool wasActive = activeInHierarchy;
			active = value;
			if (value) Engine.AwakeHierarchy(this);
			else
			{
				if (wasActive) Engine.DisableHierarchy(this);
				Engine.StopCoroutines(c => c.owner.gameObject == this || c.owner.transform.IsChildOf(transform));
			}
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type componentType)
		{
			foreach (RequireComponent r in componentType.GetCustomAttributes(typeof(RequireComponent), true))
				if (GetComponent(r.m_Type0) == null) AddComponent(r.m_Type0);
			var c = (Component)Activator.CreateInstance(componentType, true);
			Cloner.InitSerialized(c);
			c.gameObject = this;
			components.Add(c);
			Engine.Register(c);
			if (activeInHierarchy) Engine.Awake(c);
			return c;
		}

		public Component GetComponent(Type type) { return components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c)); }
		public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }
		public T[] GetComponents<T>() where T : Component { return components.OfType<T>().Where(c => !c.destroyed).ToArray(); }

		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			foreach (var c in components.ToArray())
			{
				if (c.destroyed || !(c is MonoBehaviour)) continue;
				var m = Engine.FindMethod(c.GetType(), methodName);
				if (m == null) continue;
				received = true;
				Engine.Invoke(c, m, m.GetParameters().Length == 0 ? null : new[] { value });
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public static GameObject Find(string name)
		{
			var path = name.TrimStart('/').Split('/');
			foreach (var g in Engine.objects.ToArray())
			{
				if (!g.activeInHierarchy || g.name != path[path.Length - 1]) continue;
				var t = g.transform;
				int i = path.Length - 1;
				while (i > 0 && t.parent != null && t.parent.name == path[i - 1]) { t = t.parent; i--; }
				if (i == 0 && (!name.StartsWith("/") || t.parent == null)) return g;
			}
			return null;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
		public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }

		public T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }
		public T[] GetComponents<T>() where T : Component { return gameObject.GetComponents<T>(); }
		public T GetComponentInChildren<T>() where T : Component
		{
			var own = transform.gameObject.activeInHierarchy ? GetComponent<T>() : null;
			if (own != null) return own;
			foreach (Transform child in transform)
			{
				var found = child.GetComponentInChildren<T>();
				if (found != null) return found;
			}
			return null;
		}
		public T[] GetComponentsInChildren<T>() where T : Component
		{
			var list = new List<T>();
			Collect(transform, list);
			return list.ToArray();
		}
		static void Collect<T>(Transform t, List<T> list) where T : Component
		{
			if (!t.gameObject.activeInHierarchy) return;
			list.AddRange(t.gameObject.GetComponents<T>());
			foreach (Transform child in t) Collect(child, list);
		}

		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public ParticleEmitter particleEmitter { get { return GetComponent<ParticleEmitter>(); } }

		public bool CompareTag(string tag) { return gameObject.tag == tag; }
		public void SendMessage(string methodName, SendMessageOptions options) { gameObject.SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { gameObject.SendMessage(methodName, value, options); }
	}

	public class Behaviour : Component
	{
		/// <summary>
		/// A plain field: changing it calls neither OnEnable nor OnDisable, which Unity calls when
		/// enabled changes on an active object.
		/// </summary>
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awakened, started;

		public static void print(object message) { Debug.Log(message); }

		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine, null); }
		public Coroutine StartCoroutine(string methodName, object value)
		{
			// A name with no matching method leaves m null and throws here; Unity logs an error
			// and starts nothing instead.
			var m = Engine.FindMethod(GetType(), methodName);
			var routine = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value });
			return Engine.StartCoroutine(this, routine, methodName);
		}
		public void StopCoroutine(string methodName) { Engine.StopCoroutines(c => c.owner == this && c.methodName == methodName); }
		public void StopAllCoroutines() { Engine.StopCoroutines(c => c.owner == this); }
	}

	public class YieldInstruction { }
	public sealed class WaitForFixedUpdate : YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
	}
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string methodName;
		internal object waitFor;
		internal float resumeTime;
		internal int resumeAfterFrame;
		internal bool finished;
	}

	public class Transform : Component, IEnumerable
	{
		Vector3 localPos = Vector3.zero, localScl = Vector3.one;
		Quaternion localRot = Quaternion.identity;
		Transform parentTransform;
		internal List<Transform> children = new List<Transform>();

		public Vector3 localPosition { get { return localPos; } set { localPos = value; } }
		public Quaternion localRotation { get { return localRot; } set { localRot = value; } }
		public Vector3 localScale { get { return localScl; } set { localScl = value; } }
		public Vector3 localEulerAngles { get { return localRot.eulerAngles; } set { localRot = Quaternion.Euler(value); } }

		public Vector3 position
		{
			get { return parentTransform == null ? localPos : parentTransform.TransformPoint(localPos); }
			set { localPos = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { return parentTransform == null ? localRot : parentTransform.rotation * localRot; }
			set { localRot = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } }
		public Vector3 lossyScale { get { return parentTransform == null ? localScl : Vector3.Scale(parentTransform.lossyScale, localScl); } }
		public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value, Vector3.up); } }
		public Vector3 right { get { return rotation * Vector3.right; } }
		public Vector3 up { get { return rotation * Vector3.up; } }

		public Transform parent
		{
			get { return parentTransform; }
			set
			{
				Vector3 p = position, s = lossyScale;
				Quaternion r = rotation;
				if (parentTransform != null) parentTransform.children.Remove(this);
				parentTransform = value;
				if (value != null) value.children.Add(this);
				position = p;
				rotation = r;
				if (value != null) { var ps = value.lossyScale; s = new Vector3(s.x / ps.x, s.y / ps.y, s.z / ps.z); }
				localScl = s;
			}
		}
		internal void SetParentLocal(Transform p) { parentTransform = p; if (p != null) p.children.Add(this); }
		public bool IsChildOf(Transform t) { for (var p = this; p != null; p = p.parentTransform) if (p == t) return true; return false; }

		public Matrix4x4 localToWorldMatrix
		{
			get
			{
				var m = Matrix4x4.TRS(localPos, localRot, localScl);
				return parentTransform == null ? m : parentTransform.localToWorldMatrix * m;
			}
		}
		public Matrix4x4 worldToLocalMatrix { get { return localToWorldMatrix.inverse; } }
		public Vector3 TransformPoint(Vector3 p) { return localToWorldMatrix.MultiplyPoint3x4(p); }
		public Vector3 InverseTransformPoint(Vector3 p) { return worldToLocalMatrix.MultiplyPoint3x4(p); }
		public Vector3 TransformDirection(Vector3 d) { return rotation * d; }
		public void LookAt(Transform target) { LookAt(target.position); }
		public void LookAt(Vector3 worldPosition)
		{
			var d = worldPosition - position;
			if (d.sqrMagnitude > 0f) rotation = Quaternion.LookRotation(d, Vector3.up);
		}

		public Transform Find(string name)
		{
			var t = this;
			foreach (var part in name.Split('/'))
			{
				t = t.children.FirstOrDefault(c => !c.destroyed && c.name == part);
				if (t == null) return null;
			}
			return t;
		}
		public IEnumerator GetEnumerator() { return children.Where(c => !c.destroyed).ToList().GetEnumerator(); }
	}

	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static float fixedDeltaTime { get; set; }
		public static int frameCount { get; internal set; }
		/// <summary>
		/// With FrameStep above zero, this gives the summed frame steps rather than real elapsed
		/// time as in Unity.
		/// </summary>
		public static float realtimeSinceStartup { get { return Engine.FrameStep > 0f ? Engine.unscaledTime : (float)Engine.clock.Elapsed.TotalSeconds; } }
	}

	public struct Resolution
	{
		public int width { get; set; }
		public int height { get; set; }
		public int refreshRate { get; set; }
	}

	// Screen state; width, height and the resolutions are what the host's display would give.
	public static class Screen
	{
		public static int width { get; set; }
		public static int height { get; set; }
		public static bool fullScreen { get; set; }
		public static bool lockCursor { get; set; }
		public static bool showCursor { get; set; }
		public static Resolution[] resolutions { get; set; }
		/// <summary>
		/// The refresh rate is always 60 here; Unity reports the display's actual rate.
		/// </summary>
		public static Resolution currentResolution { get { return new Resolution { width = width, height = height, refreshRate = 60 }; } }
		public static void SetResolution(int width, int height, bool fullscreen) { Screen.width = width; Screen.height = height; fullScreen = fullscreen; }
		internal static void Reset()
		{
			width = 1280; height = 720; fullScreen = false; lockCursor = false; showCursor = true;
			resolutions = new[] { new Resolution { width = 1024, height = 768, refreshRate = 60 }, new Resolution { width = 1280, height = 720, refreshRate = 60 }, new Resolution { width = 1920, height = 1080, refreshRate = 60 } };
		}
	}

	// dataPath, streamingAssetsPath, platform and isEditor are settings of the host.
	public static class Application
	{
		public static string dataPath { get; set; }
		public static string streamingAssetsPath { get; set; }
		public static RuntimePlatform platform { get; set; }
		public static bool isEditor { get; set; }
		public static string loadedLevelName { get; internal set; }
		public static int targetFrameRate { get; set; }

		public static void Quit() { Engine.Quit(); }
		/// <summary>
		/// Only prints the URL; Unity opens it in the system's browser.
		/// </summary>
		public static void OpenURL(string url) { Console.WriteLine("OpenURL: " + url); }
		public static void LoadLevel(string name) { LoadLevelAsync(name); }
		public static AsyncOperation LoadLevelAsync(string name)
		{
			Engine.pendingScene = name;
			return Engine.pendingLoad = new AsyncOperation();
		}

		// No renderer: writes a blank (black) PNG of the screen's size.
		public static void CaptureScreenshot(string filename, int superSize)
		{
			int w = Screen.width * Math.Max(1, superSize), h = Screen.height * Math.Max(1, superSize);
			var raw = new byte[(w * 3 + 1) * h];
			var png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			var ihdr = new MemoryStream();
			WriteInt(ihdr, w); WriteInt(ihdr, h); ihdr.Write(new byte[] { 8, 2, 0, 0, 0 }, 0, 5);
			WriteChunk(png, "IHDR", ihdr.ToArray());
			var z = new MemoryStream();
			z.WriteByte(0x78); z.WriteByte(0x9C);
			using (var d = new DeflateStream(z, CompressionMode.Compress, true)) d.Write(raw, 0, raw.Length);
			uint a = 1, b = 0;
			foreach (var x in raw) { a = (a + x) % 65521; b = (b + a) % 65521; }
			WriteInt(z, (int)(b << 16 | a));
			WriteChunk(png, "IDAT", z.ToArray());
			WriteChunk(png, "IEND", new byte[0]);
			File.WriteAllBytes(filename, png.ToArray());
		}
		static void WriteInt(Stream s, int v) { s.Write(new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v }, 0, 4); }
		static void WriteChunk(Stream s, string type, byte[] data)
		{
			WriteInt(s, data.Length);
			var body = System.Text.Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
			s.Write(body, 0, body.Length);
			uint crc = 0xFFFFFFFF;
			foreach (var x in body)
			{
				crc ^= x;
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
			}
			WriteInt(s, (int)~crc);
		}
	}

	public static class Debug
	{
		static readonly object gate = new object();
		/// <summary>
		/// Settable here; in Unity it is read-only and reflects how the player was built.
		/// </summary>
		public static bool isDebugBuild { get; set; }

		static void Write(string prefix, object message)
		{
			lock (gate) Console.WriteLine(prefix + message);
		}
		public static void Log(object message) { Write("", message); }
		/// <summary>
		/// The context is ignored here; Unity uses it to highlight that object in the Editor.
		/// </summary>
		public static void Log(object message, Object context) { Write("", message); }
		public static void LogWarning(object message) { Write("Warning: ", message); }
		public static void LogWarning(object message, Object context) { Write("Warning: ", message); }
		public static void LogError(object message) { Write("Error: ", message); }
		public static void LogError(object message, Object context) { Write("Error: ", message); }
		public static void LogException(Exception exception) { Write("Exception: ", exception); }
		/// <summary>
		/// Both draw calls do nothing here; Unity draws the line in the Scene view.
		/// </summary>
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
		public static void DrawLine(Vector3 start, Vector3 end) { }
	}

	// The host's side of the engine: scenes registered by name, the frame loop and its clock.
	public static class Engine
	{
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static List<Object> destroyQueue = new List<Object>();
		static List<Coroutine> coroutines = new List<Coroutine>();
		static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static Dictionary<Type, Dictionary<string, MethodInfo>> methods = new Dictionary<Type, Dictionary<string, MethodInfo>>();
		internal static System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
		internal static float unscaledTime, fixedTime;
		static double lastFrame;
		static bool inFrame;
		internal static string pendingScene;
		internal static AsyncOperation pendingLoad;

		/// <summary>Seconds of game time per frame; 0 runs on the real clock.</summary>
		public static float FrameStep = 0f;
		public static bool Running { get; private set; }

		static Engine() { Reset(); }

		public static void RegisterScene(string name, Action build) { scenes[name] = build; }

		/// <summary>Destroys the scene's objects and builds the scene registered under that name.</summary>
		public static void LoadScene(string name)
		{
			foreach (var g in objects.ToArray()) DestroyNow(g);
			Application.loadedLevelName = name;
			Action build;
			if (scenes.TryGetValue(name, out build)) build();
			else Debug.LogError("Level '" + name + "' (-1) couldn't be loaded");
		}

		public static void Reset()
		{
			foreach (var g in objects.ToArray()) DestroyNow(g);
			objects.Clear(); behaviours.Clear(); destroyQueue.Clear(); coroutines.Clear(); scenes.Clear();
			Time.time = Time.deltaTime = unscaledTime = fixedTime = 0f;
			Time.fixedDeltaTime = 0.02f;
			Time.frameCount = 0;
			lastFrame = clock.Elapsed.TotalSeconds;
			pendingScene = null;
			Running = true;
			var here = AppDomain.CurrentDomain.BaseDirectory;
			Application.dataPath = Path.Combine(here, "Data");
			Application.streamingAssetsPath = Path.Combine(here, "StreamingAssets");
			Application.platform = RuntimePlatform.LinuxPlayer;
			Application.isEditor = false;
			Application.loadedLevelName = "";
			Debug.isDebugBuild = false;
			Screen.Reset();
			Input.Clear();
			Random.Reset();
		}

		// As in Unity, quitting also destroys the scene, so OnDestroy runs; inside a frame, at its end.
		internal static void Quit()
		{
			foreach (var b in behaviours.ToArray()) Call(b, "OnApplicationQuit");
			Running = false;
			if (!inFrame) DestroyScene();
		}

		static void DestroyScene() { foreach (var g in objects.ToArray()) DestroyNow(g); }

		/// <summary>Runs one frame: input, fixed steps with physics, Start, Update, coroutines, LateUpdate, rendering, OnGUI, then destruction and scene loads (after Quit, the scene destroyed).</summary>
		public static void Frame()
		{
			double now = clock.Elapsed.TotalSeconds;
			// A real-clock frame is capped at 0.1 s here, while Unity's default cap
			// (Time.maximumDeltaTime) is a third of a second.
			float dt = FrameStep > 0f ? FrameStep : (float)Math.Min(now - lastFrame, 0.1);
			lastFrame = now;
			inFrame = true;
			Time.frameCount++;
			unscaledTime += dt;
			Input.BeginFrame();
			RunStarts();
			while (fixedTime + Time.fixedDeltaTime <= unscaledTime + 1e-5f)
			{
				fixedTime += Time.fixedDeltaTime;
				Time.time = fixedTime;
				Time.deltaTime = Time.fixedDeltaTime;
				ForEach("FixedUpdate");
				Physics.Simulate(Time.fixedDeltaTime);
				ResumeCoroutines(true);
			}
			Time.time = unscaledTime;
			Time.deltaTime = dt;
			RunStarts();
			ForEach("Update");
			ResumeCoroutines(false);
			ForEach("LateUpdate");
			Render();
			GUI.Labels.Clear();
			foreach (var e in Event.FrameEvents())
			{
				Event.current = e;
				ForEach("OnGUI");
			}
			Event.current = null;
			EndOfFrame();
			inFrame = false;
		}

		// Each enabled camera renders: what has an enabled Renderer in its view (its position) gets OnWillRenderObject,
		// then the components on the camera's object get OnRenderImage in turn, each one's destination the next one's source.
		static void Render()
		{
			foreach (Camera cam in Object.FindObjectsOfType(typeof(Camera)))
			{
				if (!cam.enabled) continue;
				Camera.rendering = cam;
				foreach (Renderer r in Object.FindObjectsOfType(typeof(Renderer)))
					if (r.enabled && cam.Sees(r.transform.position))
						foreach (var b in r.gameObject.GetComponents<MonoBehaviour>())
							if (b.started && Live(b)) Call(b, "OnWillRenderObject");
				var effects = cam.GetComponents<MonoBehaviour>().Where(b => b.started && Live(b) && ImageEffect(b) != null).ToArray();
				var source = new RenderTexture(Screen.width, Screen.height, 24, RenderTextureFormat.ARGB32);
				for (int i = 0; i < effects.Length; i++)
				{
					var destination = i == effects.Length - 1 ? cam.targetTexture : new RenderTexture(Screen.width, Screen.height, 24, RenderTextureFormat.ARGB32);
					Invoke(effects[i], ImageEffect(effects[i]), new object[] { source, destination });
					source = destination;
				}
			}
			Camera.rendering = null;
		}

		static MethodInfo ImageEffect(MonoBehaviour b) { return b.GetType().GetMethod("OnRenderImage", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic); }

		static void EndOfFrame()
		{
			while (destroyQueue.Count > 0)
			{
				var list = destroyQueue.ToArray();
				destroyQueue.Clear();
				foreach (var o in list) DestroyNow(o);
			}
			if (!Running) { DestroyScene(); return; }
			if (pendingScene != null)
			{
				var name = pendingScene;
				var op = pendingLoad;
				pendingScene = null;
				LoadScene(name);
				op.isDone = true;
			}
		}

		internal static void Register(Component c) { var b = c as MonoBehaviour; if (b != null) behaviours.Add(b); }

		internal static void Awake(Component c)
		{
			var b = c as MonoBehaviour;
			if (b == null) return;
			if (!b.awakened) { b.awakened = true; Call(b, "Awake"); }
			if (b.enabled && !b.destroyed && b.gameObject.activeInHierarchy) Call(b, "OnEnable");
		}
		internal static void AwakeHierarchy(GameObject g)
		{
			if (!g.activeInHierarchy) return;
			foreach (var c in g.components.ToArray()) Awake(c);
			foreach (Transform child in g.transform) AwakeHierarchy(child.gameObject);
		}
		// OnDisable goes to the awake, enabled behaviours of a hierarchy that is deactivated.
		internal static void DisableHierarchy(GameObject g)
		{
			foreach (var b in g.components.OfType<MonoBehaviour>().ToArray()) if (b.awakened && b.enabled && !b.destroyed) Call(b, "OnDisable");
			foreach (Transform child in g.transform) if (child.gameObject.activeSelf) DisableHierarchy(child.gameObject);
		}

		static bool Live(MonoBehaviour b) { return !b.destroyed && b.awakened && b.enabled && b.gameObject.activeInHierarchy; }

		// Components added by a Start get theirs in the same pass.
		static void RunStarts()
		{
			for (bool more = true; more; )
			{
				more = false;
				foreach (var b in behaviours.ToArray())
					if (!b.started && Live(b)) { b.started = true; more = true; Call(b, "Start"); }
			}
		}

		static void ForEach(string message)
		{
			foreach (var b in behaviours.ToArray())
				if (b.started && Live(b)) Call(b, message);
		}

		internal static void DestroyNow(Object o)
		{
			if (Object.IsNull(o)) return;
			var g = o as GameObject;
			if (g != null)
			{
				foreach (Transform child in g.transform) DestroyNow(child.gameObject);
				foreach (var c in g.components.ToArray()) DestroyNow(c);
				if (g.transform.parent != null) g.transform.parent.children.Remove(g.transform);
				g.destroyed = true;
				objects.Remove(g);
				return;
			}
			var b = o as MonoBehaviour;
			if (b != null && b.awakened) Call(b, "OnDestroy");
			o.destroyed = true;
			var comp = o as Component;
			if (comp != null && !(comp is Transform)) comp.gameObject.components.Remove(comp);
			if (b != null) { behaviours.Remove(b); StopCoroutines(c => c.owner == b); }
		}

		internal static MethodInfo FindMethod(Type type, string name)
		{
			Dictionary<string, MethodInfo> table;
			if (!methods.TryGetValue(type, out table)) methods[type] = table = new Dictionary<string, MethodInfo>();
			MethodInfo m;
			if (!table.TryGetValue(name, out m))
			{
				for (var t = type; t != null && m == null; t = t.BaseType)
					m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.Where(x => x.Name == name && x.GetParameters().Length <= 1).OrderBy(x => x.GetParameters().Length).FirstOrDefault();
				table[name] = m;
			}
			return m;
		}

		internal static void Call(MonoBehaviour b, string message)
		{
			var m = FindMethod(b.GetType(), message);
			if (m != null && m.GetParameters().Length == 0) Invoke(b, m, null);
		}

		internal static object Invoke(object target, MethodInfo m, object[] args)
		{
			try
			{
				var result = m.Invoke(target, args);
				var routine = result as IEnumerator;
				if (routine != null && target is MonoBehaviour) StartCoroutine((MonoBehaviour)target, routine, null);
				return result;
			}
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
			return null;
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			var c = new Coroutine { owner = owner, routine = routine, methodName = methodName };
			coroutines.Add(c);
			Step(c);
			return c;
		}

		internal static void StopCoroutines(Func<Coroutine, bool> which)
		{
			foreach (var c in coroutines.Where(which).ToArray()) { c.finished = true; coroutines.Remove(c); }
		}

		static void Step(Coroutine c)
		{
			bool more;
			try { more = c.routine.MoveNext(); }
			catch (Exception e) { Debug.LogException(e); more = false; }
			if (!more) { c.finished = true; coroutines.Remove(c); return; }
			c.waitFor = c.routine.Current;
			var w = c.waitFor as WaitForSeconds;
			if (w != null) c.resumeTime = Time.time + w.seconds;
			c.resumeAfterFrame = Time.frameCount;
		}

		static void ResumeCoroutines(bool fixedStep)
		{
			foreach (var c in coroutines.ToArray())
			{
				if (c.finished || c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) continue;
				bool ready;
				if (c.waitFor is WaitForFixedUpdate) ready = fixedStep;
				else if (fixedStep) ready = false;
				else if (c.waitFor is WaitForSeconds) ready = Time.time >= c.resumeTime;
				else if (c.waitFor is AsyncOperation) ready = ((AsyncOperation)c.waitFor).isDone;
				else if (c.waitFor is Coroutine) ready = ((Coroutine)c.waitFor).finished;
				else ready = Time.frameCount > c.resumeAfterFrame;
				if (ready) Step(c);
			}
		}
	}

	// Instantiate: a deep copy of a GameObject and its children; references inside the copy point at the copies.
	static class Cloner
	{
		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			var go = original as GameObject ?? (original is Component ? ((Component)original).gameObject : null);
			if (go == null)
			{
				var copy = (Object)FormatterServices.GetUninitializedObject(original.GetType());
				CopyFields(original, copy, original.GetType(), typeof(object), new Dictionary<Object, Object>(), true);
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<Object, Object>();
			var root = CreateTree(go, null, map);
			foreach (var pair in map.ToArray())
			{
				var c = pair.Key as Component;
				if (c != null && !(c is Transform))
					CopyFields(c, pair.Value, c.GetType(), typeof(Component), map, c.GetType().Assembly == typeof(Object).Assembly);
			}
			root.name = go.name + "(Clone)";
			root.transform.position = position ?? go.transform.position;
			root.transform.rotation = rotation ?? go.transform.rotation;
			root.transform.localScale = go.transform.localScale;
			// The whole copy wakes at once, so each Awake sees the hierarchy as it stays.
			if (go.activeSelf) root.SetActive(true);
			return original is GameObject ? root : map[original];
		}

		static GameObject CreateTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
		{
			var g = new GameObject(source.name) { tag = source.tag, layer = source.layer, hideFlags = source.hideFlags };
			// The root waits inactive until every copy is in place; a child keeps its own state.
			if (parent == null || !source.activeSelf) g.SetActive(false);
			map[source] = g;
			map[source.transform] = g.transform;
			if (parent != null)
			{
				g.transform.SetParentLocal(parent);
				g.transform.localPosition = source.transform.localPosition;
				g.transform.localRotation = source.transform.localRotation;
				g.transform.localScale = source.transform.localScale;
			}
			foreach (var c in source.components)
			{
				if (c is Transform || c.destroyed) continue;
				var copy = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.gameObject = g;
				g.components.Add(copy);
				Engine.Register(copy);
				map[c] = copy;
			}
			foreach (Transform child in source.transform) CreateTree(child.gameObject, g.transform, map);
			return g;
		}

		static void CopyFields(object from, object to, Type type, Type stop, Dictionary<Object, Object> map, bool all)
		{
			for (var t = type; t != null && t != stop && t != typeof(Object); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!all && !Serialized(f)) continue;
					f.SetValue(to, CloneValue(f.GetValue(from), map, all));
				}
			if (type.IsSubclassOf(typeof(Behaviour))) ((Behaviour)to).enabled = ((Behaviour)from).enabled;
		}

		// As when a scene is loaded: serialized fields that hold nothing get empty lists, arrays, strings and objects.
		internal static void InitSerialized(object o, int depth = 0)
		{
			for (var t = o.GetType(); depth < 7 && t != null && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					var ft = f.FieldType;
					if (f.GetValue(o) != null || !Serialized(f) || typeof(Object).IsAssignableFrom(ft)) continue;
					if (ft == typeof(string)) f.SetValue(o, "");
					else if (ft.IsArray) f.SetValue(o, Array.CreateInstance(ft.GetElementType(), 0));
					else if (ft.IsClass && ft.GetConstructor(Type.EmptyTypes) != null) { var v = Activator.CreateInstance(ft); if (!(v is IList)) InitSerialized(v, depth + 1); f.SetValue(o, v); }
				}
		}

		static bool Serialized(FieldInfo f) { return !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && Serializable(f.FieldType); }
		static bool Serializable(Type t)
		{
			if (t.IsArray) return Serializable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
			return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || t.IsSerializable && !typeof(Delegate).IsAssignableFrom(t);
		}

		static object CloneValue(object v, Dictionary<Object, Object> map, bool all)
		{
			if (v == null || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum) return v;
			var o = v as Object;
			if (o != null) { Object mapped; return map.TryGetValue(o, out mapped) ? mapped : o; }
			var array = v as Array;
			if (array != null)
			{
				var copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++) copy.SetValue(CloneValue(array.GetValue(i), map, all), i);
				return copy;
			}
			var type = v.GetType();
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				var list = (IList)Activator.CreateInstance(type);
				foreach (var item in (IList)v) list.Add(CloneValue(item, map, all));
				return list;
			}
			var dictionary = v as IDictionary;
			if (dictionary != null)
			{
				var copy = (IDictionary)Activator.CreateInstance(type);
				foreach (DictionaryEntry e in dictionary) copy[e.Key] = CloneValue(e.Value, map, all);
				return copy;
			}
			if (type.IsValueType || !type.IsSerializable || v is Delegate || type.Namespace != null && type.Namespace.StartsWith("System")) return v;
			var clone = FormatterServices.GetUninitializedObject(type);
			CopyFields(v, clone, type, typeof(object), map, all);
			return clone;
		}
	}
}
