using DraviBex.SharedLogic.Modules;

namespace DraviBex.ServerCommon.Db
{
    /// <summary>
    /// The match server's record of matches, which confirms what a player says a match ended with.
    /// The match server hands it in; without one, match ends are taken as they come.
    /// </summary>
    public interface IMatchInfo
    {
        bool Validate(string matchId, MatchResult result, string playerId);
    }
}
