/*
 * MessagePack league state: claimed season numbers under key 0 and the point total under key 1.
 * ClaimedSeasons has no initializer, so a new instance holds null.
 */
using System;
using System.Collections.Generic;
using MessagePack;
using DraviBex.ConcreteSharedLogic.Modules;
using UnityEngine;

namespace DraviBex.SharedLogic.Modules
{
    [Serializable]
    [MessagePackObject(false)]
    public class LeaguesState
    {
        [Key(0)]
        public List<int> ClaimedSeasons;

        [Key(1)]
        public long Points;
    }
}
