using System.Collections.Generic;
using System.Linq;
using DraviBex.Serialization;
using DraviBex.SharedLogicBase;
using MessagePack;
using S;
using UnityDI;

namespace DraviBex.SharedLogic.Modules
{
    /// <summary>
    /// What opening a pirate box gave: the rewards, the baits shown beside them, and the soft money
    /// bonus.
    /// </summary>
    public class OpenBoxResult
    {
        public List<ChestsRewardDef> Rewards = new List<ChestsRewardDef>();
        public List<ChestsRewardDef> Baits = new List<ChestsRewardDef>();
        public int BonusSoft;
    }

    /// <summary>
    /// Pirate boxes, opened for keys or free, and the keys themselves, kept as money of the keys type.
    /// </summary>
    public abstract class RouletteModule : SharedLogicModule<EmptyState>
    {
        [GooglePageRef("ChestRewards")]
        [Dependency]
        protected List<ChestsRewardDef> RewardDefs;

        [Dependency]
        protected RandomModule _randomModule;

        [Dependency]
        private Dictionary<string, PirateBoxDef> _pirateBoxDefsDict;

        [GooglePageRef("PirateBoxChests")]
        [Dependency]
        private List<PirateBoxChestDef> _pirateBoxChestDefs;

        [Dependency]
        private MoneyModule _moneyModule;

        [Dependency]
        private ChestModule _chestModule;

        protected abstract IEnumerable<ChestsRewardDef> GetPossibleRewards(ChestsRewardDef rewardDef);

        protected abstract bool IsBoxLocked(string lockerId);

        protected abstract List<ChestsRewardDef> GetBaitRewardDefs(string itemType, int rarity, List<string> idsToExclude);

        /// <summary>Gives the box chest's soft money bonus and returns it.</summary>
        protected abstract int GetBonusSoft(PirateBoxChestDef chestDef);

        public int Keys => _moneyModule.GetAmount(MoneyType.MoneyTypeKeys);

        /// <summary>Adds keys; returns how many there are now.</summary>
        [SharedCommand("Добавить ключи")]
        internal int AddKeys(int amount, string source, string itemId)
        {
            _moneyModule.Add(MoneyType.MoneyTypeKeys, amount, source, itemId);
            return Keys;
        }

        /// <summary>Spends the keys when there are enough; returns whether it did.</summary>
        [SharedCommand("Потратить ключи")]
        internal bool WithdrawKeys(int keys, string target)
        {
            if (!_moneyModule.EnoughMoney(MoneyType.MoneyTypeKeys, keys))
            {
                return false;
            }

            _moneyModule.Spend(MoneyType.MoneyTypeKeys, keys, target, string.Empty);
            return true;
        }

        /// <summary>
        /// Opens a box that its locker no longer holds, for the keys its chest costs unless free:
        /// one reward from each pool of its list, and, by its chances, baits of a ship or an item.
        /// </summary>
        [SharedCommand("Открыть пиратский сундук")]
        internal OpenBoxResult OpenBox(string boxId, bool free)
        {
            var boxDef = _pirateBoxDefsDict[boxId];
            if (IsBoxLocked(boxDef.LockerId))
            {
                throw new System.Exception("Box " + boxId + " is locked");
            }

            var chestDef = _pirateBoxChestDefs.First(a => a.Rarity == boxDef.Rarity);
            if (!free && !WithdrawKeys(chestDef.CostKeys, "PirateBox"))
            {
                throw new System.Exception("Not enough keys for box " + boxId);
            }

            var result = new OpenBoxResult();
            result.BonusSoft = GetBonusSoft(chestDef);
            foreach (var rewardDef in _chestModule.DrawRewards(boxDef.PoolListId))
            {
                foreach (var possibleReward in GetPossibleRewards(rewardDef))
                {
                    result.Rewards.Add(_chestModule.GiveRewardToPlayer(_chestModule.SetupReward(possibleReward)));
                }
            }

            if (_randomModule.Random() < (decimal)boxDef.BaitChance)
            {
                var itemType = _randomModule.Random() < (decimal)boxDef.BaitShipChance ? "ship" : "item";
                result.Baits = GetBaitRewardDefs(itemType, boxDef.BaitRarity, result.Rewards.Select(a => a.Id).ToList());
            }

            return result;
        }
    }
}

namespace S
{
    [MessagePackObject(false)]
    public class RouletteModule_AddKeys
    {
        [Key(1)]
        public int amount { get; set; }

        [Key(2)]
        public string source { get; set; }

        [Key(3)]
        public string itemId { get; set; }
    }

    [MessagePackObject(false)]
    public class RouletteModule_WithdrawKeys
    {
        [Key(1)]
        public int keys { get; set; }

        [Key(2)]
        public string target { get; set; }
    }

    [MessagePackObject(false)]
    public class RouletteModule_OpenBox
    {
        [Key(1)]
        public string boxId { get; set; }

        [Key(2)]
        public bool free { get; set; }
    }
}
