/*
 * MessagePack object with one property, the long score, under integer key 1, created through its
 * empty constructor.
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
    public class LeaguesModule_ScoreSL
    {
        public LeaguesModule_ScoreSL() { }

        [Key(1)]
        public long score { get; set; }
    }
}
