/*
 * MessagePack object carrying submarineId under integer key 1, the same single string
 * LockerModule.OnSubmarineShown takes.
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
    public class LockerModule_OnSubmarineShown
    {
        public LockerModule_OnSubmarineShown() { }

        [Key(1)]
        public string submarineId { get; set; }
    }
}
