/*
 * A sample shared-logic module with three commands, each adding to both the Ingame and Real
 * counters of its state. Two of them add one. AddByDefinition adds the Amount of a definition
 * looked up by id.
 */
using System.Collections.Generic;
using DraviBex.Serialization;
using DraviBex.SharedLogicBase;
using UnityDI;

namespace DraviBex.SharedLogic.Modules
{
    /// <summary>
    /// A sample module: its commands add to its two counters.
    /// </summary>
    public class MyTestModuleLogic : SharedLogicModule<MyTestModuleState>
    {
        [Dependency]
        private Dictionary<string, MyTestModuleDef> _defsDict;

        public int Ingame => State.Ingame;

        public int Real => State.Real;

        [SharedCommand]
        internal void IncrementMoney()
        {
            State.Ingame++;
            State.Real++;
        }

        [SharedCommand]
        internal void AnotherTestCommand()
        {
            State.Ingame++;
            State.Real++;
        }

        [SharedCommand]
        internal void AddByDefinition(string id)
        {
            // An id missing from the dictionary throws KeyNotFoundException, and nothing changes.
            var def = _defsDict[id];
            // Both counters grow by the same Amount.
            State.Ingame += def.Amount;
            State.Real += def.Amount;
        }
    }
}
