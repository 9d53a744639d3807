using System;
using System.Collections.Generic;
using System.Linq;
using DraviBex.Serialization;
using DraviBex.SharedLogic.Defs;
using DraviBex.SharedLogicBase;
using S;
using UnityDI;

namespace DraviBex.SharedLogic.Modules
{
    /// <summary>
    /// Quests: each one is given once the player's level meets its type's requirement, counts its
    /// progress up to its Amount while it is open, and pays its rewards once when finished. A paid
    /// Regular quest opens again one cooldown later.
    /// </summary>
    public abstract class QuestModule : SharedLogicModule<QuestModuleState>
    {
        [GooglePageRef("Quests")]
        [Dependency]
        protected List<QuestDef> _questDefs;

        [Dependency]
        protected Dictionary<string, QuestDef> _questDefsDictionary;

        [GooglePageRef("ChestRewards")]
        [Dependency]
        protected List<ChestsRewardDef> _chestsRewardDefs;

        [Dependency]
        private Dictionary<string, QuestRequiriementDef> _questRequiriementDefsDict;

        protected List<QuestState> _questStates => State.Quests;

        protected abstract int PlayerLevel { get; }

        public abstract int MaxRerollCounter { get; }

        /// <summary>Sets up the quest's rewards in its state.</summary>
        protected abstract void SetupRevenue(QuestState questState);

        protected abstract void GiveRevenue(QuestState questState, bool doubleRevenue, DateTime dateTime);

        /// <summary>The time from which a quest given at this time is open, in ticks.</summary>
        protected virtual long GetQuestTimestamp(string questId, DateTime time)
        {
            return time.Ticks;
        }

        internal void IncrementQuestByType(string questType, int increment)
        {
            IncrementQuests(a => _questDefsDictionary[a.Id].QuestType == questType, increment);
        }

        [SharedCommand("Увеличить прогресс квестов указанного типа")]
        internal void IncrementQuestByTypeSL(string questType, int increment)
        {
            IncrementQuestByType(questType, increment);
        }

        [SharedCommand("Увеличить прогресс квеста")]
        internal void IncrementQuestById(string questId, int delta)
        {
            IncrementQuests(a => a.Id == questId, delta);
        }

        /// <summary>
        /// Pays a finished quest once; a Regular quest then starts over, open one cooldown later.
        /// </summary>
        [SharedCommand("Забрать награду за квест")]
        internal void GiveQuestRevenue(string questId, bool doubleRevenue)
        {
            var questState = _questStates.FirstOrDefault(a => a.Id == questId);
            if (questState == null || questState.Claimed || questState.Completed < _questDefsDictionary[questId].Amount)
            {
                return;
            }

            GiveRevenue(questState, doubleRevenue, CommandTimestamp);

            var questDef = _questDefsDictionary[questId];
            if (questDef.QuestClass == "Regular")
            {
                var restarted = MakeQuestState(questId, CommandTimestamp + TimeSpan.FromSeconds(questDef.CooldownTime));
                _questStates[_questStates.IndexOf(questState)] = restarted;
            }
            else
            {
                questState.Claimed = true;
            }
        }

        [SharedCommand("Время просмотра рекламы за двойную награду")]
        internal void SetAdsRevenueX2TimeStamp()
        {
            State.LastQuestRevenueX2Timestamp = CommandTimestamp.Ticks;
        }

        /// <summary>Gives the quest a fresh state, at most MaxRerollCounter times a day.</summary>
        [SharedCommand("Заменить квест")]
        internal void RerollQuest(string questId)
        {
            if (new DateTime(State.LastQuestRerollTimestamp).Date != CommandTimestamp.Date)
            {
                State.QuestRerollCounter = 0;
            }

            var index = _questStates.FindIndex(a => a.Id == questId);
            if (index < 0 || State.QuestRerollCounter >= MaxRerollCounter)
            {
                return;
            }

            State.QuestRerollCounter++;
            State.LastQuestRerollTimestamp = CommandTimestamp.Ticks;
            _questStates[index] = MakeQuestState(questId, CommandTimestamp);
        }

        /// <summary>After an ad the quest opens now, without waiting for its cooldown.</summary>
        [SharedCommand("Открыть квест за просмотр рекламы")]
        internal void QuestWatchAds(string id)
        {
            var questState = _questStates.FirstOrDefault(a => a.Id == id);
            if (questState != null)
            {
                questState.Timestamp = CommandTimestamp.Ticks;
            }
        }

        /// <summary>The defs of the finished quests of that class.</summary>
        public List<QuestDef> ComplitedQuestByClass(string questClass)
        {
            return _questStates
                .Select(a => new { State = a, Def = _questDefsDictionary[a.Id] })
                .Where(a => a.Def.QuestClass == questClass && a.State.Completed >= a.Def.Amount)
                .Select(a => a.Def)
                .ToList();
        }

        /// <summary>Starts the quests of that class over: the next progress gives them again.</summary>
        internal void RestartQuestsByClass(string questClass)
        {
            _questStates.RemoveAll(a => _questDefsDictionary[a.Id].QuestClass == questClass);
        }

        private void IncrementQuests(Func<QuestState, bool> questChecker, int increment)
        {
            GiveAvailableQuests();
            foreach (var questState in _questStates)
            {
                var questDef = _questDefsDictionary[questState.Id];
                if (!questChecker(questState) || questState.Claimed || questState.Timestamp > CommandTimestamp.Ticks)
                {
                    continue;
                }

                questState.Completed = Math.Min(questDef.Amount, questState.Completed + increment);
            }
        }

        /// <summary>Gives each quest not given yet whose type's required level the player has.</summary>
        private void GiveAvailableQuests()
        {
            foreach (var questDef in _questDefs)
            {
                QuestRequiriementDef requirement;
                var requiredLevel = _questRequiriementDefsDict.TryGetValue(questDef.QuestType, out requirement) ? requirement.Level : 0;
                if (requiredLevel > PlayerLevel || _questStates.Any(a => a.Id == questDef.Id))
                {
                    continue;
                }

                _questStates.Add(MakeQuestState(questDef.Id, CommandTimestamp));
            }
        }

        private QuestState MakeQuestState(string questId, DateTime time)
        {
            var questState = new QuestState
            {
                Id = questId,
                Timestamp = GetQuestTimestamp(questId, time),
            };
            SetupRevenue(questState);
            return questState;
        }
    }
}
