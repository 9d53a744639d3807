using DraviBex.ConcreteSharedLogic;
using DraviBex.ConcreteSharedLogic.Restorators;
using DraviBex.ConcreteSharedLogic.Modules;
using UnityDI;
using MessagePack;
using Analyzers;
using DraviBex.Serialization;
using DraviBex.Serialization.Json;
using Univers;
using Univers.APlay;
using Univers.Security;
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
