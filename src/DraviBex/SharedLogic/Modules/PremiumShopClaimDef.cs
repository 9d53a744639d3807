/*
 * Serializable pairing of a Tag string with a ChestRewardId.
 */
using System;

namespace DraviBex.SharedLogic.Modules
{
    [Serializable]
    public class PremiumShopClaimDef
    {
        public string Tag;
        public string ChestRewardId;
    }
}
