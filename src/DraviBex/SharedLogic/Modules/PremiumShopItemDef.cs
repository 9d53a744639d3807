/*
 * Serializable shop item definition with display text, SkuId, icon and claim group; Discount
 * defaults to 0 when unset.
 */
using System;

namespace DraviBex.SharedLogic.Modules
{
    [Serializable]
    public class PremiumShopItemDef
    {
        public string Id;
        public string TabId;
        public string Name;
        public string Description;
        public string SkuId;
        public string Icon;
        public string ClaimGroupId;
        public int Discount = 0; 
    }
}
