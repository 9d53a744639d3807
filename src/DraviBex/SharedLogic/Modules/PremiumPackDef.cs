/*
 * Premium pack definition; Duration is a whole number of days, since BuyPremiumPackage passes it
 * to TimeSpan.FromDays.
 */
using System;
using MessagePack;

namespace DraviBex.SharedLogic.Modules
{
    [Serializable]
    [MessagePackObject]
    public class PremiumPackDef
    {
        [Key(0)]
        public string Id;
        
        [Key(1)]
        public string Name;
        
        [Key(2)]
        public string Icon;

        [Key(3)]
        public int Duration;
    }
}
