/*
 * Resolves and grants chest rewards for submarines. SetupReward works on a clone of a reward def,
 * and when the def has no ItemId it picks one by item type. Blueprints are weighted toward the
 * upgrade type the player holds fewest of. Modules, torpedoes and emblems are drawn from the
 * module defs by tier and rarity, with a chance of jumping to the top tier. GiveRewardToPlayer
 * then routes a resolved def to the money, roulette, blueprint, consumable, premium or submarine
 * module, so SetupReward must run first for types that need an ItemId.
 */
using DraviBex.Serialization;
using DraviBex.SharedLogic.Modules;
using DraviBex.SharedLogicBase;
using System;
using System.Collections.Generic;
using System.Linq;
using S;
using UnityDI;

namespace DraviBex.SharedLogic.Modules
{
    public class SubmarineChestModule : ChestModule
    {
        [GooglePageRef("RewardsModifiersByLevel")]
        [Dependency]
        List<ChestRewardModifierDef> ChestRewardModifierDefs;

        [GooglePageRef("Submarines")]
        [Dependency]
        private List<SubmarineDef> _submarinesDefs;

        [GooglePageRef("Modules")]
        [Dependency]
        private List<ConsumableModuleDef> _moduleDefs;

        [Dependency]
        private Dictionary<string, SubmarineDef> _submarinesDefsDict;

        [Dependency]
        private Dictionary<string, ConsumableModuleDef> _modulesDict;

        [Dependency]
        private MoneyModule _moneyModule;

        [Dependency]
        private ExperienceModule _experienceModule;

        [Dependency]
        private SubmarinesModule _submarinesModule;

        [Dependency]
        private ConsumableModule _consumableModule;

        [Dependency]
        private SubmarineUpgradesModule _upgradesModule;

        [Dependency]
        private BlueprintModule _blueprintModule;

        [Dependency]
        private RouletteModule _rouletteModule;

        [Dependency]
        private PremiumModule _premiumModule;

        public override ChestsRewardDef SetupReward(ChestsRewardDef rewardDef)
        {
            // Cloning keeps the shared def table unchanged when Tier and ItemId are filled in
            // below.
            rewardDef = this.CloneMessagePackObject(rewardDef);

            // A def that already names its item is returned as is, with no random choice. Types
            // not listed in the switch also pass through unchanged.
            if (!string.IsNullOrEmpty(rewardDef.ItemId))
                return rewardDef;

            switch (rewardDef.ItemType)
            {
                case "bp":
                    SetupBluePrintReward(rewardDef);
                    break;
                case "module":
                    SetupModuleReward(rewardDef);
                    break;
                case "torpedo":
                    SetupTorpedoReward(rewardDef);
                    break;
                case "emblem":
                    SetupEmblemReward(rewardDef);
                    break;
            }

            return rewardDef;
        }

        public override ChestsRewardDef GiveRewardToPlayer(ChestsRewardDef rewardDef)
        {
            return GiveRewardToPlayer(rewardDef, 1);
        }

        public ChestsRewardDef GiveRewardToPlayer(ChestsRewardDef rewardDef, int multiplier)
        {
            // This multiplies Amount on the def passed in, so the caller should pass a copy such
            // as the one SetupReward returns. The multiplication happens even when the type turns
            // out to be unknown.
            rewardDef.Amount *= multiplier;

            switch (rewardDef.ItemType)
            {
                case "soft_currency":
                    _moneyModule.Add(MoneyType.MoneyTypeIngame, rewardDef.Amount, rewardDef.RewardSource,
                        rewardDef.Id);
                    break;
                case "hard_currency":
                    _moneyModule.Add(MoneyType.MoneyTypeReal, rewardDef.Amount, rewardDef.RewardSource, rewardDef.Id);
                    break;
                case "key_currency":
                    _rouletteModule.AddKeys(rewardDef.Amount, rewardDef.RewardSource, rewardDef.Id);
                    break;

                case "bp":
                    _blueprintModule.AddSubmarineBlueprints(rewardDef.ItemId, rewardDef.Tier, rewardDef.Amount,
                        rewardDef.RewardSource, rewardDef.Id);
                    break;
                case "module":
                case "torpedo":
                case "emblem":
                    _consumableModule.AddModule(rewardDef.ItemId, rewardDef.Amount);
                    break;
                case "premium":
                    // Premium and submarine grants ignore Amount, so the multiplier has no effect
                    // on them.
                    _premiumModule.BuyPremiumPackage(rewardDef.ItemId);
                    break;
                case "submarine":
                    _submarinesModule.GiveSubmarine(rewardDef.ItemId);
                    break;
                default:
                    // For an unknown item type nothing is granted, and null tells the caller so.
                    return null;
            }

            return rewardDef;
        }

        public ChestsRewardDef GenerateBlueprintReward(SubmarineItem submarine, int amount)
        {
            var reward = new ChestsRewardDef();

            reward.ItemType = "bp";

            var def = _submarinesDefsDict[submarine.ItemId];
            reward.Tier = def.Tier;

            var blueprintChancesDict = new Dictionary<SubmarineBlueprintType, decimal>();
            var blueprintTypes = global::ServerShared.Sources
                                             .EnumValues<SubmarineBlueprintType>
                                              .Values()
                                             .Where(a => a != SubmarineBlueprintType.None)
                                             .ToArray();
            var blueprintCounts = blueprintTypes.Select(a =>
                    _blueprintModule.GetSubmarineBlueprintsAmount(a, reward.Tier))
                .ToArray();
            var maxBlueprintCount = blueprintCounts.Max();
            
            for (int i = 0; i < blueprintTypes.Length; i++)
            {
                // Each weight is the gap to the largest holding plus one. For example, counts 5,
                // 2, 0 and 5 give weights 1, 4, 6 and 1, so the least-owned type is most likely.
                // Every type keeps a weight of at least 1.
                blueprintChancesDict[blueprintTypes[i]] = maxBlueprintCount - blueprintCounts[i] + 1;
            }
            
            var chosenBlueprint = _randomModule.ChooseByRandom(blueprintChancesDict, x => x.Value).Key;

            reward.ItemId = chosenBlueprint.ToString();
            reward.Amount = amount;
            return reward;
        }

        private void SetupBluePrintReward(ChestsRewardDef rewardDef)
        {
            var chestModifierDef = _experienceModule.GetChestRewardModifierDef;
            var openedSubmarines = _submarinesModule.GetAllSubmarines();
            // A tier below 1 means the def leaves the tier open. It is then chosen from the tier
            // range of the player's submarines.
            if (rewardDef.Tier < 1)
            {
                int min = 99;
                int max = 0;
                foreach (var submarine in openedSubmarines)
                {
                    // Fully upgraded submarines are left out of the tier range, unless every
                    // submarine is fully upgraded. In that case all of them count.
                    if (SubmarineAtMaxLevel(submarine) && !openedSubmarines.All(SubmarineAtMaxLevel)) continue;
                    var def = _submarinesDefsDict[submarine.ItemId];
                    min = LordaraMathf.Min(def.Tier, min);
                    max = LordaraMathf.Max(def.Tier, max);
                }

                var tier = _randomModule.RandomInt(min, max + 1);
                var chancceToMax = _randomModule.Random() < (decimal)chestModifierDef.maxTierChance;
                if (chancceToMax)
                {
                    // On a successful max-tier roll the tier becomes the top tier found, but only
                    // when MaxAcceptableTier is at least that tier. Otherwise the random tier
                    // stands.
                    tier = _submarinesModule.MaxAcceptableTier() < max ? tier : max;
                }

                rewardDef.Tier = tier;
            }

            var minCurrentUpgradeAmount = 999;
            var chosenType = SubmarineBlueprintType.None;
            var blueprintChancesDict = new Dictionary<SubmarineBlueprintType, float>();
            var allTypes = Enum.GetValues(typeof(SubmarineBlueprintType)) as SubmarineBlueprintType[];
            foreach (var type in allTypes)
            {
                if (type == SubmarineBlueprintType.None)
                    continue;

                blueprintChancesDict[type] = 0.25f;
                var amount = _blueprintModule.GetSubmarineBlueprintsAmount(type, rewardDef.Tier);
                // The strict < picks the first type with the lowest count when several tie.
                if (amount < minCurrentUpgradeAmount)
                {
                    chosenType = type;
                    minCurrentUpgradeAmount = amount;
                }
            }

            if (chosenType != SubmarineBlueprintType.None)
            {
                // The least-held type gets weight 0.4 and each other type 0.25, which tilts the
                // choice toward it without excluding the rest.
                blueprintChancesDict[chosenType] = 0.4f;
            }

            var chosenBlueprint = _randomModule.ChooseByRandom(blueprintChancesDict, x => (decimal)x.Value).Key;
            rewardDef.ItemId = chosenBlueprint.ToString();
        }

        /// <summary>
        /// A submarine counts as maxed only when its Engine, Hull, MainWeapon and SecondWeapon
        /// upgrades are all at max level.
        /// </summary>
        private bool SubmarineAtMaxLevel(SubmarineItem item)
        {
            return _upgradesModule.HasUpgradeMaxLevel(SubmarineBlueprintType.Engine, item) &&
                   _upgradesModule.HasUpgradeMaxLevel(SubmarineBlueprintType.Hull, item) &&
                   _upgradesModule.HasUpgradeMaxLevel(SubmarineBlueprintType.MainWeapon, item) &&
                   _upgradesModule.HasUpgradeMaxLevel(SubmarineBlueprintType.SecondWeapon, item);
        }

        private void SetupModuleReward(ChestsRewardDef rewardDef)
        {
            var chestRewardModifierDef = _experienceModule.GetChestRewardModifierDef;
            // Only Active and Passive consumables count as module rewards. Torpedoes and emblems
            // come from their own setup methods.
            var modules = _moduleDefs.Where(m =>
                m.Type == ConsumableModuleType.Active || m.Type == ConsumableModuleType.Passive).ToList();

            var def = GetRewardConsumableDef(rewardDef.Rarity, chestRewardModifierDef.moduleTierMin,
                chestRewardModifierDef.moduleTierMax,
                                             (decimal) chestRewardModifierDef.maxTierChance, modules);
            rewardDef.Tier = def.Tier;
            rewardDef.ItemId = def.Id;
        }

        private void SetupEmblemReward(ChestsRewardDef rewardDef)
        {
            var chestRewardModifierDef = _experienceModule.GetChestRewardModifierDef;
            var emblems = _moduleDefs.Where(m => m.Type == ConsumableModuleType.Emblem).ToList();
            
            var def = GetRewardConsumableDef(rewardDef.Rarity, chestRewardModifierDef.emblemTierMin,
                                             chestRewardModifierDef.emblemTierMax,
                                             (decimal) chestRewardModifierDef.maxTierChance, emblems);;
            rewardDef.Tier = def.Tier;
            rewardDef.ItemId = def.Id;
        }

        private void SetupTorpedoReward(ChestsRewardDef rewardDef)
        {
            var chestRewardModifierDef = _experienceModule.GetChestRewardModifierDef;
            var torpedoes = _moduleDefs.Where(m => m.Type == ConsumableModuleType.Torpedo).ToList();

            var def = GetRewardConsumableDef(rewardDef.Rarity, chestRewardModifierDef.torpTierMin,
                                             chestRewardModifierDef.torpTierMax,
                                             (decimal) chestRewardModifierDef.maxTierChance, torpedoes);;

            rewardDef.Tier = def.Tier;
            rewardDef.ItemId = def.Id;
        }

        /// <summary>
        /// Picks a tier from the given range, then replaces it with maxTier when a random roll
        /// falls below chance. It then returns a random def matching that tier and the reward's
        /// rarity. Precondition: possibleDefs must hold at least one def for each reachable tier at
        /// that rarity, or the final index is out of range.
        /// </summary>
        private ConsumableModuleDef GetRewardConsumableDef(int rarity, int minTier, int maxTier, decimal chance, List<ConsumableModuleDef> possibleDefs)
        {
            var tier = _randomModule.RandomInt(minTier, maxTier);
            tier = _randomModule.Random() < chance ? maxTier : tier;
            var consumables = possibleDefs.Where(m => m.Tier == tier && (int) m.Rarity == rarity).ToList();
            var index = _randomModule.RandomInt(0, consumables.Count);

            return consumables[index];
        }
    }

    /// <summary>
    /// Links a store SKU to one chest reward id. A SKU with several rows grants one reward per row.
    /// </summary>
    [Serializable]
    public class SubmarinePremiumPackDef
    {
        public string SkuId;
        public string ChestRewardId;
    }
}
