using System.Collections.Generic;
using DraviBex.Serialization;
using DraviBex.SharedLogicBase;
using UnityDI;

namespace DraviBex.SharedLogic.Modules
{
    /// <summary>
    /// One reward a day: day N of the streak gives the Nth row of the DailyRewards page.
    /// </summary>
    public abstract class DailyRewardModule : SharedLogicModule<DailyRewardState>
    {
        [GooglePageRef("DailyRewards")]
        [Dependency]
        private List<DailyRewardsDef> _rewardDefs;

        /// <summary>Gives the day's reward times the multiplier; returns what was given.</summary>
        protected abstract ChestsRewardDef GiveRewards(DailyRewardsDef reward, int multiplier);

        /// <summary>The day of the streak that can be claimed now, 0 for none.</summary>
        protected abstract int GetAvailableReward();

        [SharedCommand("Сбросить ежедневные награды")]
        internal void ResetRewards()
        {
            State.RewardStreak = 0;
            State.LastRewardTime = 0;
        }

        /// <summary>
        /// Gives the day's reward, twice over with the bonus, and records the day and the time;
        /// null when no day can be claimed.
        /// </summary>
        [SharedCommand("Забрать ежедневную награду")]
        internal ChestsRewardDef ClaimRewards(bool withBonus)
        {
            var day = GetAvailableReward();
            if (day == 0)
            {
                return null;
            }

            var reward = GiveRewards(_rewardDefs[day - 1], withBonus ? 2 : 1);
            State.RewardStreak = day;
            State.LastRewardTime = CommandTimestamp.Ticks;
            return reward;
        }

        [SharedCommand("Какой день можно забрать, 0 - никакой")]
        internal int Refresh()
        {
            return GetAvailableReward();
        }
    }
}
