/*
 * Declares the quest module's MessagePack-serialized state, the string ids of quest types, and the
 * payload classes for quest commands. This file has no behaviour. State keys run from 0 to 4.
 * Payload keys start at 1.
 */
using MessagePack;
using DraviBex.Serialization;
using DraviBex.SharedLogic.Modules;
using DraviBex.SharedLogicBase;
using System.Collections.Generic;
using UnityDI;

namespace S
{
    /// <summary>
    /// Integer keys fix each field's position in the serialized array. Renumbering a key changes
    /// the layout, so previously written state would read into the wrong fields.
    /// </summary>
    [MessagePackObject]
    public class QuestModuleState
    {
        /// <summary>
        /// The initializers give a fresh state an empty quest list and zeroed stats, not nulls.
        /// </summary>
        [Key(0)]
        public List<QuestState> Quests = new List<QuestState>();
        [Key(1)]
        public QuestStats QuestStats = new QuestStats();
        [Key(2)]
        public int QuestRerollCounter = 0;
        /// <summary>
        /// Timestamps are longs that default to 0 until first set.
        /// </summary>
        [Key(3)]
        public long LastQuestRerollTimestamp = 0;
        [Key(4)]
        public long LastQuestRevenueX2Timestamp = 0;
    }
}

namespace S
{
    [MessagePackObject]
    public class QuestEventsModule_UpdateEvent
    {
    }
}

namespace DraviBex.SharedLogic.Modules
{
    public class QuestType
    {
        public const string WIN_BATTLE = "win_battle";
        public const string EARN_TROPHIES = "earn_trophies";
        public const string EARN_EXP = "earn_exp";
        public const string REACH_LEVEL = "reach_level";
        /// <summary>
        /// This id is a format string. For example, string.Format(REACH_LEAGUE, 3) yields
        /// "reach_league_3".
        /// </summary>
        public const string REACH_LEAGUE = "reach_league_{0}";
        public const string OPEN_CHESTS = "open_chests";
        public const string COMPLETE_MISSIONS = "complete_missions";
    }
}

namespace S
{
    [MessagePackObject]
    public class QuestModule_IncrementQuestByTypeSL
    {
        /// <summary>
        /// With integer keys starting at 1, MessagePack writes slot 0 of the array as nil.
        /// </summary>
        [Key(1)]
        public string questType { get; set; }
        [Key(2)]
        public int increment { get; set; }
    }

    [MessagePackObject]
    public class QuestModule_IncrementQuestById
    {
        [Key(1)]
        public string questId { get; set; }
        [Key(2)]
        public int delta { get; set; }
    }

    [MessagePackObject]
    public class QuestModule_GiveQuestRevenue
    {
        [Key(1)]
        public string questId { get; set; }
        [Key(2)]
        public bool doubleRevenue { get; set; }
    }

    [MessagePackObject]
    public class QuestModule_SetAdsRevenueX2TimeStamp
    {
    }

    [MessagePackObject]
    public class QuestModule_RerollQuest
    {
        [Key(1)]
        public string questId { get; set; }
    }

    [MessagePackObject]
    public class QuestModule_QuestWatchAds
    {
        [Key(1)]
        public string id { get; set; }
    }
}
