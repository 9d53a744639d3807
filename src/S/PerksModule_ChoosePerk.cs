/*
 * Mirrors the parameters of PerksModule.ChoosePerk, serialId and perk, as MessagePack keys 1 and
 * 2.
 */
using System;

namespace S
{
    using MessagePack;
    [MessagePackObject]
    public class PerksModule_ChoosePerk
        {
        [Key(1)]
        public System.Int32 serialId{ get; set; }
        [Key(2)]
        public System.String perk{ get; set; }
        
    }
}
