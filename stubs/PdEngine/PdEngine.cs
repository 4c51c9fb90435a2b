// Stand-in for the Pure Data engine (libpd) running the game's patches: instances, messages, callbacks, one-shot voices, samples and the audio clock.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

public class PdMessage {
	public string Receiver, Selector;
	public object[] Args; // floats and strings
	public int Block; // messages that reached the engine together share it

	public PdMessage (string receiver, string selector, params object[] args) {
		Receiver = receiver;
		Selector = selector;
		Args = args;
	}

	public override string ToString () {
		return string.Join(" ", new object[] { Receiver, Selector }.Concat(Args)
			.Select(a => a is float ? ((float)a).ToString(CultureInfo.InvariantCulture) : a.ToString()).ToArray());
	}
}

// An object put on a canvas: "obj x y <abstraction> <name> <args...>" sent to "pd-<canvas>".
public class PdInstance {
	public string Canvas, Abstraction, Name;
	public object[] Args;
}

public static class PdEngine {
	public const int SampleRate = 44100, BlockSize = 2048; // a block is 1024 frames of interleaved stereo

	public static readonly List<PdMessage> Messages = new List<PdMessage>();
	public static readonly List<PdInstance> Instances = new List<PdInstance>();
	public static readonly Dictionary<string, string> Prepared = new Dictionary<string, string>(); // sample component -> file
	public static readonly Dictionary<string, float> Loaded = new Dictionary<string, float>(); // sample component -> length in seconds
	public static bool HighLatency { get; private set; }
	public static int FadeOuts { get; private set; }
	public static long Frames { get { return blocks * (BlockSize / 2); } }
	public static TextWriter Log;

	class Voice {
		public string sample;
		public float speed = 1f;
		public long stopAt = -1;
	}

	static Dictionary<string, Action<object[]>> handlers = new Dictionary<string, Action<object[]>>();
	static Dictionary<string, Voice> voices = new Dictionary<string, Voice>();
	static Action<float[]> recording;
	static double time;
	static long blocks;
	static int block;

	public static List<PdMessage> Sent (string receiver) {
		return Messages.FindAll(m => m.Receiver == receiver);
	}

	// Each handler bound to a receiver gets its messages, as each [receive] of that name does in Pd.
	public static void Bind (string receiver, Action<object[]> handler) {
		Action<object[]> bound;
		handlers.TryGetValue(receiver, out bound);
		handlers[receiver] = bound + handler;
	}

	public static void Unbind (string receiver) {
		handlers.Remove(receiver);
	}

	public static void Unbind (string receiver, Action<object[]> handler) {
		Action<object[]> bound;
		if (handlers.TryGetValue(receiver, out bound) && (bound -= handler) != null) {
			handlers[receiver] = bound;
		} else {
			handlers.Remove(receiver);
		}
	}

	public static void Send (IList<PdMessage> messages) {
		block++;
		foreach (PdMessage m in messages) {
			m.Block = block;
			Messages.Add(m);
		}
		foreach (PdMessage m in messages) {
			if (Log != null) {
				Log.WriteLine("pd: " + m);
			}
			if (m.Receiver.StartsWith("pd-")) {
				Canvas(m.Receiver.Substring(3), m);
			}
			foreach (var v in voices) {
				if (m.Receiver.StartsWith(v.Key + "-")) {
					Play(v.Value, m.Receiver.Substring(v.Key.Length + 1), m.Args);
					break;
				}
			}
			Action<object[]> handler;
			if (handlers.TryGetValue(m.Receiver, out handler)) {
				handler(m.Args);
			}
		}
	}

	static void Canvas (string canvas, PdMessage m) {
		if (m.Selector == "obj") {
			PdInstance i = new PdInstance { Canvas = canvas, Abstraction = (string)m.Args[2], Name = m.Args[3] as string, Args = m.Args.Skip(4).ToArray() };
			Instances.Add(i);
			if (i.Abstraction.StartsWith("one-shot")) {
				voices[i.Name] = new Voice();
			}
		} else if (m.Selector == "clear") {
			foreach (PdInstance i in Instances.FindAll(i => i.Canvas == canvas)) {
				Instances.Remove(i);
				voices.Remove(i.Name);
			}
		}
	}

	// What a one-shot voice patch does with its messages: it plays its sample once and then sends "stopped".
	static void Play (Voice v, string method, object[] args) {
		if (method == "set-sample") {
			v.sample = (string)args[0];
		} else if (method == "set-speed") {
			v.speed = (float)args[0];
		} else if (method == "play") {
			float length;
			Loaded.TryGetValue(v.sample ?? "", out length);
			v.stopAt = Frames + (long)(length / v.speed * SampleRate);
		} else if (method == "stop" && v.stopAt >= 0) {
			v.stopAt = Math.Min(v.stopAt, Frames + (long)((float)args[0] / 1000f * SampleRate));
		}
	}

	// The audio clock: the game advances it; each 1024 frames make a block of silence.
	public static void Advance (float seconds) {
		time += seconds;
		while ((blocks + 1) * (BlockSize / 2) <= time * SampleRate) {
			blocks++;
			if (recording != null) {
				recording(new float[BlockSize]);
			}
		}
		foreach (var v in voices.Where(v => v.Value.stopAt >= 0 && v.Value.stopAt <= Frames).OrderBy(v => v.Value.stopAt).ToList()) {
			v.Value.stopAt = -1;
			Send(new[] { new PdMessage(v.Key + "-stopped", "bang") });
		}
	}

	public static void StartRecording (Action<float[]> output) {
		recording = output;
	}

	public static void StopRecording () {
		recording = null;
	}

	public static bool SetHighLatency (bool on) {
		HighLatency = on;
		return true;
	}

	public static void FadeOut () {
		FadeOuts++;
	}

	public static void PrepareSample (string path, string component) {
		Prepared[component] = path;
	}

	public static void LoadSample (string path, string component) {
		Prepared[component] = path;
		Loaded[component] = WavLength(path);
	}

	public static void UnloadSample (string path) {
		foreach (var p in Prepared.Where(p => p.Value == path)) {
			Loaded.Remove(p.Key);
		}
	}

	// Seconds of audio in a WAV file: the data chunk's size over the fmt chunk's bytes per second; 0 when missing.
	static float WavLength (string path) {
		if (!File.Exists(path)) {
			return 0f;
		}
		using (BinaryReader r = new BinaryReader(File.OpenRead(path))) {
			r.ReadBytes(12);
			int bytesPerSecond = 0;
			while (r.BaseStream.Position + 8 <= r.BaseStream.Length) {
				string id = Encoding.ASCII.GetString(r.ReadBytes(4));
				int size = r.ReadInt32();
				long next = r.BaseStream.Position + size + (size & 1);
				if (id == "fmt ") {
					r.ReadBytes(8);
					bytesPerSecond = r.ReadInt32();
				} else if (id == "data") {
					return bytesPerSecond > 0 ? (float)size / bytesPerSecond : 0f;
				}
				r.BaseStream.Position = next;
			}
		}
		return 0f;
	}

	public static void Reset () {
		Messages.Clear();
		Instances.Clear();
		Prepared.Clear();
		Loaded.Clear();
		handlers.Clear();
		voices.Clear();
		recording = null;
		HighLatency = false;
		FadeOuts = 0;
		time = 0;
		blocks = 0;
		block = 0;
	}
}
