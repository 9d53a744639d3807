/*
 * Serialized LockerModule state: tags of unlocked locker groups, and submarine group tags unlocked
 * but not yet cleared by OnSubmarineShown.
 */
using System.Collections.Generic;
using MessagePack;

namespace DraviBex.ConcreteSharedLogic.Modules.LockerModule {
    [MessagePackObject(false)]
    public class LockerModuleState {
        [Key(0)] public List<string> UnlockedLockers = new List<string>();

        [Key(1)] public List<string> UnlockedSubmarines = new List<string>();
    }
}
