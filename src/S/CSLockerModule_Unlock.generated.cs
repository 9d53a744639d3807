/*
 * MessagePack object carrying lockerGroupId under key 1, matching the one string parameter of
 * LockerModule.Unlock.
 */
using DraviBex.ConcreteSharedLogic;
using DraviBex.ConcreteSharedLogic.Modules;
using UnityDI;
using MessagePack;
using DraviBex.Serialization;
using DraviBex.SharedLogic.Modules;

namespace S
{
    [MessagePackObject(false)]
    public class LockerModule_Unlock
    {
        public LockerModule_Unlock() { }

        [Key(1)]
        public string lockerGroupId { get; set; }
    }
}
