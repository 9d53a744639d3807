using MessagePack;
using DraviBex.Serialization;
using DraviBex.ServerShared;
using DraviBex.SharedLogicBase;
using S;
using System;
using UnityDI;

namespace DraviBex.SharedLogic.Modules
{
    /// <summary>
    /// A plain data row. [Serializable] lets Unity serialize its public fields.
    /// </summary>
    [Serializable]
    public class PirateBoxChestDef
    {
        public string Id;
        public string Name;
        public int Rarity;
        public bool ForFree;
        public float ProgressNormalized; // 0 - 1
        public int CostKeys;
        public int BonusSoftMin;
        public int BonusSoftMax;
        public string DescriptionKey;
    }

    /// <summary>
    /// A plain data row. LockerId gates access and PoolListId names the chest list to draw from.
    /// </summary>
    [Serializable]
    public class PirateBoxDef
    {
        public string Id;
        public string Name;// opened box name
        public string PoolListId; // id of pirate box chest list. example:  box_pirate_reward_[*]_men
        public int Rarity;
        public string LockerId; // Ид локера, который нужно открыть до доступа к боксу, NULL - значит сразу.
        public float BaitChance;
        public int BaitRarity;
        public float BaitShipChance;
        public bool IsSpecialBox;
    }
}
