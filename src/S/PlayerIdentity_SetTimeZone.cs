/*
 * Holds the single timezone integer of SetTimeZone at key 1.
 */
using System;

namespace S
{
    using MessagePack;
    [MessagePackObject]
    public class PlayerIdentity_SetTimeZone
        {
        [Key(1)]
        public System.Int32 timezone{ get; set; }
        
    }
}
