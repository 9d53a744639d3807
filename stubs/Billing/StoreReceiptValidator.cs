// Stand-in for the app stores' receipt validation, which is not rebuilt here: every receipt is
// unpaid unless a test's own call has marked its transaction paid. The host never marks one.
using System.Collections.Generic;
using DraviBex.ServerShared;

namespace Billing
{
    public class StoreReceiptValidator : IReceiptValidator
    {
        private readonly HashSet<string> _paidTransactions = new HashSet<string>();

        /// <summary>For tests only: the store now answers that this transaction is paid.</summary>
        public void MarkPaid(string transactionId)
        {
            _paidTransactions.Add(transactionId);
        }

        public IapValidateResult Validate(string skuId, S.UnityPurchaseReceipt receipt)
        {
            return new IapValidateResult
            {
                IsValid = receipt != null && _paidTransactions.Contains(receipt.TransactionID),
                TransactionId = receipt?.TransactionID,
            };
        }
    }
}
