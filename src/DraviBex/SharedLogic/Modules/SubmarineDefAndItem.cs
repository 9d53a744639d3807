/*
 * Defines the two data shapes for submarines. SubmarineDef is a serializable definition row that
 * adds catalogue, pricing, slot-limit and battle figures to the stats in SubmarineStats.
 * SubmarineItem is the player's owned copy, serialized with MessagePack under fixed integer keys.
 * An owned copy points at its definition through ItemId, which SubmarinesModule sets to the
 * definition's Id and uses for lookups. The item itself holds only per-copy progress: fatigue
 * counters, four upgrade levels, perks, installed modules and the day of the last daily bonus.
 */
using System;
using MessagePack;
using S;
using DraviBex.SharedLogic.Modules;
using DraviBex.SharedLogicBase;

namespace DraviBex.SharedLogic.Modules
{
    using System.ComponentModel;
    using System.Xml.Serialization;

    [Serializable]
    public class SubmarineDef: SubmarineStats
    {
        /// <summary>
        /// Looked up through SubmarineItem.ItemId, so each row needs its own value.
        /// </summary>
        public string Id;
        public string Name;
        public int Tier;
        public SubmarineFaction Faction;
        public string Country;
        public SubmarineType BoatType;
        public string Icon;
        public string Prefab;
        public int SalePriceIngame;
        public bool IsDefault;
        public bool IsPremium;
        public string PriceId;
        public string SkuId;
        public string LockerTagId;
        public int ModuleSlotLimit;
        public int TorpedoSlotLimit;
        public int AddConsSlot2AtLevel;
        public int AddConsSlot3AtLevel;
        /// <summary>
        /// Battles a clean copy fights before its first fatigue level: AddFatigue raises fatigue
        /// once the clean-battle counter reaches Durability minus one.
        /// </summary>
        public int Durability;
        public float Length;
        public int Mass;
        public int Crew;
        public int Year;
        public float WinTrophy;
        public float LoseTrophy;
        public int SurvivalKillScore;
    }
}

namespace S
{
    /// <summary>
    /// Key numbers here start at 3 and are part of the serialized layout, so renumbering or reusing
    /// one makes stored data land in the wrong field.
    /// </summary>
    [MessagePackObject(false)]
    public class SubmarineItem : Item
    {
        [DraviBex.SharedLogicBase.Description("Количество боев без начисления износа")]
        [Key(3)]
        public int NoFatigueBattles;
        
        [DraviBex.SharedLogicBase.Description("Уровень износа")]
        [Key(4)]
        public int FatigueLevel;
        
        /// <summary>
        /// DateTime ticks of the last fatigue change; RecalcFatigue moves it forward by one level's
        /// recovery time for each level it removes.
        /// </summary>
        [DraviBex.SharedLogicBase.Description("Время последнего начисления износа")]
        [Key(5)]
        public long LastFatigueLvlUpTimestamp;
        
        [DraviBex.SharedLogicBase.Description("Корпус (прочность)")]
        [Key(6)]
        public int HullLevel;

        [DraviBex.SharedLogicBase.Description("Двигатель (маневренность)")]
        [Key(7)]
        public int EngineLevel;

        [DraviBex.SharedLogicBase.Description("Основное орудие (урон основного оружия)")]
        [Key(8)]
        public int MainWeaponLevel;

        [DraviBex.SharedLogicBase.Description("Вспомогательное орудие (урон вспомогательного оружия)")]
        [Key(9)]
        public int SecondWeaponLevel;

        [DraviBex.SharedLogicBase.Description("Увеличивает вероятность успешного апгрейда (накручивается в результате неудачных апгрейдов)")]
        [Key(10)]
        public float UpgradeChanceAdd;

        [DraviBex.SharedLogicBase.Description("Список всех перков подлодки")]
        [Key(11)]
        public string[] Perks;

        [DraviBex.SharedLogicBase.Description("Список установенных модулей")]
        [Key(12)]
        public ConsumableModuleItem[] Modules;

        [DraviBex.SharedLogicBase.Description("Индексация по слотам установленных модулей")]
        [Key(13)]
        public string[] ModuleSlots;

        /// <summary>
        /// Ticks of the midnight of the day last claimed. Only the date part is compared, and the
        /// default 0 falls on DateTime's minimum date, which counts as not yet claimed.
        /// </summary>
        [DraviBex.SharedLogicBase.Description("Время получения ежедневной награды лодки")]
        [Key(14)]
        public long DailyBonusTime;

    }
}
