/*
 * Offers and grants submarine perks. LevelUp stores candidate perk ids per submarine serial in
 * State.PerksToChoose, ChoosePerk moves one offered id onto the submarine and drops that serial's
 * offer, and GetPerksBuffs sums the stats of the owned perks. Both steps announce themselves
 * through scheduled events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DraviBex.Serialization;
using DraviBex.SharedLogicBase;
using S;
using UnityDI;

namespace DraviBex.SharedLogic.Modules
{
    public class PerksModule : SharedLogicModule<PerksModuleState>
    {
        [GooglePageRef("PerkTriggers")]
        [Dependency] private List<PerkTriggerDef> _perkTriggers;

        [GooglePageRef("Perks")]
        [Dependency] private List<PerkDefShort> _perksShort;

        [Dependency] private Dictionary<string, PerkTriggerDef> _perkTriggersDict;
        [Dependency] private Dictionary<string, PerkDef> _perksDict;

        [Dependency] private RandomModule _randomModule;
        [Dependency] private SubmarinesModule _submarineModule;

        public ScheduledAction<int, string[]> OnChoosePerks;
        public ScheduledAction<string[], string> OnPerkChoosen;
        
        public PerksModule()
        {
            OnChoosePerks = ScheduledActionCaller;
            OnPerkChoosen = ScheduledActionCaller;
        }
        
        public string[] PerksToChoose(int serialId)
        {
            var perksToChoose = State.PerksToChoose?.FirstOrDefault(a => a.SerialId == serialId);
            if (perksToChoose == null || perksToChoose.Perks.Count < 1) return new string[0];
            return perksToChoose.Perks.ToArray();
        }

        [SharedCommand("Выбрать перк из предоставленных вариантов")]
        internal void ChoosePerk(int serialId, string perk)
        {
            // Reads the list without ?., so LevelUp must already have created it; an unknown
            // serial or a perk that was not offered changes nothing.
            var perksToChoose = State.PerksToChoose.FirstOrDefault(a => a.SerialId == serialId);
            if (perksToChoose == null || !perksToChoose.Perks.Contains(perk)) return;

            var submarine = _submarineModule.GetSubmarineBySerialId(serialId);
            var newPerk = new[] {perk};
            // Union keeps ids unique: owning {a, b} and choosing b leaves {a, b}.
            if (submarine.Perks == null) submarine.Perks = newPerk;
            else submarine.Perks = submarine.Perks.Union(newPerk).ToArray();
            // Drops every option for this serial, including options merged from several level-ups.
            State.PerksToChoose.RemoveAll(a => a.SerialId == serialId);
            OnPerkChoosen.Schedule(perksToChoose.Perks.ToArray(), perk);
            
        }

        [SharedCommand("Проверка получения перка по уровню, если перки есть, срабатывает триггер")]
        internal void LevelUp(SubmarineItem item, int level)
        {
            // Ensures an entry exists for this serial even when no trigger matches and the method
            // returns early.
            if (State.PerksToChoose == null) State.PerksToChoose = new List<PerksBySerial>();
            
            var perksToChoose = State.PerksToChoose.FirstOrDefault(a => a.SerialId == item.SerialId);
            if (perksToChoose == null)
            {
                perksToChoose = new PerksBySerial();
                perksToChoose.SerialId = item.SerialId;
                State.PerksToChoose.Add(perksToChoose);
            }
            
            // Only the first trigger whose SubmarineLevel equals level is used.
            var trigger = _perkTriggers.FirstOrDefault(a => a.SubmarineLevel == level);
            if (trigger == null) return;
            // Candidates come from the trigger's pool, minus perks the item already owns.
            var perks = _perksShort.Where(a => a.PoolTag == trigger.PoolTag && (item.Perks == null || !item.Perks.Contains(a.Id))).ToList();
            
            
            List<string> perkIds;
            // A pool no larger than AmountToGet is offered whole, so zero candidates schedule an
            // empty array.
            if (perks.Count <= trigger.AmountToGet)
            {
                perkIds = perks.Select(a => a.Id).ToList();
            }
            else
            {
                perkIds = new List<string>();
                while (perkIds.Count < trigger.AmountToGet)
                {
                    int index = _randomModule.RandomInt(perks.Count - 1);
                    perkIds.Add(perks[index].Id);
                    // Removing each drawn perk prevents repeats: 5 candidates with AmountToGet 3
                    // draw from pools of 5, 4 and 3.
                    perks.RemoveAt(index);
                }
                
                
            }

            var perkStr = perkIds.ToArray();
            // New ids join any options still pending, but the event carries only the new ones.
            perksToChoose.Perks.AddRange(perkIds);
            
            OnChoosePerks.Schedule(item.SerialId, perkStr);
        }

        internal SubmarineStats GetPerksBuffs(SubmarineItem item, float coeff)
        {
            var stats = new SubmarineStats(coeff);
            if (item.Perks == null) return stats;
            // Each owned PerkDef, minus 1f by SubmarineStats' operators, is added onto the
            // coeff-based start; an id missing from _perksDict throws KeyNotFoundException.
            var statses = item.Perks.Select(a => _perksDict[a]).Select(a => (SubmarineStats)a - 1f).ToArray();
            for (int i = 0; i < statses.Length; i++)
            {
                stats = stats + statses[i];
            }
            return stats;
        }
    }

    
}
