/*
 * Row for the hangar slot at its list position, with its purchase price and the level that unlocks
 * it free.
 */
using System;

namespace DraviBex.SharedLogic.Modules
{
    using System.Xml.Serialization;

    [Serializable]
    public class SubmarineSlotDef
    {
        public string Id;
        public int Index;
        public string PriceId;
        public bool IsPremium;
        public int UnlocksOnLevel;
    }
}
