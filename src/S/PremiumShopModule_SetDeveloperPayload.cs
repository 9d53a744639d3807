/*
 * MessagePack record carrying one developerPayload string at key 1.
 */
using System;

namespace S
{
    using MessagePack;
    [MessagePackObject]
    public class PremiumShopModule_SetDeveloperPayload
        {
        [Key(1)]
        public System.String developerPayload{ get; set; }
        
    }
}
