/*
 * Holds the single packageId argument of BuyPremiumPackage at key 1.
 */
using System;

namespace S
{
    using MessagePack;
    [MessagePackObject]
    public class PremiumModule_BuyPremiumPackage
        {
        [Key((int) 1)]
        public System.String packageId{ get; set; }
        
    }
}
