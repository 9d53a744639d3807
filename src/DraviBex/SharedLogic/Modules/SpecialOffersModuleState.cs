using System.Collections.Generic;
using MessagePack;

namespace DraviBex.SharedLogic.Modules
{
    [MessagePackObject]
    public class SpecialOffersModuleState
    {
        [Key(0)]
        public List<SpecialOfferState> Offers = new List<SpecialOfferState>();

        [Key(1)]
        public List<OfferType> UnlockOffersType = new List<OfferType>();
    }

    /// <summary>
    /// A value type: a copy read out of the list must be written back for a change to stick.
    /// AddTimestamp is in ticks.
    /// </summary>
    [MessagePackObject]
    public struct SpecialOfferState
    {
        [Key(0)]
        public string OfferId;

        [Key(1)]
        public long AddTimestamp;

        [Key(2)]
        public bool Used;

        [Key(3)]
        public bool IsView;

        [Key(4)]
        public bool IsRegular;
    }
}
