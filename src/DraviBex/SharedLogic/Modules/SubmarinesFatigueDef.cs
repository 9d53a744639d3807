/*
 * Row for one submarine at one fatigue level, giving recovery time in seconds, repair price and
 * reward multiplier.
 */
using System;

namespace DraviBex.SharedLogic.Modules
{
    using System.Xml.Serialization;

    [Serializable]
    public class SubmarinesFatigueDef: SubmarineStats
    {
        public string SubmarineId;
        public int FatigueLvl;
        public string PriceId;
        public float Reward;
        
        public long Time;
    }
}
