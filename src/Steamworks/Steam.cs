/*
 * Wraps the SteamworksNative library through P/Invoke and exposes it as static methods grouped
 * into nested classes for the file system, stats, leaderboards, DLC, controller and UGC.
 * Initialize passes fourteen managed callbacks, held in static fields, to the native side. Update
 * calls RunCallbacks and then sends at most one queued leaderboard score. The callbacks become
 * public events raised with a null sender. Leaderboards keep shared static state: a list of
 * Leaderboard entries that a chained find sequence fills with handles, a queue of scores waiting
 * for handles, and one handle for the friend-score download in flight.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;

namespace Steamworks{
	public static class Steam{
		
		#region Constants
		/// <summary>
		/// Every DllImport in this class and its nested classes binds to the native library by this
		/// name and uses the Cdecl calling convention, so each extern signature must match its
		/// native export exactly.
		/// </summary>
		private const string nativeLibName = "SteamworksNative";
		#endregion
		
		#region Internal
		/// <summary>
		/// Takes the fourteen callbacks by position, and Initialize passes them in the same order.
		/// Each parameter has its own delegate type, so swapping two arguments fails to compile
		/// instead of routing a callback to the wrong handler.
		/// </summary>
		[DllImport (nativeLibName, EntryPoint = "Initialize", CallingConvention = CallingConvention.Cdecl)]
		static extern private bool INTERNAL_Initialize ( 
			ManagedOverlayStatusChangeDelegate overlayStatusChange, 
			ManagedUserStatsReceivedDelegate userStatsReceived,
			ManagedUserStatsStoredDelegate userStatsStored,
			ManagedTextInputDismissedDelegate textInputDismissed,
			ManagedLeaderboardFoundDelegate leaderboardFound,
			ManagedLeaderboardInitializedDelegate leaderboardInitialized,
			ManagedLeaderboardFriendScoreDownloadedDelegate leaderboardFriendScoreDownloaded,
			ManagedLeaderboardCompletedFriendScoreDownloadDelegate leaderboardCompletedFriendScoreDownload,
			ManagedSharedFileDelegate sharedFile,
			ManagedPublishedFileDelegate publishedFile,
			ManagedUpdatedFileDelegate updatedFile,
			ManagedDeletedFileDelegate deletedFile,
			ManagedEnumeratedFilesDelegate enumeratedFiles,
			ManagedReceivedFileInfoDelegate receivedFileInfo
			);
		
		[DllImport(nativeLibName, EntryPoint = "GetAppID", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint GetAppID();
		
		[DllImport (nativeLibName, EntryPoint = "ActivateFriendsOverlay", CallingConvention = CallingConvention.Cdecl)]
		static public extern void ActivateFriendsOverlay();
		
		[DllImport (nativeLibName, EntryPoint = "ActivateStatsOverlay", CallingConvention = CallingConvention.Cdecl)]
		static public extern void ActivateStatsOverlay();
		
		/// <summary>
		/// The URL goes out as a null-terminated ANSI string. ShowGlobalLeaderboard uses this call
		/// to open a leaderboard page.
		/// </summary>
		[DllImport(nativeLibName, EntryPoint = "ActivateWebPage", CallingConvention = CallingConvention.Cdecl)]
		static public extern void ActivateWebPage ([MarshalAs(UnmanagedType.LPStr), In] string URL);
		
		[DllImport (nativeLibName, EntryPoint = "OpenFullGameStorePage", CallingConvention = CallingConvention.Cdecl)]
		static public extern void OpenFullGameStorePage(uint appID);
		
		/// <summary>
		/// The caller allocates and owns resultArray. OnLeaderboardFriendScoreReceived passes a
		/// 300-slot array and reads it back as triples of handle, score and account ID.
		/// </summary>
		[DllImport (nativeLibName, EntryPoint = "FillFriendResults", CallingConvention = CallingConvention.Cdecl)]
		private static extern void FillFriendResults(ulong[] resultArray, int numEntries);
		
		[DllImport (nativeLibName, EntryPoint = "IsOverlayEnabled", CallingConvention = CallingConvention.Cdecl)]
		static public extern bool IsOverlayEnabled();
		
		/// <summary>
		/// The description goes out as an ANSI string. The typed text is not in the return value;
		/// it arrives as a pointer in OnTextInputDismissed.
		/// </summary>
		[DllImport (nativeLibName, EntryPoint = "ShowGamepadTextInput", CallingConvention = CallingConvention.Cdecl)]
		static public extern bool ShowGamepadTextInput ( bool passwordMode, bool multipleLines, [MarshalAs(UnmanagedType.LPStr), In]string description, uint charMax);
		
		[DllImport (nativeLibName, EntryPoint = "GetNextRequestID", CallingConvention = CallingConvention.Cdecl)]
		static public extern long GetNextRequestID();
		
		/// <summary>
		/// Set only by a successful Initialize. Nothing in this class reads it before calling into
		/// the native library.
		/// </summary>
		static public bool HasInitialized = false;
		
		//Define the draw as the internal one always
		static ManagedOverlayStatusChangeDelegate INTERNAL_overlayStatusChanged	= new ManagedOverlayStatusChangeDelegate( OnOverlayStatusChange );
		/// <summary>
		/// The delegates handed to native code live in static fields, so they stay reachable for
		/// the life of the program. A delegate created inline in the call could be
		/// garbage-collected while the native side still holds its function pointer.
		/// </summary>
		static ManagedUserStatsReceivedDelegate INTERNAL_userStatsReceived		= new ManagedUserStatsReceivedDelegate( OnUserStatsReceived );
		static ManagedUserStatsStoredDelegate INTERNAL_userStatsStored			= new ManagedUserStatsStoredDelegate( OnUserStatsStored );
		static ManagedTextInputDismissedDelegate INTERNAL_textInputDismissed 	= new ManagedTextInputDismissedDelegate( OnTextInputDismissed );
		static ManagedLeaderboardFoundDelegate INTERNAL_leaderboardFound 		= new ManagedLeaderboardFoundDelegate( OnLeaderboardFound );
		static ManagedLeaderboardInitializedDelegate INTERNAL_leaderboardInitialized = new ManagedLeaderboardInitializedDelegate( OnLeaderboardInitialized );
		static ManagedLeaderboardFriendScoreDownloadedDelegate INTERNAL_leadboardFriendScoreDownloaded = new ManagedLeaderboardFriendScoreDownloadedDelegate( OnLeaderboardFriendScoreReceived );
		static ManagedLeaderboardCompletedFriendScoreDownloadDelegate INTERNAL_leaderboardFriendScoreDownload = new ManagedLeaderboardCompletedFriendScoreDownloadDelegate( OnLeaderboardCompletedDownload );
		static ManagedSharedFileDelegate INTERNAL_sharedFile 					= new ManagedSharedFileDelegate( OnSharedFile );
		static ManagedPublishedFileDelegate INTERNAL_publishedFile 				= new ManagedPublishedFileDelegate( OnPublishedFile );
		static ManagedUpdatedFileDelegate INTERNAL_updatedFile 					= new ManagedUpdatedFileDelegate( OnUpdatedFile );
		static ManagedDeletedFileDelegate INTERNAL_deletedFile					= new ManagedDeletedFileDelegate( OnDeletedFile );
		static ManagedEnumeratedFilesDelegate INTERNAL_enumeratedFiles 			= new ManagedEnumeratedFilesDelegate( OnEnumeratedFiles );
		static ManagedReceivedFileInfoDelegate INTERNAL_receivedFileInfo 		= new ManagedReceivedFileInfoDelegate( OnReceivedFileInfo );
		
		/// <summary>
		/// Initializes Steam and x managed Callback routines.  See Steamworks Documentation for more info on what 
		/// these Callbacks are for.  Make sure SteamworksManager
		/// is going to live for the full length of your game, since most of these functions do *not* return results.
		/// </summary>
		static public bool Initialize() {
			// The native init result decides the outcome. On failure HasInitialized stays false
			// and only a console line is written.
			if ( INTERNAL_Initialize( 
				INTERNAL_overlayStatusChanged,
				INTERNAL_userStatsReceived,
				INTERNAL_userStatsStored,
				INTERNAL_textInputDismissed,
				INTERNAL_leaderboardFound,
				INTERNAL_leaderboardInitialized,
				INTERNAL_leadboardFriendScoreDownloaded,
				INTERNAL_leaderboardFriendScoreDownload,
				INTERNAL_sharedFile,
				INTERNAL_publishedFile,
				INTERNAL_updatedFile,
				INTERNAL_deletedFile,
				INTERNAL_enumeratedFiles,
				INTERNAL_receivedFileInfo )) {
				// Success and failure are both reported on the console as well as through the
				// return value.
				System.Console.WriteLine( "SUCCESS: SteamAPI_Init()" );

				HasInitialized = true;
				return true;
			}
			System.Console.WriteLine("FAILED: SteamAPI_Init()");
			return false;
		}
		
		static public void ShowGlobalLeaderboard(string gameName, string leaderboardName) {
			// 0 doubles as "not found": a leaderboard with no handle yet and a name that is not in
			// the list both leave it at 0.
			ulong hndle = 0;
			
			//Find leaderboard handle
			if (Steam.Leaderboards.leaderboardInfoList != null) {
				// The loop has no break, so if two entries share the name, the later entry's
				// handle is used.
				for (int i = Steam.Leaderboards.leaderboardInfoList.Count, j = 0; j < i; j++) {
					if ( Steam.Leaderboards.leaderboardInfoList[j].leaderboardName == leaderboardName ) {
						hndle = Steam.Leaderboards.leaderboardInfoList[j].hndle; 
					}
				}
			}
			
			// Any nonzero handle counts as found; 0 only logs that the leaderboard is not ready.
			if ( hndle > 0 ) {
				// Builds a community stats page address from gameName and the numeric handle and
				// passes it to ActivateWebPage. For example, handle 12345 makes the address end in
				// "/leaderboards/12345".
				ActivateWebPage("http://steamcommunity.com/stats/" + gameName + "/leaderboards/" + hndle);
			} else {
				System.Console.WriteLine( leaderboardName + " not yet initialized");
			}
		}
		#endregion
		
		#region Static
		// On steam overlay status changed
		static public event System.EventHandler SteamOverlayOnEvent;
		/// <summary>
		/// Every event here is raised with a null sender. The plain EventHandler events also pass
		/// null EventArgs, and SteamLeaderboardCompletedScoreDownload can too, so handlers must not
		/// dereference either argument without a check.
		/// </summary>
		static public event System.EventHandler SteamOverlayOffEvent;
		
		// On User Stats Received
		static public event System.EventHandler<StatsReceivedEventArgs> SteamUserStatsReceivedEvent;
		
		// On user stats stored successfully
		static public event System.EventHandler SteamUserStatsStoredSuccessEvent;
		
		// On update of user stats failed
		static public event System.EventHandler SteamUserStatsStoredFailedEvent;
		
		// On text input dismissed
		static public event System.EventHandler<GamepadTextInputEventArgs> SteamTextInputDismissedEvent;
		
		// On Leaderboard found
		static public event System.EventHandler SteamLeaderboardFound;
		
		// On Leaderboard initialization complete 
		static public event System.EventHandler SteamLeaderboardInitalizationComplete;
		
		// On Leaderboard download complete (including score)
		static public event System.EventHandler<LeaderboardEventArgs> SteamLeaderboardCompletedScoreDownload;
		
		// On File Shared
		static public event System.EventHandler SteamSharedFileEvent;
		
		// On File Published
		static public event System.EventHandler<PublishedFileEventArgs> SteamPublishedFileEvent;
		
		// On File Updated
		static public event System.EventHandler SteamUpdatedFileEvent;
		
		// On File Deleted
		static public event System.EventHandler SteamDeletedFileEvent;
		
		// On File Enumeration Complete
		static public event System.EventHandler<EnumeratedFilesEventArgs> SteamEnumeratedFilesEvent;
		
		// On File Information Retreived
		static public event System.EventHandler<ReceivedFileInfoEventArgs> SteamReceivedFileInfoEvent;
		
		/// <summary>
		/// Called whenever the status of steam overlay changes to Active or non_active
		/// </summary>
		static public void OnOverlayStatusChange( bool isActive ) {
			// Exactly one of the two overlay events fires per change, chosen by isActive. With no
			// subscriber the change is simply dropped.
			if (isActive) {
				if (SteamOverlayOnEvent != null) {
					SteamOverlayOnEvent( null, null );
				}
			}
			else {
				if (SteamOverlayOffEvent != null) {
					SteamOverlayOffEvent( null, null );
				}
			}
		}
		
		/// <summary>
		/// Fires when Steam Sends data about game stats and achievements
		/// </summary>
		static public void OnUserStatsReceived( ulong gameId, int resultCode, uint steamUserId ) {
			// Values are forwarded unfiltered. gameId is not compared with this app's ID, so
			// subscribers see every stats result the native side reports.
			if ( SteamUserStatsReceivedEvent != null ) {
				SteamUserStatsReceivedEvent( null, new StatsReceivedEventArgs( gameId, resultCode, steamUserId ) );
			}
		}
		
		/// <summary>
		/// Sends an event when data about game stats and achievements have been successfully stored
		/// </summary>
		static public void OnUserStatsStored( bool isSuccess ) {
			// The flag picks which of the two stored events fires. Neither event carries any data.
			if (isSuccess) {
				if ( SteamUserStatsStoredSuccessEvent != null ) {
					SteamUserStatsStoredSuccessEvent( null, null );
				}
			} else {
				if ( SteamUserStatsStoredFailedEvent != null ) {
					SteamUserStatsStoredFailedEvent( null, null );
				}
			}
		}
		
		/// <summary>
		/// Event Invoked when Gamepad Text input is  dismissed.
		/// </summary>
		static public void OnTextInputDismissed( bool submitted, IntPtr submittedText ) {
			// When the player cancels, only a console line is written and
			// SteamTextInputDismissedEvent is not raised. Subscribers therefore see only submitted
			// input, and the event's submitted flag is always true.
			if (!submitted) {
				System.Console.WriteLine( "SUBMISSION FAILED");
			} else {
				// The native ANSI buffer is copied into a managed string before the event runs, so
				// handlers never touch the native pointer.
				string text = Marshal.PtrToStringAnsi(submittedText);
				
				if (SteamTextInputDismissedEvent != null) {
					SteamTextInputDismissedEvent( null, new GamepadTextInputEventArgs(text, submitted) );
				}
			}
		}
		
		/// <summary>
		/// Event Invoked in response to FindLeaderboard();
		/// </summary>
		static public void OnLeaderboardFound() {
			// SteamLeaderboardFound carries no data, so a subscriber cannot tell which leaderboard
			// was found.
			if (SteamLeaderboardFound != null) {
				SteamLeaderboardFound( null, null );
			}
		}
		
		/// <summary>
		/// Called when leaderboard information has been initialized from FindLeaderboard().
		/// </summary>
		static public void OnLeaderboardInitialized( int externID, ulong hndle ){
			// One step of the chained initialization: the handle is stored in slot externID of
			// leaderboardInfoList, then the next FindLeaderboard is issued. The slot must be
			// filled before advancing, because the last advance raises
			// SteamLeaderboardInitalizationComplete and subscribers may read handles right away.
			Steam.Leaderboards.UpdateLeaderboardInfo( externID, hndle ); 
			Steam.Leaderboards.ProcessNextLeaderboard();
		}
		
		/// <summary>
		/// Called after DownloadFriendLeaderboardScores() has fetched player array from steam.
		/// </summary>
		static public void OnLeaderboardFriendScoreReceived( int numEntries ) {
			// Fill the Leaderboard Friend Score Results on the Stack
			ulong[] resultArray = new ulong[300];
			// The array holds up to 100 triples laid out as resultArray[3k] handle, [3k+1] score
			// and [3k+2] friend account ID. numEntries is passed through to the native fill
			// unchanged.
			FillFriendResults ( resultArray, numEntries );	
			// The scan stops at the first triple whose handle is 0, so a zeroed tail marks the
			// end. For example, with two friends filled, slots 0 to 5 hold data, slot 6 is 0 and
			// the loop breaks. Score and account ID are narrowed from ulong to int and uint.
			for (int x = 0; x < 300; x = x + 3 ) {//three ints in each block, assume 100 scores
				if (resultArray[x] > 0) {
					Steam.Leaderboards.AddFriendScore( resultArray[x], (int)resultArray[x+1], (uint)resultArray[x+2] );
				} else {
					break;
				}
			}
		}
		
		/// <summary>
		/// Callback occurs when an individual leaderboard is completed 
		/// </summary>
		static public void OnLeaderboardCompletedDownload() {
			// lbHndle was set by DownloadFriendLeaderboardScores. It is read and reset to 0 before
			// the search, so each completion consumes it once.
			ulong hndle = Steam.Leaderboards.lbHndle;
			Steam.Leaderboards.lbHndle = 0;
			
			if (Steam.Leaderboards.leaderboardInfoList != null) {
					for (int i = Steam.Leaderboards.leaderboardInfoList.Count, j = 0; j < i; j++) {
						// Entries still without a handle are skipped with a console line. As a
						// result, an lbHndle of 0 can never match any entry.
						if ( Steam.Leaderboards.leaderboardInfoList[j].hndle != 0 ) {
							if ( Steam.Leaderboards.leaderboardInfoList[j].hndle == hndle ) {
								Leaderboard currentLeaderboard = Steam.Leaderboards.leaderboardInfoList[j];
								if (SteamLeaderboardCompletedScoreDownload != null) {
									SteamLeaderboardCompletedScoreDownload.Invoke( null, new LeaderboardEventArgs( currentLeaderboard ) );
								}
								// Returning here stops the fallback raise below from firing a
								// second time for the same completion.
								return;
							}
						}
						else {
							System.Console.WriteLine( "NULL Handle" );
						}
					}
				}
			
			// If no entry matched, the event still fires, but with null EventArgs, so handlers
			// must check e before reading a leaderboard from it.
			if (SteamLeaderboardCompletedScoreDownload != null) {
				SteamLeaderboardCompletedScoreDownload.Invoke( null, null );
			}
		} 
		
		/// <summary>
		/// Event invoked when an Asyncronous File Upload has completed with success or failure.
		/// </summary>
		static public void OnSharedFile( bool isSuccess ) {
			// Failures of the file and UGC operations are only written to the console. Their
			// events fire on success alone, so a subscriber waiting on one of them is never told
			// about a failure.
			if (isSuccess) {
				if (SteamSharedFileEvent != null) {
				SteamSharedFileEvent( null, null );
				}
			} else {
				System.Console.WriteLine( "OnSharedFile: FAILURE" );
			}
		}
		/// <summary>
		/// Event invoked when a File is published with success or failure
		/// </summary>
		static public void OnPublishedFile( bool isSuccess, ulong fileID ) {
			// fileID reaches subscribers only on success; on failure it is dropped along with the
			// log line.
			if (isSuccess) {
				if (SteamPublishedFileEvent != null) {
					SteamPublishedFileEvent( null, new PublishedFileEventArgs(fileID));
				}
			} else {
				System.Console.WriteLine( "OnPublishedFile: FAILURE" );
			}
		}
		
		/// <summary>
		/// Event Invoked when file is updated successfully or has failed
		/// </summary>
		static public void OnUpdatedFile( bool isSuccess ) {
			// Same pattern as OnSharedFile: a success event with no data, and a console line on
			// failure.
			if (isSuccess) {
				if (SteamUpdatedFileEvent != null) {
					SteamUpdatedFileEvent( null, null );
				}
			} else {
				System.Console.WriteLine( "OnUpdatedFile: FAILURE" );
			}
		}
		
		/// <summary>
		/// Event  Invoked When File has been deleted or has failed
		/// </summary>
		static public void OnDeletedFile( bool isSuccess ) {
			// Same pattern again: the event fires only on success and carries no information about
			// which file was deleted.
			if (isSuccess) {
				if (SteamDeletedFileEvent != null) {
					SteamDeletedFileEvent( null, null );
				}
			} else {
				System.Console.WriteLine( "OnDeletedFile: FAILURE" );
			}
		}
		
		/// <summary>
		/// Event Invoked when Enumerated Files has Completes or has Failed
		/// </summary>
		static public void OnEnumeratedFiles( bool isSuccess, ulong[] fileIDs, int numFileIDs ) {
			// fileIDs and numFileIDs are handed to the event as received. The delegate's
			// SizeParamIndex decides how long the array is.
			if (isSuccess) {
				if (SteamEnumeratedFilesEvent != null) {
					SteamEnumeratedFilesEvent( null, new EnumeratedFilesEventArgs(fileIDs, numFileIDs));
				}
			} else {
				System.Console.WriteLine( "OnEnumeratedFiles: FAILURE" );
			}
		}
		
		/// <summary>
		/// Event  Invoked when File Information is retreived from steam, or has failed
		/// </summary>
		static public void OnReceivedFileInfo( bool isSuccess, ulong fileID, IntPtr name, IntPtr description, IntPtr tags ) {
			if (isSuccess) {
				if (SteamReceivedFileInfoEvent != null) {
					// All three native string pointers are copied into managed strings before the
					// event is raised, so handlers never hold native memory.
					SteamReceivedFileInfoEvent( null, new ReceivedFileInfoEventArgs( fileID, Marshal.PtrToStringAnsi(name), Marshal.PtrToStringAnsi(description), Marshal.PtrToStringAnsi(tags) ));
				}
			} else {
				System.Console.WriteLine( "OnReceivedFileInfo: FAILURE" );
			}
		}
		
		/// <summary>
		/// Runs Pending Steam API Callbacks
		/// </summary>
		[DllImport (nativeLibName, EntryPoint = "RunCallbacks", CallingConvention = CallingConvention.Cdecl)]
		static extern private void RunCallbacks();
		
		/// <summary>
		/// Sorts out Pending Callbacks, and updates
		/// </summary>
		static public void Update() {
			// RunCallbacks runs first, so handlers such as OnLeaderboardInitialized can give
			// leaderboards their handles. Leaderboards.Update runs second, so a score waiting on
			// one of those handles can go out in the same call. RunCallbacks is called only from
			// here, so Update has to be called regularly.
			RunCallbacks();
			Steam.Leaderboards.Update();
		}
		#endregion
		
		#region SteamFriends

		[DllImport (nativeLibName, EntryPoint = "GetUserAccountID", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint GetUserAccountID();

        /// <summary>
        /// Returns a raw native pointer. Callers use GetFriendNameByID, which copies it into a
        /// string.
        /// </summary>
        [DllImport (nativeLibName, EntryPoint = "GetFriendNameByID", CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr INTERNAL_GetFriendNameByID(uint friendSteamID);

        /// <summary>
        /// Public, but GetPlayersName below wraps it and returns a managed string instead of the
        /// pointer.
        /// </summary>
        [DllImport (nativeLibName, EntryPoint = "GetPlayersName", CallingConvention = CallingConvention.Cdecl)]
        static public extern IntPtr INTERNAL_GetPlayersName();

        [DllImport (nativeLibName, EntryPoint = "GetFriendCount", CallingConvention = CallingConvention.Cdecl)]
        static public extern uint GetFriendCount();

        [DllImport (nativeLibName, EntryPoint = "GetFriendByIndex", CallingConvention = CallingConvention.Cdecl)]
        static extern uint GetFriendByIndex ( int index );

        [DllImport (nativeLibName, EntryPoint = "GetSmallFriendAvatar", CallingConvention = CallingConvention.Cdecl)]
        static public extern uint GetSmallFriendAvatar(uint friendSteamID);

        [DllImport (nativeLibName, EntryPoint = "GetMediumFriendAvatar", CallingConvention = CallingConvention.Cdecl)]
        static public extern uint GetMediumFriendAvatar(uint friendSteamID);

        [DllImport (nativeLibName, EntryPoint = "GetLargeFriendAvatar", CallingConvention = CallingConvention.Cdecl)]
        static public extern uint GetLargeFriendAvatar(uint friendSteamID);

        /// <summary>
        /// Gives the dimensions of an image ID, such as one returned by the avatar calls. These
        /// dimensions size the buffer for GetImageRGBA.
        /// </summary>
        [DllImport (nativeLibName, EntryPoint = "GetImageSize", CallingConvention = CallingConvention.Cdecl)]
		public static extern bool GetImageSize (uint iImage, [MarshalAs(UnmanagedType.I4)]out uint pnWidth, [MarshalAs(UnmanagedType.I4)]out uint pnHeight);
	
		/// <summary>
		/// pubDest must hold four bytes per pixel. A 32 by 32 image needs 32*32*4 = 4096 bytes,
		/// passed as nDestBufferSize.
		/// </summary>
		[DllImport (nativeLibName, EntryPoint = "GetImageRGBA", CallingConvention = CallingConvention.Cdecl)]
		public static extern bool GetImageRGBA(uint iImage, byte[] pubDest, uint nDestBufferSize);
		
		static public string GetFriendNameByID(uint friendSteamID) {
			// Copies the native ANSI name into a managed string; the pointer itself is not kept.
			return Marshal.PtrToStringAnsi( INTERNAL_GetFriendNameByID( friendSteamID ) );
		}
		static public string GetPlayersName() {
			return Marshal.PtrToStringAnsi( INTERNAL_GetPlayersName() );
		}
		static public Friend[] GetFriendArray() {
			// With zero friends this returns null rather than an empty array, so callers must
			// check for null.
			if (GetFriendCount() > 0) {
				// GetFriendCount is called a second time here, so the array length comes from that
				// second answer.
				Friend[] friendArray = new Friend[GetFriendCount()];
				for (int i = 0; i < friendArray.Length; i++) {
					// Each friend's account ID comes from GetFriendByIndex(i) and is used only to
					// look up the name. Only the name field of each entry is filled.
					friendArray[i].friendName = GetFriendNameByID( GetFriendByIndex( i ) );
				}
				return friendArray;
			}
			return null;
		}


		#endregion
		
		#region Steam Utils
		[DllImport (nativeLibName, EntryPoint = "GetCurrentGameLanguage", CallingConvention = CallingConvention.Cdecl)]
		static private extern IntPtr INTERNAL_GetCurrentGameLanguage();
		
		static public string GetCurrentGameLanguage()
		{
			// Same pointer-to-string copy as the friend and player name getters.
			return Marshal.PtrToStringAnsi( INTERNAL_GetCurrentGameLanguage() );
		}
		#endregion
		
		#region Steam Cleanup
		[DllImport (nativeLibName, EntryPoint = "Shutdown", CallingConvention = CallingConvention.Cdecl)]
		static public extern void Shutdown();
		
		#endregion
		
		#region File System
		public static class FileSystem {
		
			[DllImport (nativeLibName, EntryPoint = "IsCloudEnabled", CallingConvention = CallingConvention.Cdecl)]
			static public extern bool IsCloudEnabled();
			
			[DllImport (nativeLibName, EntryPoint = "GetFileSize", CallingConvention = CallingConvention.Cdecl)]
			static public extern int GetFileSize ( [MarshalAs(UnmanagedType.LPStr), In] string fileName );
		
			/// <summary>
			/// byteCount travels separately from pData, so it must not exceed pData.Length.
			/// DEVWriteFile passes data.Length.
			/// </summary>
			[DllImport (nativeLibName, EntryPoint = "WriteFile", CallingConvention = CallingConvention.Cdecl)]
			static public extern bool WriteFile ( [MarshalAs(UnmanagedType.LPStr), In] string fileName, byte[] pData, int byteCount );
			
			[DllImport(nativeLibName, EntryPoint = "ReadFile", CallingConvention = CallingConvention.Cdecl)]
			static public extern int ReadFile ( [MarshalAs(UnmanagedType.LPStr), In] string fileName, byte[] pData, int byteCount );
			
			[DllImport(nativeLibName, EntryPoint = "DeleteFile", CallingConvention = CallingConvention.Cdecl)]
			static public extern bool DeleteFile ( [MarshalAs(UnmanagedType.LPStr), In] string fileName );
			
			[DllImport(nativeLibName, EntryPoint = "ShareFile", CallingConvention = CallingConvention.Cdecl)]
			static public extern void ShareFile ([MarshalAs(UnmanagedType.LPStr), In] string fileName);
			
			[DllImport (nativeLibName, EntryPoint = "FileExists", CallingConvention = CallingConvention.Cdecl)]
			static public extern bool FileExists ( [MarshalAs(UnmanagedType.LPStr), In] string fileName );
			
			/// <summary>
			/// The two sizes come back through out parameters, separately from the bool return.
			/// </summary>
			[DllImport (nativeLibName, EntryPoint = "GetByteQuota", CallingConvention = CallingConvention.Cdecl)]
			static public extern bool GetByteQuota ( out int total, out int available );
			
			[DllImport (nativeLibName, EntryPoint = "GetUserDataFolder", CallingConvention = CallingConvention.Cdecl)]
			static extern public IntPtr INTERNAL_GetUserDataFolder();

			/// <summary>
			/// Development Use Only! - Writes a small test file.
			/// </summary>
			static public void DEVWriteFile() {
				// Writes a fixed 13-byte array to "TestFile.dat" and reports the bool result on
				// the console.
				byte[] data = {0x66,0x9A,0x69,0x62,0x69,0x74,0x69,0x6A,0x69,0x62,0x69,0x62,0x6F};
				if (WriteFile("TestFile.dat",data, data.Length)) {
					System.Console.WriteLine("Test File Written");
				} else {
					System.Console.WriteLine("Test File NOT Written");
				}
			}

			static public string GetUserDataFolder() {
				// The native folder path is copied into a managed string.
				return Marshal.PtrToStringAnsi(INTERNAL_GetUserDataFolder());
			}
		}
		#endregion
		
		#region Steam Stats and Achievements Methods
		/// <summary>
		/// Internal use.  Provides wrapper to manage stats and achievements
		/// </summary>
		public static class Stats {
			/// <summary>
			/// CommitStats returns nothing, so any outcome can only come back through a callback
			/// such as the stats-stored one registered in Initialize.
			/// </summary>
			[DllImport (nativeLibName, EntryPoint = "CommitStats", CallingConvention = CallingConvention.Cdecl)]
			static public extern void CommitStats();

			[DllImport (nativeLibName, EntryPoint = "RequestCurrentStats", CallingConvention = CallingConvention.Cdecl)]
			public static extern bool RequestCurrentStats();

			[DllImport (nativeLibName, EntryPoint = "GetProgressStat", CallingConvention = CallingConvention.Cdecl)]
			static public extern int GetProgressStat ( [MarshalAs(UnmanagedType.LPStr), In] string statID );

			[DllImport (nativeLibName, EntryPoint = "GetTimeStat", CallingConvention = CallingConvention.Cdecl)]
			static public extern float GetTimeStat ( [MarshalAs(UnmanagedType.LPStr), In] string statID );

			[DllImport(nativeLibName, EntryPoint = "SetProgressStat", CallingConvention = CallingConvention.Cdecl)]
			static public extern void SetProgressStat ( [MarshalAs(UnmanagedType.LPStr), In] string statID, int newValue );

			[DllImport(nativeLibName, EntryPoint = "SetTimeStat", CallingConvention = CallingConvention.Cdecl)]
			static public extern void SetTimeStat ( [MarshalAs(UnmanagedType.LPStr), In] string statID, float minutesPlayed );

			[DllImport (nativeLibName, EntryPoint = "ResetStatsAndAchievements", CallingConvention = CallingConvention.Cdecl)]
			static public extern void ResetStatsAndAchievements();
			
			[DllImport(nativeLibName, EntryPoint = "SetAchievement", CallingConvention = CallingConvention.Cdecl)]
			static public extern void SetAchievement ( [MarshalAs(UnmanagedType.LPStr), In] string achivementID );
			
			[DllImport(nativeLibName, EntryPoint = "ClearAchievement", CallingConvention = CallingConvention.Cdecl)]
			static public extern void ClearAchievement ( [MarshalAs(UnmanagedType.LPStr), In] string achivementID );
			
			[DllImport (nativeLibName, EntryPoint = "IndicateAchievementProgress", CallingConvention = CallingConvention.Cdecl)]
			static public extern bool IndicateAchievementProgress ( [MarshalAs(UnmanagedType.LPStr), In] string achivementID, uint curProgress, uint maxProgress );
			
			/// <summary>
			/// The achieved flag and the unlock time come back through out parameters, separately
			/// from the bool return.
			/// </summary>
			[DllImport (nativeLibName, EntryPoint = "GetAchievementAndUnlockTime", CallingConvention = CallingConvention.Cdecl)]
			static public extern bool GetAchievementAndUnlockTime ( [MarshalAs(UnmanagedType.LPStr), In] string achivementID, out bool achieved, out uint unlockTime );
			
			[DllImport (nativeLibName, EntryPoint = "RequestUserStats", CallingConvention = CallingConvention.Cdecl)]
			static public extern void RequestUserStats( uint userAccountId );
			
			/// <summary>
			/// MarshalAs(UnmanagedType.Bool) marshals the out flag as a four-byte Win32 BOOL rather
			/// than a single byte.
			/// </summary>
			[DllImport (nativeLibName, EntryPoint = "GetUserAchievement", CallingConvention = CallingConvention.Cdecl)]
			static public extern bool GetUserAchievement( uint userAccountId, [MarshalAs(UnmanagedType.LPStr), In] string achievementName, [MarshalAs(UnmanagedType.Bool)]out bool pbAchieved );
			
			/// <summary>
			/// Helper method for clients to check if user has earned achievement.
			/// Requires that RequestUserStats() be called on startup.
			/// </summary>
			static public bool UserHasAchievement( uint userAccountId, string achievementName ) {
				bool hasAchievement = false;
				// The bool returned by GetUserAchievement is not read. The result is the out value
				// alone, which starts as false.
				GetUserAchievement( userAccountId, achievementName, out hasAchievement );
				return hasAchievement;
			}
			
			/// <summary>
			/// Helper method for clients to check if player has earned achievement. 
			/// </summary>
			static public bool HasEarnedAchievement( string achievementId ) {
				// Checks the current player by passing GetUserAccountID() as the account.
				return UserHasAchievement ( Steam.GetUserAccountID(), achievementId );
			}
			
		}
		#endregion
		
		#region Steam Leaderboard methods
		public static class Leaderboards {
			/// <summary>
			/// Holds scores given to UpdateScore before their leaderboard had a handle. It is
			/// created on first use, and Update drains it at most one score per call.
			/// </summary>
			static Queue<LeaderboardScore> scoreQueue;
			
			// Index of the leaderboard currently being initialized
			static int currentLeaderboardIndex = 0; 
			/// <summary>
			/// True from BeginInitializeLeaderboards until ProcessNextLeaderboard runs out of
			/// names.
			/// </summary>
			static public bool initializingLeaderboards = false; 
			
			// The handle of the leaderboard most recently downloaded (used to trigger the correct event in callbacks)
			static public ulong lbHndle = 0;
			
			// Defines a list of all of our leaderboards { name, hndle, score ... }
			static public List<Leaderboard> leaderboardInfoList;
			// Defines a list of leaderboard names, data types for initialization (storage types), and display types
			static List<LeaderboardInfo> leaderboardNameList = null;
			
			static public List<LeaderboardRequestData> requestDataList;
			
			/// <summary>
			/// Returns nothing. UpdateScore calls it only once a nonzero handle is known.
			/// </summary>
			[DllImport(nativeLibName, EntryPoint = "UploadLeaderboardScore", CallingConvention = CallingConvention.Cdecl)]
			private static extern void UploadLeaderboardScore( ulong handle, int score, bool forceUpdate );
			
			/// <summary>
			/// Starts the friend-score download. OnLeaderboardFriendScoreReceived and
			/// OnLeaderboardCompletedDownload handle its results, and the completion handler relies
			/// on lbHndle having been set before this call.
			/// </summary>
			[DllImport(nativeLibName, EntryPoint = "GetFriendLeaderboardScores", CallingConvention = CallingConvention.Cdecl)]
			private static extern void GetFriendLeaderboardScores( ulong handle );
			
			/// <summary>
			/// The externID given here is the index OnLeaderboardInitialized later uses into
			/// leaderboardInfoList.
			/// </summary>
			[DllImport(nativeLibName, EntryPoint = "FindLeaderboard", CallingConvention = CallingConvention.Cdecl)]
			private static extern void FindLeaderboard( [MarshalAs(UnmanagedType.LPStr), In]string leaderboardName, int externID, bool initializingLeaderboard );
			
			/// <summary>
			/// Takes in a leaderboard handle and makes steam start searching for the leaderboard.
			/// </summary>
			static public void BeginInitializeLeaderboards( ref List<LeaderboardInfo> leaderboardNameList ) {
				// Initiate leaderboard search
				Steam.Leaderboards.leaderboardNameList = leaderboardNameList;
				
				// noLeaderboards and currentLeaderboardCount record whether leaderboardInfoList
				// already existed and how many entries it held before any names are appended.
				bool noLeaderboards = true;
				int nameCount = Steam.Leaderboards.leaderboardNameList.Count;
				int currentLeaderboardCount = 0;
				
				// Set up our list of leaderboards
				if ( leaderboardInfoList == null ) {
					leaderboardInfoList = new List<Leaderboard>();
				}
				else {
					noLeaderboards = false;
					currentLeaderboardCount = leaderboardInfoList.Count;
				}
				
				// On a fresh list every name is appended in order, so entry i matches name i,
				// which OnLeaderboardInitialized relies on. If the list already existed and any of
				// its first currentLeaderboardCount entries has a handle, no names are appended.
				// If none has a handle, every name is appended after the existing entries.
				for (int x = 0; x < nameCount; x++){
					bool setNameOnly = true;
					
					if (!noLeaderboards) { 
						for ( int y = 0; y < currentLeaderboardCount; y++ ) {
							if ( leaderboardInfoList[y].hndle > 0 ) {
								setNameOnly = false;
							}
						}	
					}
					
					if ( setNameOnly ) {
						Leaderboard currentLeaderboardInfo = new Leaderboard();
						currentLeaderboardInfo.leaderboardName = leaderboardNameList[x].leaderboardName;
						currentLeaderboardInfo.levelNum = leaderboardNameList[x].levelNum;
						currentLeaderboardInfo.campaignType = leaderboardNameList[x].campaignType;
					
						leaderboardInfoList.Add( currentLeaderboardInfo );
					}
				}
				
				// The flag is set before the first FindLeaderboard goes out, and the whole chain
				// runs from here.
				initializingLeaderboards = true;
				// Starts at -1 because ProcessNextLeaderboard increments before use, so the first
				// find goes out for index 0. With an empty name list, the increment gives 0, which
				// is not below a Count of 0, so completion and its event happen at once.
				currentLeaderboardIndex = -1;
				ProcessNextLeaderboard();
			}
			
			/// <summary>
			/// Returns the friend score list of the named leaderboard.
			/// </summary>
			static public List<PlayerScoreInfo> GetLeaderboardScoreList( string leaderboardName ) {
                
				// Get the friends for a particular leaderboard
				int count = leaderboardInfoList.Count;
				
				// There is no null check, so leaderboardInfoList must already have been created by
				// BeginInitializeLeaderboards. The method returns null both when the name is
				// missing and when no friend score has been added yet.
				for (int x = 0; x < count; x++) {
					if ( leaderboardInfoList[x].leaderboardName == leaderboardName ) {
						return leaderboardInfoList[x].friendScoreList;
					}
				}
				return null;
			}
			
			/// <summary>
			/// Process Current Leaderboards.
			/// </summary>
			static public void Update() {
				
				if (scoreQueue != null) {
					if (scoreQueue.Count > 0) {
						// Peek keeps the score queued while its leaderboard still lacks a handle;
						// it is dequeued only when it can be sent. Scores leave strictly in order,
						// so while the head waits, none behind it are sent.
						LeaderboardScore leaderboardScoreInfo = scoreQueue.Peek();
						
						// As long as the leaderboard info doesn't return a null hndle we shall continue to update score
						ulong hndle = GetLeaderboardHandleByName( leaderboardScoreInfo.leaderboardName );
						if ( hndle > 0 ) { // Steam is not yet initialized if the handle is 0
							// The handle is now nonzero, so the UpdateScore call below uploads
							// directly instead of queuing the score again.
							leaderboardScoreInfo = scoreQueue.Dequeue();
							
							// Update the score
							UpdateScore( leaderboardScoreInfo.leaderboardName, (int)leaderboardScoreInfo.score, leaderboardScoreInfo.forceUpdate );
						}
					}
				}
			}
			
			/// <summary>
			/// Helper method that performs some of the work for FindLeaderboard(). 
			/// </summary>
			static public void UpdateLeaderboardInfo( int externID, ulong hndle ) {
				// Read, modify, store back. If Leaderboard is a struct, the list indexer returns a
				// copy, so only the final assignment makes hndle stick. The name is written back
				// unchanged. externID must be a valid index, or the indexer throws
				// ArgumentOutOfRangeException.
				string leaderboardName  = leaderboardInfoList[externID].leaderboardName;
				Leaderboard currentLeaderboard = leaderboardInfoList[externID];
				currentLeaderboard.leaderboardName = leaderboardName;
				currentLeaderboard.hndle = hndle;
				leaderboardInfoList[externID] = currentLeaderboard;		
			}
			
			/// <summary>
			/// Takes a leaderboard name and a score.  
			/// 
			/// This updates the score but does nothing to for Unity UI.
			/// </summary>
			static public void UpdateScore( string leaderboardName, int score, bool forceUpdate ) {
				// A 0 from GetLeaderboardHandleByName covers both "not yet found" and "name not in
				// list", so a score for an unknown name is queued rather than rejected.
				ulong hndle = GetLeaderboardHandleByName( leaderboardName );
				// As long as the leaderboard info doesn't return a null hndle we shall continue to upload the new score
				if ( hndle > 0  ) {
					// Upates the score on Steam's servers.  Does not return anything, and that took me way too long to find.
					UploadLeaderboardScore( hndle, score, forceUpdate ); 
				}
				else if ( hndle == 0 ) // 0 means not yet initialized
				{
					// The score is stored widened to ulong here; Update casts it back to int
					// before sending it again.
					LeaderboardScore scoreInfo = new LeaderboardScore();
					scoreInfo.leaderboardName = leaderboardName;
					scoreInfo.score = (ulong)score; 
					scoreInfo.forceUpdate = forceUpdate;
					
					// Cram it in the queue
					if (scoreQueue == null) {
						scoreQueue = new Queue<LeaderboardScore>();
					}
					scoreQueue.Enqueue( scoreInfo );
				}
				else { // an error of some kind occurred, we need a default case here.
					System.Console.WriteLine( "FAILED TO UPLOAD LEADERBOARD SCORE: " + leaderboardName );
				}
			}
			
			/// <summary>
			/// Takes in the handle of a Steam Leaderboard and gets the steamIDs and scores of the current player's friends
			/// </summary>
			static public bool DownloadFriendLeaderboardScores( LeaderboardInfo leaderboardInfo ) {
				
				// As long as the leaderboard info doesn't return a null hndle we shall continue
				lbHndle = GetLeaderboardHandleByName( leaderboardInfo.leaderboardName );
				// lbHndle is assigned even when it is 0, and it holds only one handle. Starting a
				// second download before the first completes makes OnLeaderboardCompletedDownload
				// match the second leaderboard.
				if (lbHndle > 0 ) 
				{
					GetFriendLeaderboardScores( lbHndle );
					return true;
				}
				System.Console.WriteLine( "DOWNLOAD ABORTED: " + leaderboardInfo.leaderboardName + " not initialized." );
				return false;
			}
			
			/// <summary>
			/// Helper method to add score of steam friend.
			/// </summary>
			static public void AddFriendScore( ulong hndle, int score, uint friendSteamID ) {
				
				// Friend scores are filed by handle. A result of -1 means no leaderboard has that
				// handle, and only a console line is written.
				int lbIndex = GetLeaderboardIndexByHandle( hndle );
				if ( lbIndex >= 0 ) { // A valid leaderboard handle was returned
					// -1 covers both "no friend list yet" and "friend not in the list". Both go to
					// the add branch, which creates the list if needed.
					int friendIndex = GetLeaderboardFriendIndexByAccount( lbIndex, friendSteamID );
					if (friendIndex >= 0) {
						Leaderboard leaderboardInfo = leaderboardInfoList[lbIndex];
						PlayerScoreInfo friendScoreInfo = leaderboardInfo.friendScoreList[friendIndex];
						friendScoreInfo.score = score;
					}
					else {
						// A new entry looks up the friend's name once through GetFriendNameByID.
						// Later downloads for the same friend only change the score.
						PlayerScoreInfo friendScoreInfo = new PlayerScoreInfo();
						friendScoreInfo.hndle = hndle;
						friendScoreInfo.friendSteamID = friendSteamID;
						friendScoreInfo.friendName = GetFriendNameByID( friendSteamID );
						friendScoreInfo.score = score;
						
						// Initialize our score list if it's empty
						Leaderboard leaderboardInfo = leaderboardInfoList[lbIndex];
						if (leaderboardInfo.friendScoreList == null) {
							leaderboardInfo.friendScoreList = new List<PlayerScoreInfo>();
						}
						leaderboardInfo.friendScoreList.Add( friendScoreInfo );
						// Stores the modified leaderboard back into its slot, so the list holds
						// the version with the added friend.
						leaderboardInfoList[lbIndex] = leaderboardInfo;
					}
				} 
				else {
					System.Console.WriteLine( "TEST MESSAGE: LB NOT FOUND: " + hndle );
				}
			}
			
			/// <summary>
			/// Initializes the loop to complete the intialization process by finding the handles for each leaderboard.
			/// </summary>
			static public void ProcessNextLeaderboard() {
				
				// Each call advances one step, and OnLeaderboardInitialized calls back in after
				// each find. For names A and B the order is: find A at index 0, store A's handle,
				// find B at index 1, store B's handle, then index 2 reaches Count and completion
				// runs.
				currentLeaderboardIndex++;
				// Goes through all of the leaderboards and finds the handle
				if ( currentLeaderboardIndex < leaderboardNameList.Count ) {
					FindLeaderboard( leaderboardNameList[currentLeaderboardIndex].leaderboardName, currentLeaderboardIndex, true);
				} else {
					// leaderboardNameList refers to the list the caller passed to
					// BeginInitializeLeaderboards, so this Clear also empties the caller's list. A
					// later initialization needs a fresh list of names.
					leaderboardNameList.Clear();
					initializingLeaderboards = false;
					if (Steam.SteamLeaderboardInitalizationComplete != null) {
						Steam.SteamLeaderboardInitalizationComplete.Invoke(null, null);
					}
				}
			}
			
			/// <summary>
			/// Helper method to get leaderboard handle by name.
			/// </summary>
			static public ulong GetLeaderboardHandleByName( string leaderboardName ) {
				// The first matching name wins. Returns 0 when the list does not exist yet or the
				// name is absent, the same value as a leaderboard whose handle is not yet known.
				if ( leaderboardInfoList != null ) {
					int leaderboardInfoCount = leaderboardInfoList.Count;
					
					for (int x = 0; x < leaderboardInfoCount; x++) {
						if (leaderboardInfoList[x].leaderboardName == leaderboardName) {
							return leaderboardInfoList[x].hndle; 
						}
					}
				}
				return 0;
			}
			
			/// <summary>
			/// Helper method to get leaderboard index by handle 
			/// </summary>
			static public int GetLeaderboardIndexByHandle( ulong hndle ) {
				// Returns -1 when no entry matches. Passing 0 matches the first entry that still
				// has no handle.
				if (leaderboardInfoList != null) {
					int leaderboardInfoCount = leaderboardInfoList.Count;
					
					for (int i = 0; i < leaderboardInfoCount; i++) {
						if (leaderboardInfoList[i].hndle == hndle) {
							return i; 
						}
					}
				}
				return -1;
			}
			
			/// <summary>
			/// Helper method to get index of steam friendt  
			/// </summary>
			static public int GetLeaderboardFriendIndexByAccount( int lbIndex, uint friendSteamID ) {
				
				// A leaderboard with no friend list yet reports -1, just like a friend who is not
				// found, so AddFriendScore treats both as a new friend.
				if (leaderboardInfoList[lbIndex].friendScoreList == null) {
					Leaderboard leaderboardInfo = leaderboardInfoList[lbIndex];
					leaderboardInfo.friendScoreList = new List<PlayerScoreInfo>();
					return -1;
				} 
				
				int friendInfoCount = leaderboardInfoList[lbIndex].friendScoreList.Count;
				for (int i = 0; i < friendInfoCount; i++) {
					if (leaderboardInfoList[lbIndex].friendScoreList[i].friendSteamID == friendSteamID) {
						return i; 
					}
				}
				return -1;
			}
		}
		#endregion
		
		#region DLC Methods
		/// <summary>
		/// Public Class that Handles Steam DLC Methods
		/// </summary>
		//http://partner.steamgames.com/documentation/dlc
		public static class DLC {
			
			/// <summary>
			/// Determines Whether a DLC is Installed on the User's Steam Client
			/// </summary>
			[DllImport (nativeLibName, EntryPoint = "IsDLCInstalled", CallingConvention = CallingConvention.Cdecl)]
			static public extern bool IsDLCInstalled ( uint appID ); //appID of dlc
		}
		#endregion
		
		#region Steam Controller Methods
		public static class SteamController {
			
			/// <summary>
			/// Each mask is one bit of a ulong button value, covering bits 0 to 20. Test a button
			/// with (buttons &amp; MASK) != 0 and combine masks with |; for example,
			/// STEAM_RIGHT_TRIGGER_MASK | STEAM_LEFT_BUMPER_MASK is 1 | 8 = 9.
			/// </summary>
			public const ulong STEAM_RIGHT_TRIGGER_MASK = ((ulong)1);
			public const ulong STEAM_LEFT_TRIGGER_MASK = ((ulong)1<<1);
			public const ulong STEAM_RIGHT_BUMPER_MASK = ((ulong)1<<2);
			public const ulong STEAM_LEFT_BUMPER_MASK = ((ulong)1<<3);
			public const ulong STEAM_BUTTON_0_MASK = ((ulong)1<<4);
			public const ulong STEAM_BUTTON_1_MASK = ((ulong)1<<5);
			public const ulong STEAM_BUTTON_2_MASK = ((ulong)1<<6);
			public const ulong STEAM_BUTTON_3_MASK = ((ulong)1<<7);
			public const ulong STEAM_TOUCH_0_MASK = ((ulong)1<<8);
			public const ulong STEAM_TOUCH_1_MASK = ((ulong)1<<9);
			public const ulong STEAM_TOUCH_2_MASK = ((ulong)1<<10);
			public const ulong STEAM_TOUCH_3_MASK = ((ulong)1<<11);
			public const ulong STEAM_BUTTON_MENU_MASK = ((ulong)1<<12);
			public const ulong STEAM_BUTTON_STEAM_MASK = ((ulong)1<<13);
			public const ulong STEAM_BUTTON_ESCAPE_MASK = ((ulong)1<<14);
			public const ulong STEAM_BUTTON_BACK_LEFT_MASK = ((ulong)1<<15);
			public const ulong STEAM_BUTTON_BACK_RIGHT_MASK = ((ulong)1<<16);
			public const ulong STEAM_BUTTON_LEFTPAD_CLICKED_MASK = ((ulong)1<<17);
			public const ulong STEAM_BUTTON_RIGHTPAD_CLICKED_MASK = ((ulong)1<<18);
			public const ulong STEAM_LEFTPAD_FINGERDOWN_MASK = ((ulong)1<<19);
			public const ulong STEAM_RIGHTPAD_FINGERDOWN_MASK = ((ulong)1<<20);
			
			[DllImport (nativeLibName, EntryPoint = "ControllerInit", CallingConvention = CallingConvention.Cdecl)]
			static public extern bool Init([MarshalAs(UnmanagedType.LPStr), In] string absolutePathToControllerConfigVDF);
			
			[DllImport (nativeLibName, EntryPoint = "ControllerShutdown", CallingConvention = CallingConvention.Cdecl)]
			static public extern bool Shutdown();
			
			[DllImport (nativeLibName, EntryPoint = "ControllerRunFrame", CallingConvention = CallingConvention.Cdecl)]
			static public extern void RunFrame();
			
			[DllImport (nativeLibName, EntryPoint = "GetControllerState", CallingConvention = CallingConvention.Cdecl)]
			static public extern bool GetControllerState( uint controllerIndex, ref SteamControllerState state );
			
			/// <summary>
			/// durationMicroSec is a ushort, so a single pulse lasts at most 65535 microseconds,
			/// about 65 ms.
			/// </summary>
			[DllImport (nativeLibName, EntryPoint = "TriggerHapticPulse", CallingConvention = CallingConvention.Cdecl)]
			static public extern void TriggerHapticPulse( uint controllerIndex, ESteamControllerPad targetPad, ushort durationMicroSec );
			
			[DllImport (nativeLibName, EntryPoint = "SetOverrideMode", CallingConvention = CallingConvention.Cdecl)]
			static public extern void SetOverrideMode([MarshalAs(UnmanagedType.LPStr), In] string mode);
		}
		#endregion
		
		#region Steam UGC Methods
		/// <summary>
		/// None of these calls returns a result, so outcomes can only come back through the
		/// callbacks registered in Initialize. The file handlers raise their events only on
		/// success.
		/// </summary>
		public static class SteamUGC {
			[DllImport (nativeLibName, EntryPoint = "PublishFile", CallingConvention = CallingConvention.Cdecl)]
			static public extern void PublishFile(uint appId, [MarshalAs(UnmanagedType.LPStr), In] string name, [MarshalAs(UnmanagedType.LPStr), In] string previewName, [MarshalAs(UnmanagedType.LPStr), In] string title, [MarshalAs(UnmanagedType.LPStr), In] string description, EFileVisibility visibility, EFileType tyle);
			
			[DllImport (nativeLibName, EntryPoint = "UpdatePublishedFile", CallingConvention = CallingConvention.Cdecl)]
			static public extern void UpdatePublishedFile(ulong fileID, [MarshalAs(UnmanagedType.LPStr), In] string name, [MarshalAs(UnmanagedType.LPStr), In] string previewName, [MarshalAs(UnmanagedType.LPStr), In] string title, [MarshalAs(UnmanagedType.LPStr), In] string description, EFileVisibility visibility);
			
			[DllImport (nativeLibName, EntryPoint = "DeletePublishedFile", CallingConvention = CallingConvention.Cdecl)]
			static public extern void DeletePublishedFile(ulong fileID);
			
			[DllImport (nativeLibName, EntryPoint = "EnumeratePublishedFiles", CallingConvention = CallingConvention.Cdecl)]
			static public extern void EnumeratePublishedFiles();
			
			[DllImport (nativeLibName, EntryPoint = "GetPublishedFileInfo", CallingConvention = CallingConvention.Cdecl)]
			static public extern void GetPublishedFileInfo(ulong fileID, uint secondsOld);
		}
		#endregion
		
		#region Callback Delegates
		/// <summary>
		/// Each delegate's signature, including parameter types and marshaling attributes, has to
		/// match how the native side invokes it. Initialize's fourteen parameters use these types
		/// one to one.
		/// </summary>
		delegate void ManagedLeaderboardCompletedFriendScoreDownloadDelegate();
		delegate void ManagedLeaderboardFoundDelegate();
		delegate void ManagedLeaderboardFriendScoreDownloadedDelegate(int numEntries);
		delegate void ManagedLeaderboardInitializedDelegate(int externID, ulong hndle);
		delegate void ManagedOverlayStatusChangeDelegate(bool isActive);
		delegate void ManagedPublishedFileDelegate(bool isSuccess, ulong fileID);
		delegate void ManagedReceivedFileInfoDelegate(bool isSuccess, ulong fileID, IntPtr title, IntPtr description, IntPtr tags);
		delegate void ManagedDeletedFileDelegate(bool isSuccess);
		/// <summary>
		/// SizeParamIndex = 2 is zero-based and points at numFileIDs, which tells the marshaler how
		/// many ulongs to copy into fileIDs.
		/// </summary>
		delegate void ManagedEnumeratedFilesDelegate(bool isSuccess, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 2)] ulong[] fileIDs, int numFileIDs);
		delegate void ManagedSharedFileDelegate(bool isSuccess);
		/// <summary>
		/// Taking a raw IntPtr means the string copy happens only in the submitted branch of
		/// OnTextInputDismissed.
		/// </summary>
		delegate void ManagedTextInputDismissedDelegate(bool submitted, IntPtr submittedText);
		delegate void ManagedUpdatedFileDelegate(bool isSuccess);
		delegate void ManagedUserStatsReceivedDelegate(ulong gameId, int resultCode, uint steamUserId);
		delegate void ManagedUserStatsStoredDelegate(bool isSuccess);
		#endregion
		
		

	}
}
