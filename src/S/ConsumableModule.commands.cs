/*
 * MessagePack payloads for the consumable module's shared commands. Each class carries its
 * method's parameters under the same names, with keys numbered from 1 in parameter order.
 * SpendEmblems takes no arguments, so its payload is empty. AddModule's payload carries the id and
 * the number of copies to create.
 */
using System;
using MessagePack;
using DraviBex.SharedLogic.Modules;

namespace S
{
    [MessagePackObject(false)]
    public class ConsumableModule_ConsumeModule
    {
        [Key(1)]
        public Int32 submarineSerialId { get; set; }

        [Key(2)]
        public String moduleId { get; set; }
    }
    [MessagePackObject(false)]
    public class ConsumableModule_EquipModule
    {
        [Key(1)]
        public Int32 submarineSerialId { get; set; }

        [Key(2)]
        public String moduleId { get; set; }

        [Key(3)]
        public Int32 slotIndex { get; set; }
    }

    [MessagePackObject(false)]
    public class ConsumableModule_UnequipModule
    {
        [Key(1)]
        public Int32 submarineSerialId { get; set; }

        [Key(2)]
        public String moduleId { get; set; }

        [Key(3)]
        public Int32 slotIndex { get; set; }
    }

    /// <summary>
    /// A single slotIndex serves both the unequip and the equip step.
    /// </summary>
    [MessagePackObject(false)]
    public class ConsumableModule_ChangeModule
    {
        [Key(1)]
        public Int32 submarineSerialId { get; set; }

        [Key(2)]
        public String unequipModuleId { get; set; }

        [Key(3)]
        public String equipModuleId { get; set; }
        
        [Key(4)]
        public Int32 slotIndex { get; set; }
    }

    [MessagePackObject(false)]
    public class ConsumableModule_SpendEmblems
    {
    }

    [MessagePackObject(false)]
    public class ConsumableModule_Refill
    {
        [Key(1)]
        public Int32 submarineSerialId { get; set; }
    }

    [MessagePackObject(false)]
    public class ConsumableModule_AddModule
    {
        [Key(1)]
        public String moduleId { get; set; }

        [Key(2)]
        public Int32 amount { get; set; }
    }
}
