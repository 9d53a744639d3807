/*
 * The SetDay payload carries a single day number under key 1.
 */
using System;
using MessagePack;
using DraviBex.SharedLogic.Modules;

namespace S
{
    [MessagePackObject(false)]
    public class DailyRewardsConcreteModule_SetDay
    {
        [Key(1)]
        public Int32 day { get; set; }
    }
}
