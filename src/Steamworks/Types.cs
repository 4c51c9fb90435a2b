/*
 * Plain data types for the Steamworks namespace: enums for file kinds, file visibility and
 * controller pads, and structs for friend names, leaderboards and their scores, score submissions,
 * leaderboard requests and controller state. They carry fields only, with no methods.
 */
using UnityEngine;
using Stopwatch = System.Diagnostics.Stopwatch;
using System.Collections.Generic;

namespace Steamworks {
    /// <summary>
    /// Members count up from COMMUNITY at 0, so INTEGRATEDGUIDE is 10 and EFileType_MAX is 11,
    /// equal to the number of members before it.
    /// </summary>
    public enum EFileType{
        EFileType_COMMUNITY = 0,
        EFileType_MICROTRANSACTION,
        EFileType_COLLECTION,
        EFileType_ART,
        EFileType_VIDEO,
        EFileType_SCREENSHOT,
        EFileType_GAME,
        EFileType_SOFTWARE,
        EFileType_CONCEPT,
        EFileType_WEBGUIDE,
        EFileType_INTEGRATEDGUIDE,
        EFileType_MAX
    };

    public enum EFileVisibility
    {
        /// <summary>
        /// PUBLIC is 0, FRIENDSONLY 1 and PRIVATE 2.
        /// </summary>
        EFileVisibility_PUBLIC = 0,
        EFileVisibility_FRIENDSONLY,
        EFileVisibility_PRIVATE
    };

    public enum ESteamControllerPad
    {
        k_ESteamControllerPad_Left,
        k_ESteamControllerPad_Right
    }

    public struct Friend{
        public string friendName;
    }

    public struct Leaderboard{
        public string leaderboardName;
        public System.UInt64 hndle;
        public System.UInt32 campaignType;
        public System.UInt32 levelNum;
        /// <summary>
        /// A reference field: copies of this struct share one list, and it is null until assigned.
        /// </summary>
        public List<PlayerScoreInfo> friendScoreList;
    }

    public struct PlayerScoreInfo{
        public System.UInt64 hndle;
        public System.UInt32 friendSteamID;
        public string friendName;
        public int score;
    }

    public struct LeaderboardScore{
        public string leaderboardName;
        public System.UInt64 score;
        public bool forceUpdate;
    }

    public struct LeaderboardRequestData{
        public System.UInt64 requestID;
        public System.UInt32 campaignType;
        public int levelNum;
    }

    public struct SteamControllerState
    {
        public System.UInt32 packetNum;
        /// <summary>
        /// The pad coordinates are signed 16-bit values, ranging from -32768 to 32767.
        /// </summary>
        public System.UInt64 buttons;
        public System.Int16 leftPadX;
        public System.Int16 leftPadY;
        public System.Int16 rightPadX;
        public System.Int16 rightPadY;
    };



}
