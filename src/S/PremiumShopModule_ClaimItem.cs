/*
 * MessagePack record pairing a skuId string at key 1 with a UnityPurchaseReceipt at key 2.
 */
using System;

namespace S
{
    using MessagePack;
    [MessagePackObject]
    public class PremiumShopModule_ClaimItem
        {
        [Key((int) 1)]
        public System.String skuId{ get; set; }
        [Key((int) 2)]
        public S.UnityPurchaseReceipt receipt{ get; set; }
        
    }
}
