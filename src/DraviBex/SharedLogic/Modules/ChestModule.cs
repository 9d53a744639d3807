using System.Collections.Generic;
using System.Linq;
using DraviBex.Serialization;
using DraviBex.SharedLogic.Defs;
using DraviBex.SharedLogicBase;
using MessagePack;
using UnityDI;

namespace DraviBex.SharedLogic.Modules
{
    /// <summary>
    /// Opens chests: each pool of the chest's pool list gives one reward, drawn by weight, which the
    /// game module sets up and gives.
    /// </summary>
    public abstract class ChestModule : SharedLogicModule<EmptyState>
    {
        [Dependency]
        protected RandomModule _randomModule;

        [GooglePageRef("Chests")]
        [Dependency]
        private List<ChestDef> _chestDefs;

        [Dependency]
        private Dictionary<string, ChestDef> _chestDefsDict;

        [GooglePageRef("ChestRewardsPoolList")]
        [Dependency]
        private List<ChestsRewardPoolListDef> _poolListDefs;

        [GooglePageRef("ChestRewardsPool")]
        [Dependency]
        private List<ChestsRewardPoolDef> _poolDefs;

        [Dependency]
        private Dictionary<string, ChestsRewardDef> _rewardDefsDict;

        /// <summary>A copy of the reward with what the row leaves open chosen for this player.</summary>
        public abstract ChestsRewardDef SetupReward(ChestsRewardDef rewardDef);

        /// <summary>Gives the set-up reward; returns what was given, null when nothing was.</summary>
        public abstract ChestsRewardDef GiveRewardToPlayer(ChestsRewardDef rewardDef);

        [SharedCommand("Выдать сундук по id")]
        internal List<ChestsRewardDef> GiveChestById(string chestId)
        {
            var chestDef = _chestDefsDict[chestId];
            var given = new List<ChestsRewardDef>();
            foreach (var rewardDef in DrawRewards(chestDef.PoolListId))
            {
                given.Add(GiveRewardToPlayer(SetupReward(rewardDef)));
            }

            return given;
        }

        [SharedCommand("Выдать случайный сундук указанной редкости")]
        internal List<ChestsRewardDef> GiveChestByRarity(int chestRarity)
        {
            var chests = _chestDefs.Where(a => a.Rarity == chestRarity).ToList();
            var chestDef = chests[_randomModule.RandomInt(chests.Count - 1)];
            return GiveChestById(chestDef.Id);
        }

        /// <summary>One reward row drawn by weight from each pool of the list, not yet set up.</summary>
        internal List<ChestsRewardDef> DrawRewards(string poolListId)
        {
            var rewards = new List<ChestsRewardDef>();
            foreach (var poolList in _poolListDefs.Where(a => a.Id == poolListId))
            {
                var pool = _poolDefs.Where(a => a.Id == poolList.PoolId);
                var row = _randomModule.ChooseByRandom(pool, a => (decimal)a.Weight);
                rewards.Add(_rewardDefsDict[row.RewardId]);
            }

            return rewards;
        }
    }
}

namespace S
{
    [MessagePackObject(false)]
    public class ChestModule_GiveChestById
    {
        [Key(1)]
        public string chestId { get; set; }
    }

    [MessagePackObject(false)]
    public class ChestModule_GiveChestByRarity
    {
        [Key(1)]
        public int chestRarity { get; set; }
    }
}
