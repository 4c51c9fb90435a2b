using System;
using System.Collections.Generic;

/// <summary>
/// The game's front end to the embedded Pure Data engine: messages to its receivers, atomic blocks,
/// samples, latency, fading and recording of its output.
/// </summary>
public static class GamePd {

	/// <summary>
	/// A message made now and sent later; numbers become floats and strings symbols.
	/// </summary>
	public class Message {
		public readonly string receiver;
		public readonly string selector;
		public readonly object[] args;

		public Message (string receiver, string selector, params object[] args) {
			this.receiver = receiver;
			this.selector = selector;
			this.args = new object[args.Length];
			for (int i = 0; i < args.Length; i++) {
				this.args[i] = args[i] is string ? args[i] : Convert.ToSingle(args[i]);
			}
		}
	}

	public delegate void MessageAction (Message message);

	private static int atomicDepth;
	private static List<Message> atomicBlock = new List<Message>();

	public static void SendPdMessage (string receiver, string selector, params object[] args) {
		SendPdMessage(new Message(receiver, selector, args));
	}

	/// <summary>
	/// Inside an atomic block the message waits until the outermost block ends.
	/// </summary>
	public static void SendPdMessage (Message message) {
		atomicBlock.Add(message);
		if (atomicDepth == 0) {
			Flush();
		}
	}

	public static void BeginAtomicMessageBlock () {
		atomicDepth++;
	}

	public static void EndAtomicMessageBlock () {
		if (--atomicDepth == 0) {
			Flush();
		}
	}

	private static void Flush () {
		List<PdMessage> block = atomicBlock.ConvertAll(m => new PdMessage(m.receiver, m.selector, m.args));
		atomicBlock.Clear();
		PdEngine.Send(block);
	}

	/// <summary>
	/// Runs the engine for the given time: its audio clock and the messages it sends back.
	/// </summary>
	public static void Process (float seconds) {
		PdEngine.Advance(seconds);
	}

	public static void FadeOutAudio () {
		PdEngine.FadeOut();
	}

	public static bool GetUsingHighLatency () {
		return PdEngine.HighLatency;
	}

	/// <summary>
	/// Returns whether the engine took the change.
	/// </summary>
	public static bool SetHighLatency (bool highLatency) {
		return PdEngine.SetHighLatency(highLatency);
	}

	/// <summary>
	/// The engine's output, blocks of interleaved stereo, goes to the queue until StopRecording; a
	/// block that finds the queue full is dropped, since the audio thread cannot wait.
	/// </summary>
	public static void StartRecording (LocklessQueue<float[]> output) {
		PdEngine.StartRecording(delegate(float[] block) {
			if (output.WriteAvailable > 0) {
				output.Enqueue(block);
			}
		});
	}

	public static void StopRecording () {
		PdEngine.StopRecording();
	}

	public static void game_pd_prepare_sample (string path, string componentName) {
		PdEngine.PrepareSample(path, componentName);
	}

	public static void game_pd_load_sample (string path, string componentName) {
		PdEngine.LoadSample(path, componentName);
	}

	public static void game_pd_unload_sample (string path) {
		PdEngine.UnloadSample(path);
	}
}
