// Jobs 14, 15 and 16: what plays recorded to a WAV file, a recording encoded and uploaded through the helper
// programs, and achievements kept by Steam's library, all in a fresh save folder.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Xunit;

namespace GameTests;
using Assert = Xunit.Assert;
using Achievement = SteamManager.Achievement;

/// <summary>
/// Every test gets its own temporary folder. The constructor points the save paths and the
/// achievement file there and resets statics through reflection. Dispose turns the flags off again
/// and deletes the folder.
/// </summary>
public class RecordingTests : World, IDisposable
{
	/// <summary>
	/// A new GUID per instance, and xUnit makes one instance per test, so no two tests share a
	/// folder.
	/// </summary>
	readonly string dir = Path.Combine(Path.GetTempPath(), "recording-test-" + Guid.NewGuid().ToString("N"));
	/// <summary>
	/// The file named by the environment variable. Achievements that reach the store are read back
	/// from it, one name per line.
	/// </summary>
	string Kept => Path.Combine(dir, "steam.txt");

	public RecordingTests()
	{
		Directory.CreateDirectory(dir);
		Environment.SetEnvironmentVariable("STEAM_STANDIN_FILE", Kept);
		Static(typeof(GameState), "saveStatePath", dir);
		Static(typeof(GameState), "progressSaveStatePath", dir);
		// Clearing the uploader path and the user name makes each test start logged out.
		Static(typeof(YoutubeUploadController), "uploaderPath", null);
		typeof(YoutubeUploadController).GetProperty("UserName").SetValue(null, null);
		SteamOff();
		Static(typeof(DebugMode), "on", false);
		// The queue is static, so it is emptied here; otherwise one test's achievements would
		// carry into the next.
		Queued.Clear();
		PdEngine.Reset();
	}

	static void SteamOff() { foreach (var f in new[] { "initialized", "statsInitialized", "shutdown", "usingSteam" }) Static(typeof(SteamManager), f, false); }

	public override void Dispose()
	{
		base.Dispose();
		SteamOff();
		// An IOException, such as one from a file still held open, leaves the folder behind
		// instead of failing the test.
		try { Directory.Delete(dir, true); } catch (IOException) { }
	}

	static void Static(Type t, string field, object value) { t.GetField(field, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, value); }
	static List<Achievement> Queued => (List<Achievement>)typeof(SteamManager).GetField("queuedAchievements", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);

	static void Build()
	{
		Scene.BuildLogic();
		Scene.MakeRecording();
		Scene.Activate();
		Run(0.5f);
	}

	/// <summary>
	/// Moves the button's interpolator to 1, then waits a second and a half for the press to take
	/// effect.
	/// </summary>
	static void Click(Interpolator button) { button.MoveTo(1); Run(1.5f); }

	/// <summary>
	/// The key is held for one frame and released for one, so it is seen going down exactly once.
	/// </summary>
	static void Key(string key) { Input.SetKey(key, true); Frames(1); Input.SetKey(key, false); Frames(1); }

	// Frames run while real time passes, for the helper programs working beside the game.
	static void RunUntil(Func<bool> done)
	{
		// Sleeps 5 ms between frames so the helper programs get real time to work. After 60
		// seconds it stops waiting, and the assertions that follow then fail.
		for (var clock = Stopwatch.StartNew(); !done() && clock.Elapsed.TotalSeconds < 60; Thread.Sleep(5)) Frames(1);
	}

	void SteamOn()
	{
		// use_steam.txt is looked for under the streaming assets path, which now points at the
		// test folder.
		Application.streamingAssetsPath = dir;
		File.WriteAllText(Path.Combine(dir, "use_steam.txt"), "");
	}

	[Fact]
	public void TheButtonPrimesTheTempoStartsAndStopsAValidWavAsLongAsRecorded()
	{
		Build();
		Click(Scene.recordButton);
		// Clicked while the tempo is stopped, the button primes the recording but doesn't start
		// it. Starting the tempo then records, and stopping the tempo ends the file.
		Assert.Equal(new[] { 1f, 0f }, new[] { Scene.recordingPrimed.TargetValue, Scene.recording.TargetValue });
		Scene.tempo.MoveTo(1);
		Run(2f);
		Scene.tempo.MoveTo(0);
		Assert.Equal(0f, Scene.recording.TargetValue);
		var b = File.ReadAllBytes(Directory.GetFiles(Recorder.RecordingPath).Single());
		// The first 44 bytes are read as eleven little-endian ints, at offsets 0, 4 and so on up
		// to 40.
		var fields = Enumerable.Range(0, 11).Select(i => BitConverter.ToInt32(b, i * 4));
		// RIFF, size, WAVE, "fmt ", 16, PCM and 2 channels, 44100 Hz, bytes a second, 4-byte frames of 16 bits, "data", size
		Assert.Equal(new[] { 0x46464952, b.Length - 8, 0x45564157, 0x20746d66, 16, 0x20001, 44100, 176400, 0x100004, 0x61746164, b.Length - 44 }, fields);
		// 176400 bytes a second is 44100 frames of 4 bytes each, so two seconds is 352800 data
		// bytes, give or take 0.024 s.
		Assert.InRange((b.Length - 44) / 176400f, 1.976f, 2.024f); // two seconds, to within one block of the engine's output
	}

	[Fact]
	public void WhileTheTempoPlaysTheButtonStartsAndStops_TheBracketKeysOnlyInDebugMode()
	{
		Build();
		Scene.tempo.MoveTo(1);
		Click(Scene.recordButton);
		Assert.Equal(1f, Scene.recording.TargetValue);
		Click(Scene.recordButton);
		Assert.Equal(0f, Scene.recording.TargetValue);
		// Without debug mode, the bracket keys change nothing.
		Key("[");
		Assert.Equal(0f, Scene.recording.TargetValue);
		Static(typeof(DebugMode), "on", true);
		Key("[");
		Assert.Equal(1f, Scene.recording.TargetValue);
		Key("]");
		Assert.Equal(0f, Scene.recording.TargetValue);
		Key("[");
		Run(0.5f);
		Application.Quit(); // the scene destroyed: the recorder's OnDestroy ends the file
		// The newest file by last write time is the one the last bracket key started.
		var b = File.ReadAllBytes(new DirectoryInfo(Recorder.RecordingPath).GetFiles().OrderBy(f => f.LastWriteTimeUtc).Last().FullName);
		Assert.True(b.Length > 44);
		// The data size at offset 40 matches the bytes after the header, so ending the file wrote
		// its final size.
		Assert.Equal(b.Length - 44, BitConverter.ToInt32(b, 40));
	}

	[Fact]
	public void ARecordingIsListedNewestFirstEncodedUploadedAndEarnsSU1()
	{
		Build();
		Directory.CreateDirectory(Recorder.RecordingPath);
		// An empty file with an older timestamped name, placed there to show that the list puts
		// the newest first.
		File.WriteAllText(Path.Combine(Recorder.RecordingPath, "Recording 2000-01-01 00.00.00.wav"), "");
		Scene.tempo.MoveTo(1);
		Click(Scene.recordButton);
		Click(Scene.recordButton);
		MenuManager.PushMenu(Scene.recordingsMenu);
		Run(0.5f);
		var names = Scene.recordingFiles.listMesh.text.Split('\n');
		// The largest path sorts last by name, so with timestamped names it is the newest
		// recording.
		Assert.Equal(new[] { Path.GetFileNameWithoutExtension(Directory.GetFiles(Recorder.RecordingPath).Max()), "Recording 2000-01-01 00.00.00" }, names.Take(2));

		Click(Scene.loginButton.Interpolator);
		// Logging in runs a helper program; the wait ends once a user name is set.
		RunUntil(() => YoutubeUploadController.UserName != null);
		Scene.recordingFiles.Filename = names[0];
		Click(Scene.uploadButton.Interpolator);
		RunUntil(() => Queued.Count > 0);
		Run(1.5f);
		Assert.False(Scene.uploadMenu.IsOpen);
		Assert.Equal(new[] { 1f, 1f }, new[] { Scene.uploadProgress.encodeProgressInterpolator.Value, Scene.uploadProgress.uploadProgressInterpolator.Value });
		// The channel folder receives a single video, byte for byte the .webm encoded beside the
		// wav.
		var video = Directory.GetFiles(Path.Combine(dir, "YoutubeChannel"), "*.webm").Single();
		Assert.Equal(File.ReadAllBytes(Path.Combine(Recorder.RecordingPath, names[0] + ".webm")), File.ReadAllBytes(video));
		// Without StreamingAssets/use_steam.txt, Steam stays off and SU1 waits in the queue.
		Assert.Equal(new List<Achievement> { Achievement.SU1 }, Queued);
		Assert.False(File.Exists(Kept));
	}

	[Fact]
	public void AFailedEncodeShowsTheErrorMenuAndUploadsNothing()
	{
		Build();
		Directory.CreateDirectory(Recorder.RecordingPath);
		// A file that isn't a wav makes the encode fail.
		File.WriteAllText(Path.Combine(Recorder.RecordingPath, "Broken.wav"), "not a wav");
		Click(Scene.loginButton.Interpolator);
		RunUntil(() => YoutubeUploadController.UserName != null);
		MenuManager.PushMenu(Scene.recordingsMenu);
		Run(0.5f);
		Scene.recordingFiles.Filename = "Broken";
		Click(Scene.uploadButton.Interpolator);
		RunUntil(() => ErrorMenu.Instance.thisMenu.IsOpen);
		Assert.StartsWith("Error encoding", ErrorMenu.Instance.textMesh.text);
		Run(1f);
		Assert.False(Scene.uploadMenu.IsOpen);
		// Nothing is uploaded, so the channel folder is never made and no achievement is queued.
		Assert.False(Directory.Exists(Path.Combine(dir, "YoutubeChannel")));
		Assert.Empty(Queued);
	}

	[Fact]
	public void WithUseSteamAnAchievementReachedIsKeptBySteam()
	{
		SteamOn();
		Scene.Add<SteamManager>(Scene.Node("SteamManager"));
		var goal = Scene.Value("Goal", null);
		Scene.Add<InterpolatorSteamAchievement>(goal.gameObject, a => { a.interpolator = goal; a.achievement = Achievement.EC1; });
		Scene.Activate();
		Frames(1);
		goal.MoveTo(1);
		Run(2f);
		Assert.Equal(new[] { "EC1" }, File.ReadAllLines(Kept));
	}

	[Fact]
	public void AchievementsWaitForTheStatsAndADuplicateIsQueuedOnce()
	{
		SteamOn();
		Scene.Add<SteamManager>(Scene.Node("SteamManager"));
		Scene.Activate();
		// These calls come before any frame, while the stats aren't ready. SU1 and SS1 are queued
		// in order, and the second SU1 is dropped. The file appears only after the second frame,
		// and by then the queue is empty.
		SteamManager.UnlockAchievement(Achievement.SU1);
		SteamManager.UnlockAchievement(Achievement.SS1);
		SteamManager.UnlockAchievement(Achievement.SU1);
		Assert.Equal(new List<Achievement> { Achievement.SU1, Achievement.SS1 }, Queued);
		Frames(1);
		Assert.False(File.Exists(Kept));
		Frames(1);
		Assert.Equal(new[] { "SU1", "SS1" }, File.ReadAllLines(Kept));
		Assert.Empty(Queued);
	}
}
