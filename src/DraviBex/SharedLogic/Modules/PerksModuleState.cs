/*
 * Pending perk offers keyed by submarine serial. PerksToChoose stays null until LevelUp runs,
 * while each entry's Perks list starts empty.
 */
using System.Collections.Generic;
using MessagePack;

namespace DraviBex.SharedLogic.Modules
{
    [MessagePackObject]
    public class PerksModuleState
    {
        [Key(0)]
        public List<PerksBySerial> PerksToChoose;
    }

    [MessagePackObject]
    public class PerksBySerial
    {
        [Key(0)]
        public int SerialId;

        [Key(1)]
        public List<string> Perks = new List<string>();
    }
}
