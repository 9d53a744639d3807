/*
 * Holds the single name argument of SetPlayerName at key 1.
 */
using System;

namespace S
{
    using MessagePack;
    [MessagePackObject]
    public class PlayerIdentity_SetPlayerName
        {
        [Key(1)]
        public System.String name{ get; set; }
        
    }
}
