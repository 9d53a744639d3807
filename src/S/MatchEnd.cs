using System.Collections.Generic;
using MessagePack;
using DraviBex.SharedLogic.Modules;

namespace S
{
    /// <summary>
    /// The match server's word on how a match ended; Extra holds per-player scores by key.
    /// </summary>
    [MessagePackObject]
    public class MatchEnd
    {
        [Key(0)]
        public string MatchId;

        [Key(1)]
        public MatchResult Result;

        [Key(2)]
        public Dictionary<string, string> Extra;
    }

    /// <summary>
    /// The end of a league season for this player: the league and the place reached.
    /// </summary>
    [MessagePackObject]
    public class SeasonEndInfo
    {
        [Key(0)]
        public int SeasonIndex;

        [Key(1)]
        public string LeagueId;

        [Key(2)]
        public int Position;
    }
}
