/*
 * Decides which locker groups are locked and records unlocks in LockerModuleState. A group is a
 * Tag shared by one or more LockerDefs, and IsLocked(string) treats it as locked until its tag is
 * stored in UnlockedLockers or none of its defs is still locked. Unlock is the only method that
 * adds to state; level-ups (wired in OnInjected), submarine upgrades and premium purchases all
 * call it. Submarine-type groups are also queued in UnlockedSubmarines until OnSubmarineShown
 * removes them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DraviBex.ConcreteSharedLogic.Modules.LockerModule;
using DraviBex.Serialization;
using DraviBex.SharedLogicBase;
using S;
using UnityDI;

namespace DraviBex.SharedLogic.Modules
{
    public class LockerModule : SharedLogicModule<LockerModuleState>, IDependent
    {
        [GooglePageRef("Lockers")] [Dependency]
        private List<LockerDef> _lockerDefs;

        [Dependency] private ExperienceModule _experienceModule;

        [Dependency] private SubmarineUpgradesModule _submarineUpgradesModule;

        /// <summary>
        /// Fired with the group tag only the first time Unlock stores that tag.
        /// </summary>
        public ScheduledAction<string> OnLockerUnlocked;
        public ScheduledAction OnItemSpotted;

        public LockerModule() {
            OnLockerUnlocked = new ScheduledAction<string>(ScheduledActionCaller);
            OnItemSpotted = new ScheduledAction(ScheduledActionCaller);
        }

        public void OnInjected() {
            // Subscribes only after injection, because _experienceModule is unset before then.
            // From that point, each level-up passes the new level to UnlockOnOnLevelUp.
            _experienceModule.OnLevelUpInternal += UnlockOnOnLevelUp;
        }

        internal void UnlockByUpgrades(SubmarineItem submarineItem) {
            var defs = _lockerDefs.Where(x => x.SubmarineId == submarineItem.ItemId &&
                                              x.LockerType == LockerType.Submarine);

            // ToList snapshots the still-locked groups before Unlock changes state. A tag that
            // appears twice does no harm, because Unlock stores it only once.
            var locked = defs.Where(x => IsLocked(x.Tag)).ToList();

            foreach (var lockerDef in locked) {
                Unlock(lockerDef.Tag);
            }
        }

        internal void UnlockOnOnLevelUp(int level) {
            foreach (var lockerDef in _lockerDefs) {
                // Only Level defs whose PlayerLevel equals the new level exactly are unlocked
                // here. A tag shared by several defs is skipped and left to IsLocked's per-def
                // check.
                if (lockerDef.LockerType != LockerType.Level) continue;
                if (lockerDef.PlayerLevel != level) continue;
                if (_lockerDefs.Count(a => a.Tag == lockerDef.Tag) > 1) continue;

                Unlock(lockerDef.Tag);
            }
        }

        /// <summary>
        /// True for any queued entry, whereas UnlockedSubmarines() also requires the entry to be
        /// the tag of a Submarine-type def.
        /// </summary>
        public bool HasUnlockedSubmarines => State.UnlockedSubmarines.Count > 0;

        public bool UnlockedSubmarines() {
            foreach (var submarineId in State.UnlockedSubmarines) {
                if (_lockerDefs.Any(x => x.Tag == submarineId &&
                                         x.LockerType == LockerType.Submarine)) {
                    return true;
                }
            }

            return false;
        }

        public void NameUnlockedSubmarines() {
        }

        public bool IsUnlockedSubmarine(string submarineId) {
            return State.UnlockedSubmarines.Contains(submarineId);
        }

        [SharedCommand]
        internal void UnlockByPremium(string premiumId) {
            var defs = _lockerDefs.Where(x => x.UnlockedWithSubmarinePurchase == premiumId);

            foreach (var lockerDef in defs) {
                Unlock(lockerDef.Tag);
            }
        }

        [SharedCommand]
        internal void OnSubmarineShown(string submarineId) {
            if (State.UnlockedSubmarines.Contains(submarineId)) {
                State.UnlockedSubmarines.Remove(submarineId);
            }
        }

        public bool IsLocked(string lockerGroupId) {
            // A null or empty tag means no lock.
            if (string.IsNullOrEmpty(lockerGroupId))
                return false;

            if (State.UnlockedLockers.Contains(lockerGroupId))
                return false;

            List<LockerDef> defs;
            try {
                defs = _lockerDefs.Where(a => a.Tag == lockerGroupId).ToList();
            }
            catch (InvalidOperationException e) {
                throw new Exception("Problem with locker group: " + lockerGroupId, e);
            }

            // A tag with no defs yields an empty list, so Any is false and the group counts as
            // unlocked.
            return defs.Any(a => IsLocked(a));
        }

        public bool IsLocked(LockerDef lockerDef) {
            switch (lockerDef.LockerType) {
                case LockerType.Level:
                    return _experienceModule.Level < lockerDef.PlayerLevel;
                case LockerType.Submarine:
                    var itemMaxLevel = _submarineUpgradesModule.SubmarineMaxLevelById(lockerDef.SubmarineId);
                    var premiumLevel = string.IsNullOrEmpty(lockerDef.UnlockedWithSubmarinePurchase)
                        ? 0
                        : _submarineUpgradesModule.SubmarineMaxLevelById(lockerDef.UnlockedWithSubmarinePurchase);

                    // Example: SubmarineLevel 3, the submarine's max level 2 and no premium id
                    // give premiumLevel 0, so the locker stays locked. If the premium submarine
                    // has any nonzero max level, the locker is open regardless.
                    return itemMaxLevel < lockerDef.SubmarineLevel && premiumLevel == 0;
                default:
                    // Any other LockerType throws, so a new type needs its own case here.
                    throw new NotSupportedException("Key '" + lockerDef.LockerType + "' is not supported");
            }
        }

        [SharedCommand]
        internal void Unlock(string lockerGroupId) {
            // An unknown tag throws before any state changes.
            if (_lockerDefs.All(a => a.Tag != lockerGroupId)) {
                throw new Exception("Locker group " + lockerGroupId + " doesn't exist in defs!");
            }

            // Repeated unlocks leave UnlockedLockers unchanged and do not fire the event again.
            if (!State.UnlockedLockers.Contains(lockerGroupId)) {
                State.UnlockedLockers.Add(lockerGroupId);
                OnLockerUnlocked.Schedule(lockerGroupId);
            }

            // Runs even when the tag was already in UnlockedLockers, so a submarine group unlocked
            // again after OnSubmarineShown is queued again.
            if (_lockerDefs.Any(x => x.Tag == lockerGroupId &&
                                     x.LockerType == LockerType.Submarine) && !IsUnlockedSubmarine(lockerGroupId)) {
                State.UnlockedSubmarines.Add(lockerGroupId);
            }
        }
    }
}
