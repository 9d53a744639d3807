/*
 * Grants the contents of premium shop items. A store purchase or an in-game-currency purchase
 * resolves the item's claim group rows and SKU pack rows to chest reward ids. Each reward is then
 * randomised through the chest module and granted. After a store purchase the SKU is classed as
 * premium, pack or package offer, so offer packs can be marked claimed and OnPurchase scheduled.
 * GetRewards lists the same reward defs without setting them up or granting them.
 */
using DraviBex.Serialization;
using DraviBex.ServerShared;
using DraviBex.SharedLogic.Modules;
using DraviBex.SharedLogicBase;
using System.Collections.Generic;
using System.Linq;
using UnityDI;

namespace DraviBex.SharedLogic.Modules
{
    public class SubmarinePremiumShopModule : PremiumShopModule
    {
        [GooglePageRef("ChestRewards")]
        [Dependency]
        protected List<ChestsRewardDef> RewardDefs;

        [Dependency]
        protected Dictionary<string, ChestsRewardDef> RewardDefsDict;

        [GooglePageRef("PremiumPacks")]
        [Dependency]
        private List<SubmarinePremiumPackDef> _premiumPackDefs;

        [Dependency]
        private List<OfferDef> _offers;

        [Dependency]
        private List<PremiumPackDef> _premium;

        [Dependency]
        private Dictionary<string, PriceDef> _pricesDefsDict;
        [Dependency] protected ChestModule _chestModule;
        [Dependency]
        private MoneyModule _moneyModule;

        [Dependency]
        private SubmarineSpecialOffersModule _offersModule;

        public ScheduledAction OnPurchase;

        public SubmarinePremiumShopModule() :
            base()
        {
            OnPurchase = new ScheduledAction(this.ScheduledActionCaller);
        }
        
        private enum PurchaseType
        {
            Unknown,
            Pack,
            Premium,
            PackageOffer
        }
        
        /// <summary>
        /// Premium ids are checked first, so an id present in both tables counts as Premium. A pack
        /// SKU is a PackageOffer only when the offers module says it is an offer pack.
        /// </summary>
        private PurchaseType GetPurchaseType(string id)
        {
            if (_premium.Any(x => x.Id == id))
                return PurchaseType.Premium;
            if (_premiumPackDefs.Any(x => x.SkuId == id))
                return _offersModule.IsOfferPack(id) ? PurchaseType.PackageOffer : PurchaseType.Pack;

            return PurchaseType.Unknown;
        }
        
        public SubmarinePremiumPackDef[] GetSkuContent(string skuId)
        {
            return _premiumPackDefs.Where(a => a.SkuId == skuId).ToArray();
        }

        protected override void ClaimItemReward(string skuId, IapValidateResult validatorResult)
        {
            var premiumItemDef = _premiumShopItemDefs.FirstOrDefault(x => x.SkuId == skuId);

            // Rewards are granted before the purchase type is checked, so every purchase type
            // receives its rewards.
            ClaimRewardToPlayer(premiumItemDef);
            
            var purchaseType = GetPurchaseType(skuId);

            if (purchaseType == PurchaseType.PackageOffer)
                _offersModule.ClaimOffer(skuId);

            OnPurchase.Schedule();
        }

        [SharedCommand]
        internal void BuyPremiumItemForHard(string premiumItemId)
        {
            var item = _premiumShopItemDefsDict[premiumItemId];

            // Rewards are granted first and the in-game price is spent afterwards.
            // GetItemIngamePrice throws when the item has no price entry.
            ClaimRewardToPlayer(item);

            var price = GetItemIngamePrice(item);
            _moneyModule.Spend(price);
        }

        private void ClaimRewardToPlayer(PremiumShopItemDef premiumItemDef)
        {
            // Reward ids are the claim group entries whose Tag matches the item's ClaimGroupId,
            // followed by every pack row for its SKU.
            var claimGruop = _premiumShopClaimDefs
                .Where(x => x.Tag == premiumItemDef.ClaimGroupId)
                .Select(a => a.ChestRewardId);

            var rewardDefIds =
                claimGruop.Concat(
                    _premiumPackDefs.Where(a => a.SkuId == premiumItemDef.SkuId).Select(a => a.ChestRewardId)).ToArray();

            foreach (var rewardDefId in rewardDefIds)
            {
                // Every id must exist in RewardDefsDict or the lookup throws. SetupReward returns
                // a copy, so the shared def is not changed when granting.
                var reward = RewardDefsDict[rewardDefId];
                reward = _chestModule.SetupReward(reward);
                _chestModule.GiveRewardToPlayer(reward);
            }
        }

        public bool IsItemIngamePrice(PremiumShopItemDef item)
        {
            var isInGamePrice = false;
            // True exactly when a price is defined for the item's SKU, that is, when it can be
            // bought for in-game currency.
            if (_pricesDefsDict.ContainsKey(item.SkuId))
            {
                isInGamePrice = true;
            }
            
            return isInGamePrice;
        }
        
        public PriceDef GetItemIngamePrice(PremiumShopItemDef item)
        {
            return _pricesDefsDict[item.SkuId];
        }
        
        public List<ChestsRewardDef> GetRewards(string premiumItemId)
        {
            var rewards = new List<ChestsRewardDef>();
            var premiumItemDef = _premiumShopItemDefsDict[premiumItemId];

            var claimGruop = _premiumShopClaimDefs
                .Where(x => x.Tag == premiumItemDef.ClaimGroupId)
                .Select(a => a.ChestRewardId);

            var rewardDefIds =
                claimGruop.Concat(
                    _premiumPackDefs.Where(a => a.SkuId == premiumItemDef.SkuId).Select(a => a.ChestRewardId)).ToArray();

            foreach (var rewardDefId in rewardDefIds)
            {
                // These are the raw table defs, not passed through SetupReward. Randomised fields
                // such as ItemId may still be empty, and callers should not change them.
                var reward = RewardDefsDict[rewardDefId];
                rewards.Add(reward);
            }

            return rewards;
        }
    }
}
