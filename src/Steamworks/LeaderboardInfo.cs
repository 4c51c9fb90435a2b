/*
 * Value type bundling a leaderboard name with three unsigned numbers; the constructor only copies
 * its arguments, and default(LeaderboardInfo) leaves the name null and the numbers zero.
 */
using UnityEngine;

namespace Steamworks {
    public struct LeaderboardInfo
    {
        public string leaderboardName;
        public uint relativeIndex;
        public uint levelNum;
        public uint campaignType;

        public LeaderboardInfo(string leaderboardName, uint relativeIndex, uint levelNum, uint campaignType)
        {
            this.leaderboardName = leaderboardName;
            this.relativeIndex = relativeIndex;
            this.levelNum = levelNum;
            this.campaignType = campaignType;
        }
    }
}
