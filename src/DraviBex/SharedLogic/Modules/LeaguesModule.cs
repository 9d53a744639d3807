using System.Collections.Generic;
using System.Linq;
using DraviBex.Serialization;
using DraviBex.SharedLogicBase;
using UnityDI;

namespace DraviBex.SharedLogic.Modules
{
    /// <summary>
    /// League points, and the chest each season's league and place earn, given once a season.
    /// </summary>
    public class LeaguesModule : SharedLogicModule<LeaguesState>
    {
        [GooglePageRef("LeagueRewards")]
        [Dependency]
        private List<LeagueRewardDef> _leagueRewardDefs;

        [Dependency]
        private ChestModule _chestModule;

        public long Points => State.Points;

        internal void Score(int score)
        {
            State.Points += score;
        }

        [SharedCommand("Добавить очки лиги")]
        internal void ScoreSL(long score)
        {
            State.Points += score;
        }

        /// <summary>
        /// The chest of the smallest Top that the place reaches in that league; null when the season
        /// was claimed before or the place earns nothing.
        /// </summary>
        [SharedCommand("Забрать награду за сезон")]
        internal List<ChestsRewardDef> ClaimRewards(S.SeasonEndInfo seasonEndInfo)
        {
            if (State.ClaimedSeasons == null)
            {
                State.ClaimedSeasons = new List<int>();
            }

            if (State.ClaimedSeasons.Contains(seasonEndInfo.SeasonIndex))
            {
                return null;
            }

            var rewardDef = _leagueRewardDefs
                .Where(a => a.LeagueId == seasonEndInfo.LeagueId && seasonEndInfo.Position <= a.Top)
                .OrderBy(a => a.Top)
                .FirstOrDefault();
            if (rewardDef == null)
            {
                return null;
            }

            State.ClaimedSeasons.Add(seasonEndInfo.SeasonIndex);
            return _chestModule.GiveChestById(rewardDef.ChestId);
        }
    }
}
