/*
 * Adapts the shared roulette to submarine chests. ChestRewardModifierDef rows, one per player
 * level and read from the RewardsModifiersByLevel page, scale chest payouts; only softMult is read
 * here, by GetBonusSoft. The module answers the base class's questions. A reward def expands to
 * itself, box lock state comes from the locker module, and bait rewards are random picks from
 * RewardDefs.
 */
using System.Collections.Generic;
using System.Linq;
using S;
using DraviBex.SharedLogic;
using DraviBex.Serialization;
using DraviBex.ServerShared;
using UnityDI;

namespace DraviBex.SharedLogic.Modules
{
    using System;
    using System.Xml.Serialization;

    [Serializable]
    public class ChestRewardModifierDef
    {
        public int playerLevel;
        public float softMult;
        public float hardMult;
        public float keysMult;
        public int moduleTierMin;
        public int moduleTierMax;
        public int torpTierMin;
        public int torpTierMax;
        public int emblemTierMin;
        public int emblemTierMax;
        public float maxTierChance;
    }


    public class SubmarineRouletteModule : RouletteModule
    {
        [GooglePageRef("RewardsModifiersByLevel")]
        [Dependency]
        private List<ChestRewardModifierDef> ChestRewardModifierDefs;
       
        [Dependency]
        private LockerModule _lockerModule;
        
        [Dependency]
        private MoneyModule _moneyModule;
        
        [Dependency]
        private ExperienceModule _experienceModule;
        
        /// <summary>
        /// Returns a one-element list holding rewardDef, whatever UseRarityAndTier is.
        /// </summary>
        protected override IEnumerable<ChestsRewardDef> GetPossibleRewards(ChestsRewardDef rewardDef)
        {
            var list = new List<ChestsRewardDef>();
            if (rewardDef.UseRarityAndTier)
            {
                list.Add(rewardDef);
            }
            else
            {
                list.Add(rewardDef);
            }

            return list;
        }

        protected override bool IsBoxLocked(string lockerId)
        {
            return _lockerModule.IsLocked(lockerId);
        }

        /// <summary>
        /// None of the arguments affect the result. It returns two independent random picks from
        /// RewardDefs, which may be the same def.
        /// </summary>
        protected override List<ChestsRewardDef> GetBaitRewardDefs(string itemType, int rarity, List<string> idsToExclude)
        {
            switch (itemType)
            {
                case "item":
                    break;
                case "ship":
                    break;
            }

            var rewardDefs = new List<ChestsRewardDef>();
            for (int i = 0; i < 2; i++)
            {
                rewardDefs.Add(RewardDefs[_randomModule.RandomInt(RewardDefs.Count - 1)]);
            }
            
            return rewardDefs;
        }
        
        /// <summary>
        /// Rolls between BonusSoftMin and BonusSoftMax and multiplies by softMult from the row
        /// whose playerLevel equals the current level exactly. It truncates toward zero and credits
        /// that much in-game money before returning it. A roll of 150 with softMult 1.25 gives 187.
        /// </summary>
        protected override int GetBonusSoft(PirateBoxChestDef chestDef)
        {
            var def = ChestRewardModifierDefs.FirstOrDefault(x => x.playerLevel == _experienceModule.Level);
            var soft = (int) (_randomModule.RandomInt(chestDef.BonusSoftMin, chestDef.BonusSoftMax) * (decimal)def.softMult);
            
            _moneyModule.Add(MoneyType.MoneyTypeIngame, soft, "Chest", chestDef.Id);
            return soft;
        }
    }
}
