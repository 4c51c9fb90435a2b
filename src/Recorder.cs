using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class Recorder : MonoBehaviour {

#if !UNITY_WEBPLAYER

	WavWriter writer;

	public Interpolator buttonInterpolator, recordingPrimedInterpolator, recordingInterpolator, tempoInterpolator;
	
	public static string RecordingPath {
		get {
			return GameState.GetPath("Recordings");
		}
	}
	
	void Start () {
		buttonInterpolator.Stopped += (a) => {
			if (buttonInterpolator.Value == 1f) {
				if (recordingInterpolator.Value == 1f) {
					StopRecording();
				} else if (tempoInterpolator.TargetValue == 1f) {
					StartRecording();
				} else {
					recordingPrimedInterpolator.MoveTo(1f);
				}
				buttonInterpolator.MoveTo(0f);
			}
		};
		tempoInterpolator.TargetChanged += (a) => {
			if (tempoInterpolator.TargetValue == 1f && recordingPrimedInterpolator.TargetValue == 1f) {
				StartRecording();
			}
			if (tempoInterpolator.TargetValue == 0f && recordingInterpolator.TargetValue == 1f) {
				StopRecording();
			}
		};
	}

	void HandleMessages () {
		List<string> messages = new List<string>();
		string msg;
		while (writer != null && (msg = writer.GetMessage()) != null) {
			messages.Add(msg);
		}
		if (messages.Count > 0) {
			Debug.Log(string.Join(string.Empty, messages.ToArray()));
		}
	}
	
	void StartRecording () {
		recordingInterpolator.MoveTo(1f);
		recordingPrimedInterpolator.MoveTo(0f);
		LocklessQueue<float[]> outputQueue = new LocklessQueue<float[]>(1024);
		string filename = Path.Combine(RecordingPath, "Recording " + DateTime.Now.ToString("yyyy-MM-dd HH.mm.ss") + ".wav");
		Directory.CreateDirectory(Path.GetDirectoryName(filename));
		writer = new WavWriter(filename, outputQueue);
		GamePd.StartRecording(outputQueue);
		NotificationDisplay.ShowNotification(startRecordingMessage, false);
	}
	
	public string startRecordingMessage;
	public string stopRecordingMessage;

	void StopRecording () {
		recordingInterpolator.MoveTo(0f);
		GamePd.StopRecording();
		if (writer != null) {
			writer.Stop();
			HandleMessages();
			writer = null;
			NotificationDisplay.ShowNotification(stopRecordingMessage, false);
		}
	}

	void Update () {
		// Debug-only, sometimes useful.
		if (DebugMode.IsOn() && Input.GetKeyDown("[") && recordingInterpolator.TargetValue == 0f) {
			StartRecording();
		}
		if (DebugMode.IsOn() && Input.GetKeyDown("]") && recordingInterpolator.TargetValue == 1f) {
			StopRecording();
		}
		HandleMessages();
	}
	
	void OnDestroy () {
		StopRecording();
	}
	
#endif

}
