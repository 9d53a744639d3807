/*
 * MessagePack object carrying packetId under integer key 1, the bank card id that
 * MoneyModule.BuyMoneyPacket looks up.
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
    public class MoneyModule_BuyMoneyPacket
    {
        public MoneyModule_BuyMoneyPacket() { }

        [Key(1)]
        public string packetId { get; set; }
    }
}
