/*
 * MessagePack object carrying premiumId under integer key 1, matching the single string parameter
 * of LockerModule.UnlockByPremium.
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
    public class LockerModule_UnlockByPremium
    {
        public LockerModule_UnlockByPremium() { }

        [Key(1)]
        public string premiumId { get; set; }
    }
}
