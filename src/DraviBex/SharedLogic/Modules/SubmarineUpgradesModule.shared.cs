/*
 * Runs submarine part upgrades for the hull, engine, main weapon and second weapon, and gives back
 * blueprints for a fee. Upgrade costs and chances come from config rows keyed by the target level,
 * so the next level is always current level + 1. TryUpgrade checks the cost, spends soft currency
 * and blueprints, and rolls for success. It then either raises UpgradeChanceAdd on the submarine
 * item or bumps the part level, then fires the internal event followed by the scheduled
 * notification. The read-only helpers CanUpgrade, GetBlueprintChanceUpgrade, HasUpgradeMaxLevel
 * and GetSubmarineUpgradeDelta use the same level-to-key lookup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DraviBex.Serialization;
using UnityDI;
using S;
using DraviBex.SharedLogicBase;

namespace DraviBex.SharedLogic.Modules
{
    public class SubmarineUpgradesModule : SharedLogicModule<SubmarineUpgradesModuleState>
    {
        [GooglePageRef("SubmarineUpgrades")]
		[Dependency]
        List<SubmarineUpgradesDef> _submarineUpgradesDefs;

        /// <summary>
        /// GetBlueprintChanceUpgrade scans this list in order and takes the first row whose
        /// MaxUpgradeValue is above the running chance, so row order decides which bonus applies.
        /// </summary>
        [GooglePageRef("UpgradeBlueprintChances")]
		[Dependency]
        List<UpgradeBlueprintChancesDef> _upgradeBlueprintChancesDefs;

        [Dependency]
        Dictionary<string, SubmarineDef> _submarinesDefsDict;

        [Dependency]
        Dictionary<string, PriceDef> _pricesDefsDict;

        /// <summary>
        /// Keyed by target level as a string ("1", "2", ...). When the key for current level + 1 is
        /// missing, the part is at its top level.
        /// </summary>
        [Dependency]
		Dictionary<string, SubmarineUpgradesDef> _submarineUpgradesDefsDict;

        [Dependency]
		Dictionary<string, UpgradeBlueprintChancesDef> _upgradeBlueprintChancesDefsDict;

        [Dependency]
		MoneyModule _moneyModule;

        [Dependency]
		StorageModule _storageModule;

        [Dependency]
		RandomModule _randomModule;

        [Dependency]
		SubmarinesModule _submarinesModule;

        [Dependency]
		BlueprintModule _blueprintModule;

        [Dependency]
		PerksModule _perksModule;

        [Dependency]
        SubmarineQuests _questModule;
        
        [Dependency]
        private LockerModule _lockerModule;
        /// <summary>
        /// On a successful upgrade, rows with this submarine's ItemId and LockerType.Submarine are
        /// picked from here.
        /// </summary>
        [Dependency]
        List<LockerDef> _lockerDefs;

        /// <summary>
        /// Outward notification on a failed roll, carrying the slot index.
        /// </summary>
        public ScheduledAction<int> OnFailedToUpgrade;
        /// <summary>
        /// Outward notification on success, carrying the part type name and the level just reached.
        /// </summary>
        public ScheduledAction<string, int> OnUpgradeSuccessed;

        /// <summary>
        /// Both internal events start with an empty handler and fire before the matching scheduled
        /// notification.
        /// </summary>
        internal event Action<SubmarineItem> OnUpgradeSuccessInternal = (item) => { };
        internal event Action<SubmarineItem> OnUpgradeFailInternal = (item) => { };

        public SubmarineUpgradesModule()
        {
            // Created here so both notifications exist before any command can schedule on them.
            OnFailedToUpgrade = new ScheduledAction<int>(ScheduledActionCaller);
            OnUpgradeSuccessed = new ScheduledAction<string, int>(ScheduledActionCaller);
        }

        /// <summary>
        /// Returns false when no def exists for the next level. Otherwise it checks soft currency
        /// and the base PriceBlueprints only; TryUpgrade also requires the extra blueprints the
        /// player adds.
        /// </summary>
        public bool CanUpgrade(SubmarineBlueprintType submarineUpgradeType, SubmarineItem submarineItem)
		{
            var level = GetSubmarineUpgradeLevel(submarineUpgradeType, submarineItem);
            var key = (level + 1).ToString();

            var submarineDef = _submarinesDefsDict[submarineItem.ItemId];
            var priceDef     = _pricesDefsDict[submarineDef.PriceId];
            var submarinePriceIngame = _moneyModule.GetIngamePrice(priceDef);

            if (!_submarineUpgradesDefsDict.ContainsKey(key))
                return false;

            var upgradeDef = _submarineUpgradesDefsDict[key];
            // The soft cost is a fraction of the submarine's in-game price, truncated to int. For
            // example, price 1000 × PriceSoft 0.25 = 250, and 1000 × 0.3333 = 333.3 becomes 333.
            var priceInSoft = (int) ((decimal)submarinePriceIngame * (decimal)upgradeDef.PriceSoft);

            return _moneyModule.EnoughMoney(MoneyType.MoneyTypeIngame, priceInSoft)
                && _blueprintModule.SubmarineEnough(submarineUpgradeType, submarineDef.Tier, upgradeDef.PriceBlueprints);
        }

        /// <summary>
        /// Starts from the next level's SuccessChance plus the item's carried UpgradeChanceAdd,
        /// then adds one bonus per extra blueprint. For example, 0.5 + 0.1 = 0.6, and two
        /// blueprints with a matching row of ValueAdd 0.05 give 0.7. If no item is passed, the
        /// active submarine is used.
        /// </summary>
        public decimal GetBlueprintChanceUpgrade(SubmarineBlueprintType submarineUpgradeType, int countBlueprints, SubmarineItem submarineItem = null)
        {
            submarineItem = submarineItem ?? _submarinesModule.GetActiveSubmarine();

            var level = GetSubmarineUpgradeLevel(submarineUpgradeType, submarineItem) + 1;
            var upgradesDef = _submarineUpgradesDefsDict[level.ToString()];
            var itemChanceAdd = submarineItem.UpgradeChanceAdd;

            decimal cumulativeChance    = (decimal)upgradesDef.SuccessChance + (decimal)itemChanceAdd;
            decimal addChance = 0;
            for (int i = 0; i < countBlueprints; i++)
            {
                // The 0.99 check runs before each addition, so the result can go past it. For
                // example, 0.97 plus a last bonus of 0.05 returns 1.02.
                if ((cumulativeChance + addChance) >= 0.99m)
                    return cumulativeChance + addChance;
                
                // First throws InvalidOperationException when no row's MaxUpgradeValue exceeds the
                // current total.
                var upgradeBlueprintChance = _upgradeBlueprintChancesDefs.First(a => a.MaxUpgradeValue > (float)(cumulativeChance + addChance));
                if (upgradeBlueprintChance != null)
                    addChance =  Math.Round(addChance + (decimal)upgradeBlueprintChance.ValueAdd, 2);
            }

            return cumulativeChance + addChance;
        }

	    [SharedCommand("Пробуем прокачать указанный тип токена лодки в указанном слоте")]
        internal void TryUpgrade(SubmarineBlueprintType submarineUpgradeType, int slotIndex, int blueprintsCount)
        {
            var submarineItem = _submarinesModule.GetSubmarine(slotIndex);
            var itemUpgrade = new SubmarineItemUpgrade(submarineUpgradeType, submarineItem);

            var submarineDef = _submarinesDefsDict[submarineItem.ItemId];
            var priceDef     = _pricesDefsDict[submarineDef.PriceId];
            var submarinePriceIngame = _moneyModule.GetIngamePrice(priceDef);

            var level = itemUpgrade.Level + 1;
            var upgradeDef = _submarineUpgradesDefsDict[level.ToString()];
            // Same cost formula as CanUpgrade, so the two stay in step.
            var priceInSoft = (int) ((decimal)submarinePriceIngame * (decimal)upgradeDef.PriceSoft);

            if (blueprintsCount < 0 || !_moneyModule.EnoughMoney(MoneyType.MoneyTypeIngame, priceInSoft)
                || !_blueprintModule.SubmarineEnough(submarineUpgradeType, submarineDef.Tier, upgradeDef.PriceBlueprints + blueprintsCount))
                return;

            _moneyModule.Spend(MoneyType.MoneyTypeIngame, priceInSoft, "Upgrade", "tier_" + submarineDef.Tier);
            // Money and all blueprints (base price plus extras) are spent before the roll, so a
            // failed attempt still uses them up.
            _blueprintModule.SubmarineSpend(submarineUpgradeType, submarineDef.Tier, upgradeDef.PriceBlueprints + blueprintsCount);

            var successChance = GetBlueprintChanceUpgrade(submarineUpgradeType, blueprintsCount, submarineItem);
            bool isSuccess = false;

            // The target levels 1 and 2 always succeed; from level 3 on, the roll is compared with
            // the computed chance.
            if (level < 3)
                isSuccess = true;
            else
                isSuccess = _randomModule.Random() < successChance;

			
			if (!isSuccess)
			{
                // A failure adds the next level's FailChanceMod to the item's carried chance,
                // which raises later attempts until a success resets it.
                submarineItem.UpgradeChanceAdd = (float)((decimal)submarineItem.UpgradeChanceAdd + (decimal)upgradeDef.FailChanceMod);
                OnUpgradeFailInternal?.Invoke(submarineItem);
                OnFailedToUpgrade.Schedule(slotIndex);
				return;
			}
            
            // Success clears the carried bonus so it cannot stack into the next level.
            submarineItem.UpgradeChanceAdd = 0.0f;
            //unlock locker downgrade skin (SubmarineUpgrades)
            var filteredLockers = _lockerDefs.Where(x => x.SubmarineId == submarineItem.ItemId && x.LockerType == LockerType.Submarine);
            // ToList fixes the set of locked lockers before the level changes below.
            var lockedLockers = filteredLockers.Where(x => _lockerModule.IsLocked(x.Tag)).ToList();
            
            itemUpgrade.Level++;
            
            foreach (var lockerDef in lockedLockers)
            {
                if (!_lockerModule.IsLocked(lockerDef.Tag))
                    _lockerModule.Unlock(lockerDef.Tag);
            }
            OnUpgradeSuccessInternal?.Invoke(submarineItem);
            // level here is the new level, already current + 1.
            OnUpgradeSuccessed.Schedule(submarineUpgradeType.ToString(), level);
        }

        [SharedCommand]
        internal void TryUpgradeHull(int slotIndex, int blueprintsCount)
        {
            TryUpgrade(SubmarineBlueprintType.Hull, slotIndex, blueprintsCount);
        }

        [SharedCommand]
        internal void TryUpgradeEngine(int slotIndex, int blueprintsCount)
        {
            TryUpgrade(SubmarineBlueprintType.Engine, slotIndex, blueprintsCount);
        }

        [SharedCommand]
        internal void TryUpgradeMainWeapon(int slotIndex, int blueprintsCount)
        {
            TryUpgrade(SubmarineBlueprintType.MainWeapon, slotIndex, blueprintsCount);
        }

        [SharedCommand]
        internal void TryUpgradeSecondWeapon(int slotIndex, int blueprintsCount)
        {
            TryUpgrade(SubmarineBlueprintType.SecondWeapon, slotIndex, blueprintsCount);
        }

        /// <summary>
        /// Spends costAmount of costType and grants blueprintsAmount for the given type and tier.
        /// Nothing happens if funds are short.
        /// </summary>
        [SharedCommand]
        internal void TryRefundBlueprints(MoneyType costType, int costAmount,
            SubmarineBlueprintType bpType, int submarineTier, int blueprintsAmount)
        {
			
			if (_moneyModule.EnoughMoney(costType, costAmount))
            {
                _moneyModule.Spend(costType, costAmount, "Refund", "tier_" + submarineTier);
                _blueprintModule.AddSubmarineBlueprints(bpType, submarineTier, blueprintsAmount, "Refund", string.Empty);
            }
        }

        [Description("Возвращает уровень подлодки из указанного слота")]
        public int SubmarineLevel(int slotIndex)
        {
            var submarine = _submarinesModule.GetSubmarine(slotIndex);

            return _submarinesModule.SubmarineLevel(submarine);
        }

        /// <summary>
        /// Highest level among all owned submarines with this id, or 0 when none is owned.
        /// </summary>
        public int SubmarineMaxLevelById(string submarineId)
        {
            var subs = _submarinesModule.GetSubmarinesById(submarineId);

            return subs.Any() ? subs.Max(a => _submarinesModule.SubmarineLevel(a)) : 0;
        }

        public int SubmarineLevelBySerialId(int serialId)
        {
            var sub = _submarinesModule.GetSubmarineBySerialId(serialId);

            return _submarinesModule.SubmarineLevel(sub);
        }
        
        /// <summary>
        /// Maps a part type to the item's level field. It throws NotImplementedException for any
        /// other type, as do the matching switches below.
        /// </summary>
        public int GetSubmarineUpgradeLevel(SubmarineBlueprintType type, SubmarineItem item)
        {
            switch (type)
            {
                case SubmarineBlueprintType.Hull: return item.HullLevel;
                case SubmarineBlueprintType.Engine: return item.EngineLevel;
                case SubmarineBlueprintType.MainWeapon: return item.MainWeaponLevel;
                case SubmarineBlueprintType.SecondWeapon: return item.SecondWeaponLevel;
                default: throw new NotImplementedException(type.ToString());
            }
        }

        /// <summary>
        /// Read/write view of one part level on a submarine item, so TryUpgrade can bump the level
        /// without switching on the type itself.
        /// </summary>
        class SubmarineItemUpgrade
        {
            SubmarineBlueprintType _type;
            SubmarineItem _item;

            public SubmarineItemUpgrade(SubmarineBlueprintType type, SubmarineItem item)
            {
                _type = type;
                _item = item;
            }

            int GetLevel()
            {
                switch (_type)
                {
                    case SubmarineBlueprintType.Hull: return _item.HullLevel;
                    case SubmarineBlueprintType.Engine: return _item.EngineLevel;
                    case SubmarineBlueprintType.MainWeapon: return _item.MainWeaponLevel;
                    case SubmarineBlueprintType.SecondWeapon: return _item.SecondWeaponLevel;
                    default: throw new NotImplementedException(_type.ToString());
                }
            }

            void SetLevel(int level)
            {
                switch (_type)
                {
                    case SubmarineBlueprintType.Hull: _item.HullLevel = level; break;
                    case SubmarineBlueprintType.Engine: _item.EngineLevel = level; break;
                    case SubmarineBlueprintType.MainWeapon: _item.MainWeaponLevel = level; break;
                    case SubmarineBlueprintType.SecondWeapon: _item.SecondWeaponLevel = level; break;
                    default: throw new NotImplementedException(_type.ToString());
                }
            }

            public int Level
            {
                get { return GetLevel(); }
                set { SetLevel(value); }
            }
        }

	    /// <summary>
	    /// True when no def exists for the next level.
	    /// </summary>
	    public bool HasUpgradeMaxLevel(SubmarineBlueprintType type, SubmarineItem item)
        {
            var level = GetSubmarineUpgradeLevel(type, item) + 1;

            return !_submarineUpgradesDefsDict.ContainsKey(level.ToString());
        }

        /// <summary>
        /// Stat gain from the next upgrade: the base stat times the difference in coefficients. For
        /// example, Health 200 with Hull 1.0 → 1.1 gives 20, and 1.1 → 1.25 gives 30. Returns 0 at
        /// the top level.
        /// </summary>
        public float GetSubmarineUpgradeDelta(SubmarineBlueprintType submarineUpgradeType, int slotIndex)
        {
            var submarineItem = _submarinesModule.GetSubmarine(slotIndex);
            var upgrade = new SubmarineItemUpgrade(submarineUpgradeType, submarineItem);
            var nextLevelKey = (upgrade.Level + 1).ToString();

            if (!_submarineUpgradesDefsDict.ContainsKey(nextLevelKey))
                return 0F;

            var upgradeDef = _submarineUpgradesDefsDict[nextLevelKey];
            // At level 0 there is no current def, and a coefficient of 1.0 is used as the
            // baseline.
            var currentUpgradeDef = upgrade.Level == 0 ? null : _submarineUpgradesDefsDict[upgrade.Level.ToString()];

            var upgradeCoefficient = GetUpgradeCoefByType(upgradeDef, submarineUpgradeType) - (currentUpgradeDef != null ? GetUpgradeCoefByType(currentUpgradeDef, submarineUpgradeType) : 1.0f);
            var submarineDef = _submarinesDefsDict[submarineItem.ItemId];
            return GetSubmarineZeroStatByUpgradeType(submarineDef, submarineUpgradeType) * upgradeCoefficient;
        }

        float GetUpgradeCoefByType(SubmarineUpgradesDef upgradeDef, SubmarineBlueprintType type)
        {
            switch (type)
            {
                case SubmarineBlueprintType.Hull: return upgradeDef.Hull;
                case SubmarineBlueprintType.Engine: return upgradeDef.Engine;
                case SubmarineBlueprintType.MainWeapon: return upgradeDef.MainWeapon;
                case SubmarineBlueprintType.SecondWeapon: return upgradeDef.SecondWeapon;
                default: throw new NotImplementedException(type.ToString());
            }
        }

        /// <summary>
        /// Base submarine stat that an upgrade coefficient scales; Hull maps to Health and Engine
        /// to Speed.
        /// </summary>
        float GetSubmarineZeroStatByUpgradeType(SubmarineDef submarineDef, SubmarineBlueprintType type)
        {
            switch (type)
            {
                case SubmarineBlueprintType.Hull: return submarineDef.Health;
                case SubmarineBlueprintType.Engine: return submarineDef.Speed;
                case SubmarineBlueprintType.MainWeapon: return submarineDef.MainWeapon;
                case SubmarineBlueprintType.SecondWeapon: return submarineDef.SecondWeapon;
                default: throw new NotImplementedException(type.ToString());
            }
        }

	}
}

namespace S
{
    /// <summary>
    /// MessagePack argument messages for the shared commands, with keys numbered from 1 in
    /// parameter order. Renumbering them changes the wire format.
    /// </summary>
    [MessagePack.MessagePackObjectAttribute(false)]
    public class SubmarineUpgradesModule_TryUpgrade
    {
        [MessagePack.Key(1)]
        public SubmarineBlueprintType submarineUpgradeType { get; set; }
        [MessagePack.Key(2)]
        public int slotIndex { get; set; }
        [MessagePack.Key(3)]
        public int blueprintsCount { get; set; }

    }

    [MessagePack.MessagePackObjectAttribute(false)]
    public class SubmarineUpgradesModule_TryUpgradeHull
    {
        [MessagePack.Key(1)]
        public int slotIndex { get; set; }
        [MessagePack.Key(2)]
        public int blueprintsCount { get; set; }

    }

    [MessagePack.MessagePackObjectAttribute(false)]
    public class SubmarineUpgradesModule_TryUpgradeEngine
    {
        [MessagePack.Key(1)]
        public int slotIndex { get; set; }
        [MessagePack.Key(2)]
        public int blueprintsCount { get; set; }

    }

    [MessagePack.MessagePackObjectAttribute(false)]
    public class SubmarineUpgradesModule_TryUpgradeMainWeapon
    {
        [MessagePack.Key(1)]
        public int slotIndex { get; set; }
        [MessagePack.Key(2)]
        public int blueprintsCount { get; set; }

    }

    [MessagePack.MessagePackObjectAttribute(false)]
    public class SubmarineUpgradesModule_TryUpgradeSecondWeapon
    {
        [MessagePack.Key(1)]
        public int slotIndex { get; set; }
        [MessagePack.Key(2)]
        public int blueprintsCount { get; set; }

    }

    [MessagePack.MessagePackObjectAttribute(false)]
    public class SubmarineUpgradesModule_TryRefundBlueprints
    {
        [MessagePack.Key(1)]
        public MoneyType costType { get; set; }
        [MessagePack.Key(2)]
        public int costAmount { get; set; }
        [MessagePack.Key(3)]
        public SubmarineBlueprintType bpType { get; set; }
        [MessagePack.Key(4)]
        public int submarineTier { get; set; }
        [MessagePack.Key(5)]
        public int blueprintsAmount { get; set; }

    }

    /// <summary>
    /// Module state with no fields.
    /// </summary>
    [MessagePack.MessagePackObjectAttribute(false)]
    public class SubmarineUpgradesModuleState
    {

    }
}
