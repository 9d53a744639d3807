using System;
using MessagePack;

namespace DraviBex.SharedLogic.Modules
{
    /// <summary>
    /// One reward: ItemType says what is given ("soft_currency", "bp", "module", ...), ItemId which
    /// one when the row fixes it; an empty ItemId is chosen when the reward is set up.
    /// </summary>
    [Serializable]
    [MessagePackObject]
    public class ChestsRewardDef
    {
        [Key(0)]
        public string Id;

        [Key(1)]
        public string Tag;

        [Key(2)]
        public string ItemType;

        [Key(3)]
        public string ItemId;

        [Key(4)]
        public int Amount;

        [Key(5)]
        public int Tier;

        [Key(6)]
        public int Rarity;

        [Key(7)]
        public string RewardSource;

        [Key(8)]
        public bool UseRarityAndTier;
    }

    /// <summary>
    /// One row of a reward pool: the pool Id, a reward it may give and that reward's weight.
    /// </summary>
    [Serializable]
    public class ChestsRewardPoolDef
    {
        public string Id;
        public string RewardId;
        public float Weight;
    }

    [Serializable]
    public class OfferDef
    {
        public string Id;
        public OfferType OfferType;
        public int UnlockTier;
        public int UnlockLevel;
        public bool IsMultyUse;
        public int DurationSeconds;
        public string PremiumItemId;
    }

    /// <summary>
    /// A quest: progress of QuestType up to Amount pays the rewards tagged RevenueId. Regular quests
    /// open again CooldownTime seconds after they are paid; Weekly ones belong to the event week
    /// QuestGroupIndex.
    /// </summary>
    [Serializable]
    public class QuestDef
    {
        public string Id;
        public string QuestType;
        public string QuestClass;
        public int QuestGroupIndex;
        public int Amount;
        public string RevenueId;
        public int CooldownTime;
    }
}
