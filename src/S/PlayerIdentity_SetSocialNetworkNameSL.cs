/*
 * Holds the single name argument of SetSocialNetworkNameSL at key 1.
 */
using System;

namespace S
{
    using MessagePack;
    [MessagePackObject]
    public class PlayerIdentity_SetSocialNetworkNameSL
        {
        [Key(1)]
        public System.String name{ get; set; }
        
    }
}
