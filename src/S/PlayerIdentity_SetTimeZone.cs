using System;

namespace S
{
    using MessagePack;
    [MessagePackObject]
    public class PlayerIdentity_SetTimeZone
        {
        [Key((int) 1)]
        public System.Int32 timezone{ get; set; }
        
    }
}
