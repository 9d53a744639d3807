/*
 * Mirrors the parameters of PerksModule.LevelUp, a SubmarineItem and an int level, at keys 1 and
 * 2.
 */
using System;

namespace S
{
    using MessagePack;
    [MessagePackObject]
    public class PerksModule_LevelUp
        {
        [Key(1)]
        public S.SubmarineItem item{ get; set; }
        [Key(2)]
        public System.Int32 level{ get; set; }
        
    }
}
