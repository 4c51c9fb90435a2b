/*
 * Argument classes for Steamworks events, each a plain holder whose public fields are copied from
 * its constructor parameters without checks. StatsReceivedEventArgs is the type
 * SteamManager.OnUserStatsReceived receives and logs.
 */
using UnityEngine;
using System;

// This file contains all Event Arg classes

namespace Steamworks {
    public class StatsReceivedEventArgs : EventArgs {
        public ulong gameId;
        public int resultCode;
        public uint steamUserId;
        public StatsReceivedEventArgs(ulong gameId, int resultCode, uint steamUserId) {
            this.gameId = gameId;
            this.resultCode = resultCode;
            this.steamUserId = steamUserId;
        }
    }
    public class LeaderboardEventArgs : EventArgs {
        public Leaderboard requestData;
        public LeaderboardEventArgs(Leaderboard requestData) {
            this.requestData = requestData;
        }
    }
    public class GamepadTextInputEventArgs : EventArgs {
        public string text;
        public bool submitted;
        /// <summary>
        /// The input parameter is stored in text, with submitted kept beside it.
        /// </summary>
        public GamepadTextInputEventArgs(string input, bool submitted) {
            this.text = input;
            this.submitted = submitted;
        }
    }
    public class PublishedFileEventArgs : EventArgs {
        public ulong fileID;
        public PublishedFileEventArgs(ulong fileID) {
            this.fileID = fileID;
        }
    }
    public class EnumeratedFilesEventArgs : EventArgs {
        public ulong[] fileIDs;
        public int numFileIDs;
        /// <summary>
        /// numFileIDs is stored as given and is never checked against fileIDs.Length.
        /// </summary>
        public EnumeratedFilesEventArgs(ulong[] fileIDs, int numFileIDs) {
            this.fileIDs = fileIDs;
            this.numFileIDs = numFileIDs;
        }
    }
    public class ReceivedFileInfoEventArgs : EventArgs {
        public ulong fileID;
        public string file;
        public string description;
        public string tags;
        /// <summary>
        /// Parameter fileId fills field fileID.
        /// </summary>
        public ReceivedFileInfoEventArgs(ulong fileId, string file, string description, string tags) {
            this.fileID = fileId;
            this.file = file;
            this.description = description;
            this.tags = tags;
        }
    }
}
