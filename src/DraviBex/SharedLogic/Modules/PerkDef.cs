/*
 * PerkDef extends SubmarineStats with Id and PoolTag for buff lookups. The flat PerkDefShort, with
 * two stat name and value pairs, is filtered by PoolTag when perks are offered.
 */
using System;

namespace DraviBex.SharedLogic.Modules
{
    [Serializable]
    public class PerkDef : SubmarineStats
    {
        public string Id;
        public string PoolTag;
    }
    
    [Serializable]
    public class PerkDefShort
    {
        public string Id;
        public string PoolTag;
        public string Stat1;
        public float Value1;
        public string Stat2;
        public float Value2;
    }
}
