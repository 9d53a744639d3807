/*
 * MessagePack object with one property, seasonEndInfo, stored under integer key 1 and created
 * through its parameterless constructor.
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
    public class LeaguesModule_ClaimRewards
    {
        public LeaguesModule_ClaimRewards() { }

        [Key(1)]
        public SeasonEndInfo seasonEndInfo { get; set; }
    }
}
