using MessagePack;
using DraviBex.SharedLogicBase;
using DraviBex.Utils;
using System;
using UnityDI;

namespace S
{
    /// <summary>
    /// Has no fields. The command type alone identifies the request.
    /// </summary>
    [MessagePackObject(false)]
    public class RandomModule_Random
    {
    }
}

namespace DraviBex.SharedLogic.Modules
{
    [Serializable]
    [MessagePackObject(false)]
    public class RandomModuleState
    {
        [Key(0)]
        public int RandomSeed;
    }
}
