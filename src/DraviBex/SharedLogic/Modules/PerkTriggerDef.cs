/*
 * Perk offer rule: PerksModule.LevelUp uses the first entry whose SubmarineLevel equals the new
 * level and offers up to AmountToGet perks from PoolTag.
 */
using System;

namespace DraviBex.SharedLogic.Modules
{
    [Serializable]
    public class PerkTriggerDef
    {
        public string Id;
        public int SubmarineLevel;
        public string PoolTag;
        public int AmountToGet;
    }
}
