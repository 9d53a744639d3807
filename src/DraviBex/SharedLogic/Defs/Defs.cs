using System;

namespace DraviBex.SharedLogic.Defs
{
    /// <summary>
    /// A chest: its Rarity and the list of pools that it draws one reward from each.
    /// </summary>
    [Serializable]
    public class ChestDef
    {
        public string Id;
        public int Rarity;
        public string PoolListId;
    }

    /// <summary>
    /// One row of a pool list: the list Id and one pool in it.
    /// </summary>
    [Serializable]
    public class ChestsRewardPoolListDef
    {
        public string Id;
        public string PoolId;
    }

    [Serializable]
    public class SettingDef
    {
        public string Id;
        public string Value;
    }

    [Serializable]
    public class BotPresetDef
    {
        public string id;
    }

    [Serializable]
    public class PushNotificationDef
    {
        public string Id;
    }

    /// <summary>
    /// The player level from which quests of QuestType are given.
    /// </summary>
    [Serializable]
    public class QuestRequiriementDef
    {
        public string QuestType;
        public int Level;
    }
}
