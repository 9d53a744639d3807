/*
 * Moves consumable module items between the shared storage and each submarine. A submarine keeps
 * its item copies in Modules and the chosen module id for each slot in ModuleSlots. Equipping
 * pulls as many storage copies as the per-type limit allows and writes the slot. Unequipping
 * returns every copy of an id to storage and clears the slot. Consuming drops one copy and clears
 * the slot once no copy is left aboard or in storage. Refill tops each slotted id back up from
 * storage, and adding modules refills the active submarine first, then the others.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MessagePack;
using DraviBex.Serialization;
using DraviBex.SharedLogicBase;
using S;
using UnityDI;

namespace DraviBex.SharedLogic.Modules
{
    public class ConsumableModule : SharedLogicModule<ConsumableModuleState>
    {
        /// <summary> Конфигурация модулей </summary>
        [GooglePageRef("Modules")]
        [Dependency]
        private List<ConsumableModuleDef> _moduleDefs;

        /// <summary> Конфигурация баффов от модулей </summary>
        [GooglePageRef("ModuleBuffs")]
        [Dependency]
        private List<ConsumableModuleBuffDef> _moduleBuffDefs;
        
        /// <summary>
        /// Keyed by module id. GetDef and GetModules index it directly, so an item id missing here
        /// throws KeyNotFoundException.
        /// </summary>
        [Dependency]
        private Dictionary<string, ConsumableModuleDef> _modulesDict;

        [Dependency]
        private SubmarinesModule _submarinesModule;
        [Dependency]
        private SubmarineUpgradesModule _submarineUpModule;
        
        [Dependency]
        private StorageModule _storageModule;
        
        [Dependency]
        private SubmarineSettingsModule _settingsModule;
        [Dependency]
        private Dictionary<string, SubmarineDef> _submarinesDefs;
        
        /// <summary> Произошла установка модуля </summary>
        public ScheduledAction<string, ModuleSlotType> OnModuleEquiped;
        
        /// <summary> Произошло снятие модуля </summary>
        public ScheduledAction<string, ModuleSlotType> OnModuleUnequiped;
        
        /// <summary> Произошла пополнение комплекта модулей лодки (модулей осталось на одно использование)  </summary>
        public ScheduledAction<string, ModuleSlotType> OnModuleConsumed;
        
        #region Settings
        
        /// <summary>
        /// These values are read from the settings module on every access. GetAllSlotsAmount adds
        /// them up to size the slot array.
        /// </summary>
        public int TorpedoSlotsCount => _settingsModule.TorpedoSlotsCount;
        public int EmblemSlotsCount => _settingsModule.EmblemSlotsCount;
        public int ConsumableMaxSlots => _settingsModule.ConsumableMaxSlots;
        public int EmblemSlotLimit => _settingsModule.EmblemSlotLimit;

        #endregion Settings

        public ConsumableModule() : base()
        {
            OnModuleEquiped = new ScheduledAction<string, ModuleSlotType>(ScheduledActionCaller);
            OnModuleUnequiped = new ScheduledAction<string, ModuleSlotType>(ScheduledActionCaller);
            OnModuleConsumed = new ScheduledAction<string, ModuleSlotType>(ScheduledActionCaller);
        }

        #region Initial State

        /// <summary>
        /// Grants one copy of each definition marked IsDefault. Each AddModule call also runs
        /// RefillAll, so three default definitions mean three refill passes over all submarines. If
        /// there are no definitions, only the base state is made.
        /// </summary>
        public override void MakeDefaultState ()
        {
            base.MakeDefaultState ();
            if (_moduleDefs == null)
                return;

            for (int i = 0; i < _moduleDefs.Count; i++)
            {
                if (!_moduleDefs[i].IsDefault)
                    continue;
                
                AddModule(_moduleDefs[i].Id, 1);
            }
        }

        #endregion Initial State

        /// <summary> Кол-во доступных слотов для комплектных модуля у лодки </summary>
        public int ConsumableSlotsCount(int serialId)
        {
            SubmarineItem submarineItem = _submarinesModule.GetSubmarineBySerialId(serialId);
            SubmarineDef submarineDef = _submarinesModule.GetSubmarineDef(submarineItem.ItemId);
            return ConsumableSlotsCount(submarineItem, submarineDef);
        }

        #region Consumable Slots

        /// <summary> Тратит указанный модуль подлодки (не следит за верменем и кд) </summary>
        [SharedCommand("Тратит указанный модуль подлодки (не следит за верменем и кд)")]
        internal void ConsumeModule(int submarineSerialId, string moduleId)
        {
            // Модуль в конкретной лодке
            SubmarineItem submarineItem = _submarinesModule.GetSubmarineBySerialId(submarineSerialId);
            // Takes only the first copy with this id and removes it by reference, so the other
            // copies stay. If there is none, module is null, no element matches, and Modules is
            // rebuilt unchanged. Modules must be non-null here.
            ConsumableModuleItem module = submarineItem.Modules.FirstOrDefault(a => a.ItemId == moduleId);
            submarineItem.Modules = submarineItem.Modules.Where(a => !ReferenceEquals(a, module)).ToArray();
            
            // Но он не должен быть на других лодках
            ConsumableModuleItem[] allSubmarinesModules = GetModules(SubmarineFaction.None, SubmarineType.None).ToArray();
            // With both filters None, GetModules returns every consumable item in storage, so this
            // counts storage copies of the id.
            ConsumableModuleItem[] othersWithSameId = allSubmarinesModules.Where(a => a.ItemId == moduleId).ToArray();
            int amountOfOthers = othersWithSameId.Length;
            // The slot is cleared only when no copy is left in storage or aboard. Example: a sub
            // with two "X" copies and none in storage keeps its slot after the first consume and
            // loses it after the second. IndexOf clears only the first slot that holds the id, and
            // ModuleSlots must be non-null.
            if (amountOfOthers < 1)
            {
                bool reallyDontHave = submarineItem.Modules.All(a => a.ItemId != moduleId);
                if (reallyDontHave)
                {
                    int slotToRemove = submarineItem.ModuleSlots.ToList().IndexOf(moduleId);
                    if (slotToRemove > -1)
                    {
                        submarineItem.ModuleSlots[slotToRemove] = null;
                    }
                }
            }

            ConsumableModuleDef consumedDef = GetDef(moduleId);
            ModuleSlotType slotType = GetSlotType(consumedDef);
            // The event is scheduled even when no copy was found. GetDef throws for an unknown id
            // before this point.
            OnModuleConsumed.Schedule(moduleId, slotType);
        }

        /// <summary> Загружает максимальное количество модулей указанного типа со склада в лодку </summary>
        [SharedCommand("Загружает максимальное количество модулей указанного типа со склада в лодку")]
        internal void EquipModule(int submarineSerialId, string moduleId, int slotIndex)
        {
            // Действие может привести к тому что лодка снимет модули внавершиваемые действия

            SubmarineItem submarineItem = _submarinesModule.GetSubmarineBySerialId(submarineSerialId);
            SubmarineDef def = _submarinesModule.GetSubmarineDef(submarineItem.ItemId);

            ConsumableModuleDef moduleDef = GetDef(moduleId);

            IEnumerable<ModuleSlotType> equipedModulesSlots = GetDefs(submarineItem).Select(a => GetSlotType(a));
            ModuleSlotType slotType = GetSlotType(moduleDef);

            if (submarineItem.Modules == null)
                submarineItem.Modules = new ConsumableModuleItem[0];

            // Only storage copies whose definition allows the module's own faction and boat type
            // are candidates.
            ConsumableModuleItem[] modules = GetModules(moduleDef.Faction, moduleDef.BoatType)
                .Where(a => a.ItemId == moduleDef.Id)
                .ToArray();

            int hasInSub = submarineItem.Modules.Count(a => a.ItemId == moduleDef.Id);
            int canBeIn = modules.Length;
            int limit = GetMaxSlots(slotType, submarineItem, def);
            int submersSlotsLimit = GetSlotLimit(slotType, def);
            int equipedAmountOfDifferentTypes = equipedModulesSlots.Count(a => a == slotType);

            // Moves as many copies as fit under the per-type limit. Example: ModuleSlotLimit 3,
            // one copy aboard and five in storage gives min(3 - 1, 5) = 2. If the sub already
            // holds more than the limit, the result is negative, the loop does not run and Take
            // yields nothing.
            canBeIn = Math.Min(submersSlotsLimit - hasInSub, modules.Length);
            for (int i = 0; i < canBeIn; i++)
            {
                ConsumableModuleItem module = modules[i];
                // Each moved copy leaves storage by serial id before the same objects are merged
                // into Modules, so no copy stays in both places.
                _storageModule.RemoveItem(module.SerialId);
            }
            submarineItem.Modules = submarineItem.Modules.Union(modules.Take(canBeIn)).ToArray();

            // Слоты под id.OnModuleEquip
            if (submarineItem.ModuleSlots == null)
                submarineItem.ModuleSlots = new string[GetAllSlotsAmount()];
            // The slot is written even when no copy moved. An index outside the array, which is
            // sized by GetAllSlotsAmount, throws.
            submarineItem.ModuleSlots[slotIndex] = moduleId;

            OnModuleEquiped.Schedule(moduleId, slotType);
        }

        /// <summary> Выгружает все модули указанного типа на склад из лодки </summary>
        [SharedCommand("Выгружает все модули указанного типа на склад из лодки")]
        internal int UnequipModule(int submarineSerialId, string moduleId, int slotIndex)
        {
            SubmarineItem submarineItem = _submarinesModule.GetSubmarineBySerialId(submarineSerialId);

            // These early returns give 0 and leave the slot untouched when the sub holds no copy
            // of the id.
            if (submarineItem.Modules == null)
                return 0;

            ConsumableModuleItem[] modules =
                submarineItem.Modules.Where(m => m.ItemId == moduleId).ToArray();
            if (modules.Length < 1)
                return 0;

            // Every copy goes back to storage before it is dropped from the sub. The returned
            // value is this count.
            for (int i = 0; i < modules.Length; i++)
            {
                _storageModule.AddItem(modules[i]);
            }

            submarineItem.Modules = submarineItem.Modules.Where(a => a.ItemId != moduleId).ToArray();
            
            // Слоты под OnModuleUnequip
            if (submarineItem.ModuleSlots != null && slotIndex < submarineItem.ModuleSlots.Length)
                submarineItem.ModuleSlots[slotIndex] = null;
            
            ConsumableModuleDef def = GetDef(moduleId);
            ModuleSlotType slotType = GetSlotType(def);
            OnModuleUnequiped.Schedule(moduleId, slotType);

            return modules.Length;
        }

        /// <summary> Замена одного модуля на другой</summary>
        [SharedCommand("Замена одного модуля на другой")]
        internal void ChangeModule(int submarineSerialId, string unequipModuleId, string equipModuleId, int slotIndex)
        {
            // Unequip runs first, so the old copies are back in storage and the slot is cleared
            // before EquipModule fills the same slot. When both ids are the same, the copies go to
            // storage and are pulled back.
            UnequipModule(submarineSerialId, unequipModuleId, slotIndex);
            EquipModule(submarineSerialId, equipModuleId, slotIndex);    
        }

        #endregion Consumable Slots

        #region Emblem Slots

        /// <summary> Потратить эмблемы поставленные в слоты </summary>
        [SharedCommand("Потратить эмблемы поставленные в слоты")]
        internal void SpendEmblems()
        {
            // кол-во должно быть не более 1, но да дай бог
            SubmarineItem subItem = _submarinesModule.GetActiveSubmarine();
            if (subItem.Modules == null)
                return;

            // The loop reads this snapshot. ConsumeModule gives subItem.Modules a new array, but
            // the indices into the snapshot stay valid.
            ConsumableModuleItem[] subModules = subItem.Modules;

            // удаляем все эмблемы со склада
            for (int i = subModules.Length - 1; i >= 0; i--)
            {
                ConsumableModuleItem modItem = subModules[i];
                ConsumableModuleDef modDef = _modulesDict[modItem.ItemId];
                // Each emblem copy aboard costs one removal: a storage item with the same id if
                // one exists, otherwise one copy on the sub through ConsumeModule. Example: one
                // emblem aboard and one in storage removes the storage copy and leaves the sub's
                // emblem in place.
                if (modDef.Type == ConsumableModuleType.Emblem)
                {
                    // удаляем сначала со склада, а если не получилось, то с лодки
                    if (!_storageModule.RemoveItem(modDef.Id))
                    {
                        ConsumeModule(subItem.SerialId, modDef.Id);
                    }
                }
            }
        }

        public string GetCurrentEmblemID()
        {
            SubmarineItem subItem = _submarinesModule.GetActiveSubmarine();
            if (subItem.Modules == null)
                return String.Empty;

            // Scans from the end, so with several emblems aboard the last one in Modules wins.
            // Returns an empty string when there is none.
            for (int i = subItem.Modules.Length - 1; i >= 0; i--)
            {
                ConsumableModuleItem modItem = subItem.Modules[i];
                ConsumableModuleDef modDef = _modulesDict[modItem.ItemId];
                if (modDef.Type == ConsumableModuleType.Emblem)
                {
                    return modDef.Id;
                }
            }

            return String.Empty;
        }

        #endregion Emblem Slots

        /// <summary> Пополняет все модули лодки если они есть на складе </summary>
        [SharedCommand("Пополняет все модули лодки если они есть на складе")]
        internal void Refill(int submarineSerialId)
        {
            SubmarineItem submarineItem = _submarinesModule.GetSubmarineBySerialId(submarineSerialId);
            // A sub with no copies aboard is skipped even if its slots name modules.
            if (submarineItem.Modules == null || submarineItem.Modules.Length < 1)
                return;

            SubmarineDef def = _submarinesModule.GetSubmarineDef(submarineItem.ItemId);
            // One definition per non-null slot, so an id in two slots is handled twice. hasInSub
            // is recounted each pass, so the second pass sees the copies the first one added.
            ConsumableModuleDef[] allDefs = GetDefsForRefill(submarineItem);
            // The storage snapshot is taken once and, unlike in EquipModule, is not filtered by
            // faction or boat type.
            ConsumableModuleItem[] storageItems = GetModules(SubmarineFaction.None, SubmarineType.None).ToArray();
            for (int i = 0; i < allDefs.Length; i++)
            {
                ConsumableModuleDef moduleDef = allDefs[i];
                ModuleSlotType slotType = GetSlotType(moduleDef);

                // Uses the per-type copy limit, not the slot count. Example: TorpedoSlotLimit 4
                // with one copy aboard gives room for 3. With two copies in storage, min(2, 3) = 2
                // move.
                int limit = GetSlotLimit(slotType, def);
                int hasInSub = submarineItem.Modules.Count(a => a.ItemId == moduleDef.Id);
                int canBeIn = Math.Max(0, limit - hasInSub);
                if (canBeIn == 0)
                    continue;
                
                ConsumableModuleItem[] modules = storageItems.Where(a => a.ItemId == moduleDef.Id).ToArray();
                int onStorage = modules.Length;
                canBeIn = Math.Min(onStorage, canBeIn);
                if (canBeIn < 1)
                    continue;

                for (int j = 0; j < canBeIn; j++)
                {
                    ConsumableModuleItem module = modules[j];
                    _storageModule.RemoveItem(module.SerialId);
                }

                submarineItem.Modules = submarineItem.Modules.Union(modules.Take(canBeIn)).ToArray();
            }
        }
        
        /// <summary>
        /// This is the length used when EquipModule first creates ModuleSlots.
        /// </summary>
        internal int GetAllSlotsAmount()
        {
            return EmblemSlotsCount + TorpedoSlotsCount + ConsumableMaxSlots;
        }

        /// <summary>
        /// Torpedo and emblem types map to their own slots. Every other type is treated as a
        /// consumable slot.
        /// </summary>
        public ModuleSlotType GetSlotType(ConsumableModuleDef def)
        {
            if (def.Type == ConsumableModuleType.Torpedo)
                return ModuleSlotType.TorpedoSlot;
            if (def.Type == ConsumableModuleType.Emblem)
                return ModuleSlotType.EmblemSlot;
            return ModuleSlotType.ConsumableSlot;
        }

        /// <summary>
        /// Each id appears once, in first-seen order. An id unknown to the dictionary throws in
        /// GetDef.
        /// </summary>
        public ConsumableModuleDef[] GetDefs(SubmarineItem submarineItem)
        {
            if (submarineItem.Modules == null)
                return new ConsumableModuleDef[0];

            // Distinct убирает повторения
            return submarineItem.Modules
                .Select(m => m.ItemId)
                .Distinct()
                .Select(m => GetDef(m))
                .ToArray();
        }

        public ConsumableModuleDef[] GetDefsForRefill(SubmarineItem submarineItem)
        {
            if (submarineItem.ModuleSlots == null)
                return new ConsumableModuleDef[0];

            IEnumerable<string> nonNullEnumerable = submarineItem.ModuleSlots.Where(module => module != null);
            return nonNullEnumerable.Select(GetDef).ToArray();
        }


        /// <summary>
        /// The dictionary indexer throws KeyNotFoundException for an unknown id.
        /// </summary>
        public ConsumableModuleDef GetDef(string id)
        {
            return _modulesDict[id];
        }
        
        public bool HasStorageModule(string itemId) 
        {
            return _storageModule.GetItemsByClass(ItemClass.ConsumableModule)
                .Any(x => x.ItemId == itemId);
        }

        /// <summary> Всё что есть на складе и с учетом того кому принадлежит модуль. По умолчанию получает все без фильтра </summary>
        public ConsumableModuleItem[] GetModules(SubmarineFaction faction, SubmarineType type)
        {
            ConsumableModuleItem[] result = _storageModule.GetItemsByClass(ItemClass.ConsumableModule)
                .OfType<ConsumableModuleItem>()
                .ToArray();
            
            // Filtering happens unless both arguments are None. Passing None faction with a
            // concrete type keeps only definitions whose Faction is None.
            bool noFilter = faction == SubmarineFaction.None && type == SubmarineType.None;
            if (noFilter)
                return result;

            // Example for faction A and type B: a definition with Faction None and BoatType B is
            // kept, and one with Faction C is dropped. Every storage id must exist in the
            // dictionary.
            string[] modulesDefs = result
                .Select(m => m.ItemId)
                .Distinct()
                .Where(m => (  _modulesDict[m].Faction == SubmarineFaction.None || _modulesDict[m].Faction == faction) &&
                            (_modulesDict[m].BoatType == SubmarineType.None || _modulesDict[m].BoatType == type))
                .ToArray();
            
            ConsumableModuleItem[] filteredResult = result
                .Where(m => modulesDefs.Contains(m.ItemId))
                .ToArray();

            return filteredResult;
        }

        /// <summary>
        /// Counts storage copies only. Copies already aboard a submarine are not included.
        /// </summary>
        public int GetConsumableAmount(string itemId)
        {
            return _storageModule.GetItemsByClass(ItemClass.ConsumableModule)
                .OfType<ConsumableModuleItem>()
                .Count(x => x.ItemId == itemId);
        }

        #region ADMIN

        [SharedCommand]
        internal void AddModule(string moduleId, int amount)
        {
            // An amount of zero or less adds nothing, but RefillAll still runs.
            for (int i = 0; i < amount; i++)
            {
                // Each copy gets a new serial id, which Refill and EquipModule later use to remove
                // it from storage.
                _storageModule.AddItem(new ConsumableModuleItem
                {
                    ItemClass = ItemClass.ConsumableModule,
                    ItemId = moduleId,
                    SerialId = _storageModule.AllocateSerialId()
                });
            }

            RefillAll();
        }

        /// <summary>
        /// The active submarine is refilled first, so it takes scarce storage copies before the
        /// others. The loop then skips it by serial id.
        /// </summary>
        private void RefillAll()
        {
            SubmarineItem activeSub = _submarinesModule.GetActiveSubmarine();
            Refill(activeSub.SerialId);
            
            SubmarineItem[] subs = _submarinesModule.GetAllSubmarines().ToArray();
            foreach (SubmarineItem sub in subs)
            {
                if (sub.SerialId == activeSub.SerialId)
                    continue;

                Refill(sub.SerialId);
            }
        }

        #endregion ADMIN
        
        /// <summary> Кол-во доступных слотов для комплектных модуля у лодки с учетом гринда </summary>
        public int ConsumableSlotsCount(SubmarineItem submarine, SubmarineDef def)
        {
            // Starts at 1 and adds one for each level threshold reached. Example: thresholds 5 and
            // 10 at level 7 give 2 slots. The result is always between 1 and 3.
            int lvl = _submarinesModule.SubmarineLevel(submarine);
            int slots = 1;
            slots += def.AddConsSlot2AtLevel <= lvl ? 1 : 0;
            slots += def.AddConsSlot3AtLevel <= lvl ? 1 : 0;
            return slots;
        }
        
        /// <summary>
        /// Number of slots of one type. Consumable slots depend on level, while emblem and torpedo
        /// slots come from settings. Any other enum value throws.
        /// </summary>
        private int GetMaxSlots(ModuleSlotType slotType, SubmarineItem submarineItem, SubmarineDef def)
        {
            switch (slotType)
            {
                case ModuleSlotType.ConsumableSlot:
                    return ConsumableSlotsCount(submarineItem, def);
                case ModuleSlotType.EmblemSlot:
                    return EmblemSlotsCount;
                case ModuleSlotType.TorpedoSlot:
                    return TorpedoSlotsCount;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Caps the copies of one id aboard a sub. Consumable and torpedo caps come from the
        /// submarine definition, the emblem cap from a global setting. Any other value throws.
        /// </summary>
        private int GetSlotLimit(ModuleSlotType slotType, SubmarineDef def)
        {
            switch (slotType)
            {
                case ModuleSlotType.ConsumableSlot:
                    return def.ModuleSlotLimit;
                case ModuleSlotType.EmblemSlot:
                    return EmblemSlotLimit;
                case ModuleSlotType.TorpedoSlot:
                    return def.TorpedoSlotLimit;
                default:
                    throw new ArgumentOutOfRangeException();
            }        
        }
    }
}
