/*
 * DailyRewardsDef is a config row pairing an id with a reward, an icon, a color and a month index.
 * DailyRewardState stores the last reward time and the streak under fixed keys.
 */
using System;
using MessagePack;
using DraviBex.SharedLogic.Modules;
using UnityEngine;

namespace DraviBex.SharedLogic.Modules
{
    [Serializable]
    public class DailyRewardsDef
    {
        public String Id;

        public String RewardId;

        public String Icon;

        public String Color;

        public Int32 MonthIndex;
    }
    
    [MessagePackObject(false)]
    public class DailyRewardState
    {
        [Key(0)]
        public Int64 LastRewardTime;

        [Key(1)]
        public Int32 RewardStreak;
    }
}
