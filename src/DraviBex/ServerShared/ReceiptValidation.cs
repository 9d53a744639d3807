namespace DraviBex.ServerShared
{
    /// <summary>
    /// Checks a store receipt with the store that issued it. The host hands it in.
    /// </summary>
    public interface IReceiptValidator
    {
        IapValidateResult Validate(string skuId, S.UnityPurchaseReceipt receipt);
    }

    /// <summary>
    /// The store's answer: whether the purchase is paid, and its transaction.
    /// </summary>
    public class IapValidateResult
    {
        public bool IsValid;
        public string TransactionId;
    }
}
