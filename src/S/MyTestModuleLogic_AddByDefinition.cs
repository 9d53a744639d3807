/*
 * MessagePack record carrying one string id at key 1.
 */
using System;

namespace S
{
    using MessagePack;
    [MessagePackObject]
    public class MyTestModuleLogic_AddByDefinition
        {
        [Key(1)]
        public System.String id{ get; set; }
        
    }
}
