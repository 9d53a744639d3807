using System;
using System.Collections.Generic;
using System.Linq;
using DraviBex.Serialization;
using DraviBex.SharedLogicBase;
using MessagePack;
using UnityDI;

namespace DraviBex.SharedLogic.Modules
{
    /// <summary>
    /// WeekIndex counts weeks from the calendar's start; UnclamedEvent holds the weeks whose finished
    /// event was not claimed.
    /// </summary>
    [MessagePackObject]
    public class QuestEventsModuleState
    {
        [Key(0)]
        public int WeekIndex;

        [Key(1)]
        public bool CliamReward;

        [Key(2)]
        public int[] UnclamedEvent = new int[0];
    }

    /// <summary>
    /// The weekly event: each week one group of Weekly quests, whose reward is claimed once.
    /// </summary>
    public abstract class QuestEventsModule : SharedLogicModule<QuestEventsModuleState>
    {
        [GooglePageRef("Quests")]
        [Dependency]
        protected List<QuestDef> _questDefs;

        [Dependency]
        protected QuestModule _questModule;

        /// <summary>The highest QuestGroupIndex of the Weekly quests.</summary>
        protected int MaxQuestGroupIndex
        {
            get { return _questDefs.Where(a => a.QuestClass == "Weekly").Select(a => a.QuestGroupIndex).DefaultIfEmpty(0).Max(); }
        }

        /// <summary>Remembers the week's event when it was finished and not claimed.</summary>
        internal abstract void CheckUnclamedReward(int weekIndex);

        /// <summary>
        /// On a new week, checks the last week's reward and starts the Weekly quests over, then moves
        /// on to the new week, unclaimed. The default week 0 is no event: nothing is checked.
        /// </summary>
        [SharedCommand("Обновить недельный евент")]
        internal void UpdateEvent()
        {
            var weekIndex = (int)(CommandTimestamp.Ticks / TimeSpan.FromDays(7).Ticks);
            if (weekIndex == State.WeekIndex)
            {
                return;
            }

            if (State.WeekIndex != 0)
            {
                CheckUnclamedReward(State.WeekIndex);
                _questModule.RestartQuestsByClass("Weekly");
            }

            State.WeekIndex = weekIndex;
            State.CliamReward = false;
        }
    }
}
