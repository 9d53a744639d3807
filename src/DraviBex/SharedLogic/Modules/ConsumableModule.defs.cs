/*
 * Configuration rows for modules. Each ConsumableModuleDef is found by Id. IsDefault grants a
 * starter copy, Type picks the slot kind, and Faction and BoatType restrict which submarines may
 * equip it. ConsumableModuleBuffDef links a module id to a parameter and value.
 */
using System;
using MessagePack;
using DraviBex.SharedLogic.Modules;
using UnityEngine;

namespace DraviBex.SharedLogic.Modules
{
    [Serializable]
    public class ConsumableModuleBuffDef
    {
        public String ModuleId;

        public String Param;

        public Single Value;
    }
    
    [Serializable]
    public class ConsumableModuleDef
    {
        public String Id;

        public String PrefabId;

        public Int32 Tier;

        /// <summary>
        /// None lets the module pass GetModules' faction filter for any faction.
        /// </summary>
        public SubmarineFaction Faction;

        public SubmarineType BoatType;

        public ConsumableModuleType Type;

        public Single Time;

        public Single Cooldown;

        public String MechanicTag;

        public ConsumableModuleRarity Rarity;

        public Boolean IsDefault;
    }
    
    
}
