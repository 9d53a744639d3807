using System.Collections.Generic;
using MessagePack;
using DraviBex.SharedLogic.Modules;

namespace S
{
    /// <summary>
    /// One quest's progress: Completed counts up to the def's Amount, Rewards are set up when the
    /// quest is given, and it counts only from Timestamp (ticks) on. Claimed once its rewards are paid.
    /// </summary>
    [MessagePackObject]
    public class QuestState
    {
        [Key(0)]
        public string Id;

        [Key(1)]
        public int Completed;

        [Key(2)]
        public List<ChestsRewardDef> Rewards = new List<ChestsRewardDef>();

        [Key(3)]
        public long Timestamp;

        [Key(4)]
        public bool Claimed;
    }
}
