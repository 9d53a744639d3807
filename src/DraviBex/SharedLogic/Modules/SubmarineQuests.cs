/*
 * Turns player progress into quest increments and pays quest rewards through the chest module.
 * OnInjected subscribes three handlers: level-ups feed reach_level, successful upgrades feed
 * upgrade_boat, and gaining a submarine feeds the boat_tier_N quests. IncrementQuestsIfMissing
 * runs the same handlers over the current level and every slotted submarine. The level-based
 * handlers read the first matching quest state's target and progress through GetCompletedByType,
 * so they add only the shortfall. Regular quests get timestamps aligned to whole cooldown periods
 * counted from first login.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DraviBex.SharedLogic;
using S;
using UnityDI;

namespace DraviBex.SharedLogic.Modules
{
    public class SubmarineQuests : QuestModule, IDependent
    {
        [Dependency]
        private SubmarineChestModule _submarineChestModule;
        
        [Dependency]
        private ExperienceModule _experienceModule;
        
        [Dependency]
        private PremiumModule _premiumModule;
        
        [Dependency]
        private PlayerIdentity _playerIdentityModule;
        
        [Dependency]
        private SubmarineUpgradesModule _submarineUpgradesModule;
        
        [Dependency]
        private SubmarinesModule _submarinesModule;
        
        /// <summary>
        /// Called once dependencies are set. Nothing here unsubscribes, so a second call would
        /// attach each handler twice.
        /// </summary>
        public void OnInjected()
        {
            _experienceModule.OnLevelUpInternal += IncrementLevelUpQuests;

            _submarineUpgradesModule.OnUpgradeSuccessInternal += IncrementOnUpgradeQuests;

            _submarinesModule.OnBuySubmarineInternal += IncrementOnBuySubmarineTierQuests;
        }

        /// <summary>
        /// Counts the bought tier and every lower tier once each: i runs from Tier-1 down to 0, so
        /// questSubmarineTier runs 1, 2, up to Tier. A tier of 0 or less adds nothing.
        /// </summary>
        internal void IncrementOnBuySubmarineTierQuests(string submarineDefId)
        {
            var buyedSubmarineDef = _submarinesModule.GetSubmarineDef(submarineDefId);
            
            for (var i = buyedSubmarineDef.Tier - 1; i >= 0; i--)
            {
                var questSubmarineTier = buyedSubmarineDef.Tier - i;
                
                IncrementQuestByTypeSL(string.Format(SubmarineQuestType.BOAT_TIER, questSubmarineTier), 1);
            }
        }
        
        /// <summary>
        /// The level used is SubmarinesModule.SubmarineLevel, which is the sum of the four upgrade
        /// levels plus one.
        /// </summary>
        internal void IncrementOnUpgradeQuests(SubmarineItem submarine)
        {
            var completedPerType = GetCompletedByType(SubmarineQuestType.UPGRADE_BOAT);

            var submarineLevel = _submarinesModule.SubmarineLevel(submarine);
            var questNextLevel = completedPerType.Keys.ElementAt(0);
            var questCurrentLevel = completedPerType.Values.ElementAt(0);
            
            // Below the target, only the levels not yet counted are added. At or past it, the
            // increment is enough to reach the target. For example, with target 5 and 2 completed,
            // level 4 adds 2 and level 7 adds 3. With no matching quest ({0,0}) the whole level is
            // added, for the quests that the increment gives.
            if (submarineLevel < questNextLevel)
            {
                submarineLevel -= questCurrentLevel;
            }
            else if (questNextLevel > 0)
            {
                submarineLevel = questNextLevel - questCurrentLevel;
            }
            
            if (submarineLevel < 0)
            {
                submarineLevel = 0;
            }
            
            IncrementQuestByTypeSL(SubmarineQuestType.UPGRADE_BOAT, submarineLevel);
        }
        
        /// <summary>
        /// Replays the handlers from current state. Storage copies are not visited, because
        /// GetAllSubmarines returns only slotted ones. Tier quests gain one per tier on every call,
        /// while the level-based ones add only the shortfall.
        /// </summary>
        internal void IncrementQuestsIfMissing()
        {
            var allSubmarines = _submarinesModule.GetAllSubmarines();

            foreach (var submarine in allSubmarines)
            {
                IncrementOnUpgradeQuests(submarine);
                IncrementOnBuySubmarineTierQuests(submarine.ItemId);
            }

            IncrementLevelUpQuests(_experienceModule.Level);
        }

        /// <summary>
        /// Uses the same capping as IncrementOnUpgradeQuests, for reach_level. With target 10 and 4
        /// completed, level 6 adds 2 and level 12 adds 6.
        /// </summary>
        internal void IncrementLevelUpQuests(int level)
        {
            var completedPerType = GetCompletedByType("reach_level");

            var playerLevel = level;
            var questNextLevel = completedPerType.Keys.ElementAt(0);
            var questCurrentLevel = completedPerType.Values.ElementAt(0);
            
            if (playerLevel < questNextLevel)
            {
                playerLevel -= questCurrentLevel;
            }
            else if (questNextLevel > 0)
            {
                playerLevel = questNextLevel - questCurrentLevel;
            }
            
            if (playerLevel < 0)
            {
                playerLevel = 0;
            }
            
            IncrementQuestByTypeSL("reach_level", playerLevel);
        }

        /// <summary>
        /// Attaches a reward only when a chest reward def's Tag equals the quest def's RevenueId.
        /// The first such def is used, and when there is none the quest gets no reward.
        /// </summary>
        protected override void SetupRevenue(QuestState questState)
        {
            var def = _questDefsDictionary[questState.Id];
            var revenue = _chestsRewardDefs.FirstOrDefault(x => x.Tag == def.RevenueId);
            
            if (revenue == null)
            {
                return;
            }   

            var chest = this.CloneMessagePackObject(revenue);
            questState.Rewards.Add(_submarineChestModule.SetupReward(chest));
        }

        protected override void GiveRevenue(QuestState questState, bool doubleRevenue, DateTime dateTime)
        {
            foreach (var _ in questState.Rewards)
            {
                _submarineChestModule.GiveRewardToPlayer(questState.Rewards[0]);
                
                if (doubleRevenue)
                {
                    _submarineChestModule.GiveRewardToPlayer(questState.Rewards[0]);
                }
            }
        }

        /// <summary>
        /// Regular quests get the start of the current cooldown period counted from first login;
        /// other classes use the base rule. With a cooldown of 86400 seconds and a time 2.5 days
        /// after first login, the tick division truncates to 2, so the result is first login plus 2
        /// days.
        /// </summary>
        protected override long GetQuestTimestamp(string questId, DateTime time)
        {
            var questDef = _questDefsDictionary[questId];
            if (questDef.QuestClass != "Regular")
            {
                return base.GetQuestTimestamp(questId, time);
            }
            
            var timeSpentSinceTutorial = time - _playerIdentityModule.FirstLoginTimestamp;
            var cooldownsAfterTutorial = timeSpentSinceTutorial.Ticks / TimeSpan.FromSeconds(questDef.CooldownTime).Ticks;

            return (_playerIdentityModule.FirstLoginTimestamp + TimeSpan.FromSeconds(cooldownsAfterTutorial * questDef.CooldownTime)).Ticks;
        }

        protected override int PlayerLevel => _experienceModule.Level;
        /// <summary>
        /// Premium status is checked at CommandTimestamp, giving 3 rerolls instead of 2.
        /// </summary>
        public override int MaxRerollCounter => _premiumModule.IsPremiumActive(CommandTimestamp) ? 3 : 2;

        public Dictionary<int,int> GetCompletedByType(string questType)
        {
            return GetCompletedByType(def => def.QuestType == questType);
        }

        /// <summary>
        /// Scans quest states in order and returns a one-entry dictionary mapping the first
        /// matching def's Amount to that state's Completed, or {0,0} when nothing matches. First
        /// throws if a state's id has no def.
        /// </summary>
        internal Dictionary<int,int> GetCompletedByType(Func<QuestDef,bool> questChecker)
        {
            for (int i = 0; i < _questStates.Count; i++)
            {
                var def = _questDefs.First(x => x.Id == _questStates[i].Id);
                if (questChecker(def))
                {
                    return new Dictionary<int, int> {{def.Amount,_questStates[i].Completed}};
                }
            }

            return new Dictionary<int, int> {{0,0}};
        }
    }
}
