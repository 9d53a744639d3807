using MessagePack;

namespace S
{
    /// <summary>
    /// A store purchase receipt as the client receives it.
    /// </summary>
    [MessagePackObject]
    public class UnityPurchaseReceipt
    {
        [Key(0)]
        public string Store;

        [Key(1)]
        public string TransactionID;

        [Key(2)]
        public string Payload;
    }
}
