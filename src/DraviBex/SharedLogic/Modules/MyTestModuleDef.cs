/*
 * Serializable definition pairing a string Id with an integer Amount.
 */
using System;

namespace DraviBex.SharedLogic.Modules
{
    [Serializable]
    public class MyTestModuleDef
    {
        public string Id;
        public int Amount;
    }
}
