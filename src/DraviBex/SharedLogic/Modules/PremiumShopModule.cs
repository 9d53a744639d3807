/*
 * Handles store purchases. The state keeps a developer payload and the transaction ids already
 * rewarded. ClaimItem asks the injected validator about the receipt, drops unpaid receipts and
 * transactions seen before, records the new transaction id, and then lets the subclass's
 * ClaimItemReward give the item.
 */
using System.Collections.Generic;
using DraviBex.Serialization;
using DraviBex.ServerShared;
using DraviBex.SharedLogicBase;
using MessagePack;
using UnityDI;

namespace DraviBex.SharedLogic.Modules
{
    [MessagePackObject]
    public class PremiumShopModuleState
    {
        [Key(0)]
        public string DeveloperPayload;

        [Key(1)]
        public List<string> ClaimedTransactions = new List<string>();
    }

    /// <summary>
    /// Store purchases: a receipt that the store's validator finds paid gives its item once per
    /// transaction. Without a validator, or for an unpaid receipt, nothing is given.
    /// </summary>
    public abstract class PremiumShopModule : SharedLogicModule<PremiumShopModuleState>
    {
        [GooglePageRef("PremiumShopItems")]
        [Dependency]
        protected List<PremiumShopItemDef> _premiumShopItemDefs;

        [Dependency]
        protected Dictionary<string, PremiumShopItemDef> _premiumShopItemDefsDict;

        [GooglePageRef("PremiumShopClaims")]
        [Dependency]
        protected List<PremiumShopClaimDef> _premiumShopClaimDefs;

        /// <summary>
        /// Null when no validator was registered, in which case ClaimItem returns at once.
        /// </summary>
        [Dependency]
        private IReceiptValidator _receiptValidator;

        /// <summary>
        /// Receives the validator's result, including the transaction id that was just recorded.
        /// </summary>
        protected abstract void ClaimItemReward(string skuId, IapValidateResult validatorResult);

        [SharedCommand]
        internal void SetDeveloperPayload(string developerPayload)
        {
            State.DeveloperPayload = developerPayload;
        }

        [SharedCommand]
        internal void ClaimItem(string skuId, S.UnityPurchaseReceipt receipt)
        {
            if (_receiptValidator == null)
            {
                return;
            }

            var validatorResult = _receiptValidator.Validate(skuId, receipt);
            // Duplicates are detected by transaction id alone, so a second receipt for the same
            // transaction gives nothing.
            if (!validatorResult.IsValid || State.ClaimedTransactions.Contains(validatorResult.TransactionId))
            {
                return;
            }

            // The id is recorded before the reward is given.
            State.ClaimedTransactions.Add(validatorResult.TransactionId);
            ClaimItemReward(skuId, validatorResult);
        }
    }
}
