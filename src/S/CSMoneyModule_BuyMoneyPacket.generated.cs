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
    public class MoneyModule_BuyMoneyPacket
    {
        public MoneyModule_BuyMoneyPacket() { }

        [Key(1)]
        public string packetId { get; set; }
    }
}
