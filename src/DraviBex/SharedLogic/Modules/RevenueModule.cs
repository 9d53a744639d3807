/*
 * Grants rewards configured as RewardDef rows, found by id in an injected dictionary. A reward
 * adds soft and hard money through MoneyModule, adds experience through ExperienceModule, and
 * unlocks a locker through LockerModule when the row names one. Each money entry carries the row
 * id as context.
 */
using MessagePack;
using DraviBex.Serialization;
using DraviBex.ServerShared;
using DraviBex.SharedLogicBase;
using S;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityDI;


namespace DraviBex.SharedLogic.Modules
{
    [Serializable]
    public class RewardDef
    {
        public string Id;
        public int SoftCurrency;
        public int HardCurrency;
        public int Exp;
        public string LockerId = null;
        public string PropertyId = null;
        public string QuestId = null;
        public string ItemId1 = null;
        public string ItemId2 = null;
        public string ShipId = null;
    }

    public class RewardsModule : SharedLogicModule<EmptyState>
    {
        [Dependency, GooglePageRef("Rewards")] List<RewardDef> _revenueDefs;
        /// <summary>
        /// Lookup by reward id for both public methods; it is kept separately from the list above.
        /// </summary>
        [Dependency] Dictionary<string, RewardDef> _revenueDefsDict;
        [Dependency] MoneyModule _moneyModule;
        [Dependency] LockerModule _lockerModule;
        [Dependency] ExperienceModule _experienceModule;
       
        public RewardDef GetRewardDef(string rewardId)
        {
            // Uses the dictionary indexer, so an unknown id throws KeyNotFoundException instead of
            // returning null.
            return _revenueDefsDict[rewardId];
        }

        /**
         * Give live revenue from configured revenue data.
         */
        internal void GiveReward(string revenueId)
        {
            GiveReward(_revenueDefsDict[revenueId]);
        }

        internal void GiveReward(RewardDef revenue)
        {
            {
                // Both money types and experience are passed on even when the row holds zero.
                _moneyModule.Add(MoneyType.MoneyTypeIngame, revenue.SoftCurrency, "Level UP", revenue.Id);
                _moneyModule.Add(MoneyType.MoneyTypeReal, revenue.HardCurrency, "Level UP", revenue.Id);
                _experienceModule.AddExperience(revenue.Exp);
            }

            // The unlock is skipped when LockerId is null or empty.
            if (!string.IsNullOrEmpty(revenue.LockerId))
            {
                _lockerModule.Unlock(revenue.LockerId);
            }
        }
    }
}
