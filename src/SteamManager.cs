/*
 * Starts Steamworks lazily, and only when a marker file exists in streaming assets; it then queues
 * achievement unlocks and flushes them from Update once current stats have arrived. Init runs
 * once, through Awake or the UsingSteam getter. UnlockAchievement only queues, so it works with or
 * without Steam. On quit it shuts Steam down, and on the Windows player it waits for a pending
 * save before killing the process.
 */
using UnityEngine;
using System.Collections.Generic;

using Steamworks;

using System.IO;

public class SteamManager : MonoBehaviour {
	public enum Achievement {
		Undefined,
		EB1,EBF,EL1,EL3,ER1,FTB,FTL,FTP,FWM1,FWM2,J1L,J2P,J3P,PST,SLB,SS1,SS2,SU1,EC1
	}

	/// <summary>
	/// Duplicates are dropped when added, and entries stay until stats arrive and RefreshSteam
	/// commits them.
	/// </summary>
	private static List<Achievement> queuedAchievements = new List<Achievement>();
	private static bool statsInitialized = false;
	private static bool initialized = false;
	private static bool shutdown = false;
	private static bool usingSteam = false;

	public static bool UsingSteam {
		get {
			Init ();
			return usingSteam;
		}
	}
	public static bool UsingCloudSave{
		get {
			return SteamManager.UsingSteam && !Debug.isDebugBuild && !Application.isEditor;
		}
	}

	private static void Init(){
		if (!initialized) {
			// Set before the file check, so Init runs once even when Steam is absent or fails to
			// start.
			initialized = true;
			var steamFile = Path.Combine (Application.streamingAssetsPath, "use_steam.txt");
			if (File.Exists(steamFile)) {
				usingSteam = Steam.Initialize ();
				print ("Steamworks: initialization " + usingSteam);
				if (usingSteam) {
					print ("Steamworks: getting stats");
					Steam.SteamUserStatsReceivedEvent += OnUserStatsReceived;
					Steam.Stats.RequestCurrentStats (); // Fetches all steam stats
				}
			}
		}
	}

	public static void UnlockAchievement(Achievement achievement){
		if (achievement == Achievement.Undefined) {
			Debug.LogError("Steamworks: tried to unlock undefined achievement");
			return;
		}
		if(!queuedAchievements.Contains(achievement)){
			queuedAchievements.Add(achievement);
		}
	}

	private static void OnUserStatsReceived (object o, StatsReceivedEventArgs args) {
		print ("Steamworks: User stats received: " + args.gameId + ", " + args.resultCode + ", " + args.steamUserId);
		statsInitialized = true;
	}

	private static void RefreshSteam(){
		if (usingSteam && ! shutdown) {
			// Waits for OnUserStatsReceived, which is raised while Steam.Update pumps callbacks;
			// until then unlocks stay queued.
			if (statsInitialized && queuedAchievements.Count > 0) {
				foreach (var achievement in queuedAchievements) {
					// The enum member name is sent as the achievement ID, so renaming a member
					// changes which achievement is set.
					Steam.Stats.SetAchievement (achievement.ToString ());
				}
				Steam.Stats.CommitStats (); // Updates the stats on the Steam backend
				queuedAchievements.Clear ();
			}
			Steam.Update (); // Retrieve callbacks
		}
	}

	private static void Shutdown(){
		if (usingSteam && ! shutdown) {
			print ("Steamworks: shutting down");
			Steam.SteamUserStatsReceivedEvent -= OnUserStatsReceived;
			Steam.Shutdown(); // Releases Steamworks
			shutdown = true;
		}
	}

	void Awake () {
		Init();
	}

	private void OnApplicationQuit () {
		if (usingSteam) {
			Shutdown();
		}
		// On the Windows player, waits for GameState's pending write and then kills the process
		// instead of letting the normal exit continue.
		if (!Application.isEditor && Application.platform == RuntimePlatform.WindowsPlayer) {
			GameState.WaitForPendingWrite();
			System.Diagnostics.Process.GetCurrentProcess().Kill();
		}
	}
	
	void Update () {
		RefreshSteam ();
	}
}
