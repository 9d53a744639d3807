/*
 * Keeps the player's hangar. State.Slots is a list whose length is the number of owned slots, with
 * null marking an empty slot, while unslotted submarines live in the storage module. Commands buy,
 * give, equip, sell and select submarines and buy or unlock slots. They also drive fatigue, which
 * AddFatigue raises after battles and RecalcFatigue lowers as time passes. Outside
 * MakeDefaultState the slot list only grows by appending, and the slot def at position Slots.Count
 * describes the next slot. Changes are announced through ScheduledAction fields built in the
 * constructor, and OnBuySubmarineInternal lets SubmarineQuests count acquisitions.
 */
using DraviBex;
using DraviBex.Serialization;
using DraviBex.SharedLogicBase;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityDI;

namespace DraviBex.SharedLogic.Modules
{
    public class SubmarinesModule : SharedLogicModule<S.SubmarinesModuleState>, IDependent
    {
        /// <summary>
        /// Built in the constructor over ScheduledActionCaller; commands call Schedule after
        /// changing state.
        /// </summary>
        public ScheduledAction<int> OnChangeSelectedSubmarineIndex;
        public ScheduledAction OnBuyNextSlot;
        public ScheduledAction OnSaleSubmarine;
        /// <summary>
        /// The arguments are the new serial id and the slot index it went to.
        /// </summary>
        public ScheduledAction<int, int> OnBuySubmarine;
        /// <summary>
        /// The arguments are the reward given and the submarine's serial id.
        /// </summary>
        public ScheduledAction<ChestsRewardDef, int> OnSubmarineDailyBonus;

        [GooglePageRef("Submarines")]
        [Dependency] private List<SubmarineDef> _submarinesDefs;
        [GooglePageRef("SubmarinesFatigue")]
        [Dependency] private List<SubmarinesFatigueDef> _submarinesFatigueDefs;
        /// <summary>
        /// Keyed by definition Id. Its indexer throws KeyNotFoundException for an unknown ItemId,
        /// which aborts buy, sell, fatigue and stats code.
        /// </summary>
        [Dependency] private Dictionary<string, SubmarineDef> _submarinesDefsDict;
        [Dependency] private Dictionary<string, PriceDef> _pricesDefsDict;
        /// <summary>
        /// Keyed by an upgrade level written as a decimal string, which is how GetStats looks it
        /// up.
        /// </summary>
        [Dependency] private Dictionary<string, SubmarineUpgradesDef> _submarineUpgradesDefsDict;
        /// <summary>
        /// Position i describes hangar slot i, and the list's length caps the slot count.
        /// </summary>
        [GooglePageRef("SubmarinesSlots")]
        [Dependency] private List<SubmarineSlotDef> _slotsDefs;
        [Dependency] private StorageModule _storageModule;
        [Dependency] private MoneyModule _moneyModule;
        [Dependency] private SubmarineSettingsModule _settingsModule;
        [Dependency] private LockerModule _lockerModule;
        [Dependency] private PerksModule _perksModule;
        [Dependency] private QuestModule _questModule;
        [Dependency] private SettingsModuleBase _settings;
        [Dependency] private SubmarineChestModule _chestModule;
        [Dependency] private SubmarineSpecialOffersModule _offersModule;
        [Dependency] private ExperienceModule _experienceModule;

        /// <summary>
        /// Starts with an empty handler, so invoking it without a null check works when nothing has
        /// subscribed.
        /// </summary>
        internal event Action<string> OnBuySubmarineInternal = s => { };

        public SubmarinesModule()
        {
            OnChangeSelectedSubmarineIndex = new ScheduledAction<int>(ScheduledActionCaller);
            OnBuyNextSlot = new ScheduledAction(ScheduledActionCaller);
            OnSaleSubmarine = new ScheduledAction(ScheduledActionCaller);
            OnBuySubmarine = new ScheduledAction<int, int>(ScheduledActionCaller);
            OnSubmarineDailyBonus = new ScheduledAction<ChestsRewardDef, int>(ScheduledActionCaller);
        }

        public int MaxSlots => _settingsModule.MaxHangarSlots;

        public override int MakeDefaultStatePriority => 200;

        public void OnInjected()
        {
            // Each level-up may unlock free slots.
            _experienceModule.OnLevelUpInternal += GiveSlotsOnLevelUp;
        }

        /// <summary>
        /// Reapplies level unlocks for the current level, adding any slots that were due but not
        /// yet added.
        /// </summary>
        internal void GiveSlotsIfMissing()
        {
            GiveSlotsOnLevelUp(_experienceModule.Level);
        }

        /// <summary>
        /// Loops at most level minus the next slot's unlock level, plus one, times. Each pass
        /// re-reads the next slot and appends it when its unlock level is positive and reached.
        /// Example: next slots unlock at 3, 5 and 8 at level 6; four passes add the level-3 and
        /// level-5 slots, then stop at 8. Slots with an unlock level of 0 or less are never granted
        /// here.
        /// </summary>
        internal void GiveSlotsOnLevelUp(int level)
        {
            var nextSlot = GetNextSlot();

            if (nextSlot != null)
            {
                for (var levelN = level - nextSlot.UnlocksOnLevel; levelN >= 0; levelN--)
                {
                    nextSlot = GetNextSlot();

                    if (nextSlot != null && nextSlot.UnlocksOnLevel > 0 && nextSlot.UnlocksOnLevel <= level)
                    {
                        TryToGiveSlotForLevel(level);
                    }
                }
            }
        }

        /// <summary>
        /// Replaces the slot list with one slot per IsDefault definition, in list order, each with
        /// a new serial id from storage. That count decides which slot def GetNextSlot offers next.
        /// Without definitions the base state is left as it is.
        /// </summary>
        public override void MakeDefaultState()
        {
            base.MakeDefaultState();

            if (_submarinesDefs == null)
            {
                return;
            }

            State.Slots = new List<S.SubmarineItem>();

            foreach (var submarineDef in _submarinesDefs)
            {
                if (submarineDef.IsDefault)
                {
                    var submarine = new S.SubmarineItem()
                    {
                        ItemId = submarineDef.Id,
                        ItemClass = ItemClass.Submarine,
                        SerialId = _storageModule.AllocateSerialId()
                    };
                    State.Slots.Add(submarine);
                }
            }
        }

        public bool HasSubmarineDailyBonus(int serialId)
        {
            var submarine = GetSubmarineBySerialId(serialId);
            return HasSubmarineDailyBonus(submarine);
        }

        /// <summary>
        /// True when the date of the last claim differs from the command's date, whether earlier or
        /// later.
        /// </summary>
        public bool HasSubmarineDailyBonus(S.SubmarineItem submarine)
        {
            var date = new DateTime(submarine.DailyBonusTime).Date;
            return CommandTimestamp.Date != date;
        }

        /// <summary>
        /// Returns null when the bonus was already claimed today. Otherwise it builds a blueprint
        /// reward with the star count from settings and gives it before stamping the claim date.
        /// The event carries the reward and the serial id.
        /// </summary>
        [SharedCommand("Получить ежедневную награду за первый бой лодки")]
        internal ChestsRewardDef ClaimSubmarineDailyBonus(int serialId)
        {
            var submarine = GetSubmarineBySerialId(serialId);

            if (!HasSubmarineDailyBonus(submarine))
            {
                return null; 
            }

            int stars = _settingsModule.SubmarineDailyBonusAmount; 
            var reward = _chestModule.GenerateBlueprintReward(submarine, stars);

            _chestModule.GiveRewardToPlayer(reward);

            submarine.DailyBonusTime = CommandTimestamp.Date.Ticks;
            OnSubmarineDailyBonus.Schedule(reward, submarine.SerialId); 

            return reward;
        }

        /// <summary>
        /// Charges the definition's price and puts the new submarine into storage, not into a slot.
        /// It raises no events; BuyAndEquipSubmarine raises them after equipping. An unknown id
        /// throws before any money is spent.
        /// </summary>
        [SharedCommand("Купить подлодку по id дефа подлодки со страницы Submarines")]
        internal int BuySubmarine(string submarineDefId)
        {
            var submarineDef = _submarinesDefsDict[submarineDefId];
            var priceDef = _pricesDefsDict[submarineDef.PriceId];

            _moneyModule.Spend(priceDef);

            var serialId = _storageModule.AllocateSerialId();
            var submarine = new S.SubmarineItem
            {
                SerialId = serialId,
                ItemId = submarineDefId,
                ItemClass = ItemClass.Submarine
            };
            
            _storageModule.AddItem(submarine);
            return serialId;
        }

        /// <summary>
        /// Grants without charging. It fills the first empty slot, or else appends a new slot while
        /// slot defs allow, or else returns 0. Quest and client events are raised only when the
        /// submarine was placed.
        /// </summary>
        internal int GiveSubmarine(string submarineDefId)
        {
            var serialId = _storageModule.AllocateSerialId();

            var submarine = new S.SubmarineItem
            {
                SerialId = serialId,
                ItemId = submarineDefId,
                ItemClass = ItemClass.Submarine
            };

            var emptySlot = GetEmptySlot();

            if (emptySlot < 0) // если нет пустого слота
            {
                if (!SlotAvailableToBuy())  // и нет свободных слотов
                {
                    return 0; // то некуда выдать награду
                }

                State.Slots.Add(submarine); // иначе, добавляем подлодку в новый слот
                OnBuyNextSlot.Schedule(); // назначаем событие открытия слота
                emptySlot = SlotsCount - 1; // Номер нового слота
            }
            else // иначе, если есть доступный пустой слот
            {
                State.Slots[emptySlot] = submarine; // то выдаем в этот слот награду
            }

            if (OnBuySubmarineInternal != null)
            {
                OnBuySubmarineInternal.Invoke(submarine.ItemId);
            }

            OnBuySubmarine.Schedule(submarine.SerialId, emptySlot); // назначаем событие покупки подлодки

            return submarine.SerialId;
        }

        /// <summary>
        /// Takes the submarine out of storage if it is there, otherwise out of whichever slot holds
        /// it. It then moves the target slot's occupant to storage and places the submarine. Moving
        /// a submarine to the index it already holds works because the source slot is cleared
        /// first. An unknown serial id leaves the target slot empty, with its former occupant in
        /// storage.
        /// </summary>
        [SharedCommand("Поставить подлодку с номером serialId со склада в слот с индексом slotIndex")]
        internal void EquipSubmarine(int serialId, int slotIndex)
        {            
            var submarine = _storageModule.GetItemBySerialId(serialId) as S.SubmarineItem;

            if (submarine != null)
            {
                _storageModule.RemoveItem(serialId);
            }
            else
            {
                submarine = GetItemBySerialId(serialId) as S.SubmarineItem;
                RemoveItemFromSlot(serialId);
            }

            // The index must be below the current slot count; slots are created only by buying,
            // giving or unlocking.
            if (State.Slots.Count > slotIndex)
            {
                var submarineInSlot = State.Slots[slotIndex];
                if (submarineInSlot != null)
                {
                    _storageModule.AddItem(submarineInSlot);
                }
                State.Slots[slotIndex] = submarine;
            }
            else
            {
                throw new ArgumentOutOfRangeException("Trying to place submarine in non-existing slot");
            }
        }

        /// <summary>
        /// Premium definitions are unlocked in the locker. For them a negative slotIndex means a
        /// new slot appended for free when one is left. With none left, the bought submarine stays
        /// in storage and no events fire.
        /// </summary>
        [SharedCommand("Купить подлодку по id дефа подлодки и вставить ее в слот slotIndex")]
        internal void BuyAndEquipSubmarine(string submarineDefId, int slotIndex)
        {            
            var serialId = BuySubmarine(submarineDefId);
            var def = GetSubmarineDef(submarineDefId);

            if (def.IsPremium)
            {
                _lockerModule.UnlockByPremium(submarineDefId);
                if (slotIndex < 0)
                {
                    var slotAvailable = SlotAvailableToBuy();
                    if (!slotAvailable)
                    {
                        return;
                    }
                    slotIndex = State.Slots.Count;
                    State.Slots.Add(null);
                    OnBuyNextSlot.Schedule();
                }
            }

            EquipSubmarine(serialId, slotIndex);

            // Fired only after EquipSubmarine returns, so quests count the purchase only once the
            // submarine is placed.
            OnBuySubmarineInternal.Invoke(submarineDefId);
            OnBuySubmarine.Schedule(serialId, slotIndex);
        }

        /// <summary>
        /// Only slotted submarines can become active; a serial id found only in storage, or
        /// nowhere, changes nothing.
        /// </summary>
        [SharedCommand("Выбрать одну из подлодок для боя. Подлодка должна быть в одном из слотов, а не на складе")]
        internal void SetActiveSubmarine(int serialId)
        {
            var activeSubmarineIndex = State.Slots.FindIndex(x => x != null && x.SerialId == serialId);

            if (activeSubmarineIndex < 0)
            {
                return;
            }
            State.ActiveSubmarineIndex = activeSubmarineIndex;
            OnChangeSelectedSubmarineIndex.Schedule(activeSubmarineIndex);
        }

        /// <summary>
        /// Looks in the slots first, then in storage. The active-slot check compares IndexOf, which
        /// is -1 for a storage copy, so only the active slotted one is refused. The refund and
        /// module return happen only when exactly one copy was removed from slots and storage
        /// together.
        /// </summary>
        [SharedCommand("Продать подлодку с заданным serialId. Можно продать как из слота, так и со склада. Нельзя продать активную подлодку из слота.")]
        internal void SaleSubmarine(int serialId)
        {
            var submarine = State.Slots.FirstOrDefault(x => x != null && x.SerialId == serialId);

             if (submarine == null)
             {
                 submarine = _storageModule.GetItemBySerialId(serialId) as S.SubmarineItem;
             }

             if (State.Slots.IndexOf(submarine) == State.ActiveSubmarineIndex)
             {
                 return;
             }

            var submarineDef = _submarinesDefsDict[submarine.ItemId];
            int submarineCount = 0;

            for (var i = 0; i < State.Slots.Count; i++)
            {
                if (State.Slots[i] == null)
                {
                    continue;
                }

                if (State.Slots[i].SerialId == submarine.SerialId)
                {
                    State.Slots[i] = null;
                    ++submarineCount;
                }
            }
            submarineCount += _storageModule.RemoveItem(submarine.SerialId);
            if (submarineCount != 1)
            {
                return;
            }

            var priceDef = _pricesDefsDict[submarineDef.PriceId];

            // Installed modules go back to storage before the price is repaid.
            if (submarine.Modules != null)
            {
                var modules = submarine.Modules;

                if (modules.Length > 0)
                {
                    for (int i = 0; i < modules.Length; i++)
                    {
                        var module = modules[i];
                        _storageModule.AddItem(module);
                    }
                }
            }

            _moneyModule.Repayment(priceDef);
            OnSaleSubmarine.Schedule();
        }

        /// <summary>
        /// Makes the first occupied slot active; with all slots empty nothing changes.
        /// </summary>
        internal void SetFreeActiveSubmarine()
        {
            foreach (var slot in State.Slots)
            {
                if (slot != null)
                {
                    SetActiveSubmarine(slot.SerialId);
                    break;
                }
            }
        }

        /// <summary>
        /// Appends one empty slot without payment; GiveSlotsOnLevelUp checks the unlock level
        /// before calling it.
        /// </summary>
        internal void TryToGiveSlotForLevel(int level)
        {
            var slotDef = GetNextSlot();
            State.Slots.Add(null);

            OnBuyNextSlot.Schedule();
        }

        /// <summary>
        /// Charges the price of the slot def at position Slots.Count, then appends an empty slot.
        /// </summary>
        [SharedCommand("Покупка следующего свободного слота")]
        internal void BuyNextSlot()
        {
            var slotDef = GetNextSlot();
            var priceDef = _pricesDefsDict[slotDef.PriceId];
            _moneyModule.Spend(priceDef);
            State.Slots.Add(null);

            OnBuyNextSlot.Schedule();
        }

        /// <summary>
        /// Removes one fatigue level per pass while the time since LastFatigueLvlUpTimestamp covers
        /// that level's Time in seconds. It moves the timestamp forward by exactly that time, so
        /// leftover time carries over. Example: level 2 needs 60 s and level 1 needs 30 s, last
        /// change at T, now T+100 s; it reaches level 1 at T+60, then level 0 with the clean-battle
        /// count reset. At T+80 it would stop at level 1.
        /// </summary>
        [SharedCommand("Пересчитать уровень износа подлодки")]
        internal void RecalcFatigue(int slotIndex)
        {
            var activeSubmarine = State.Slots[slotIndex];

            var activeSubmarineDef = _submarinesDefsDict[activeSubmarine.ItemId];
            var repeat = false;

            do
            {
                repeat = false;
                if (activeSubmarine.FatigueLevel == 0)
                {
                    return;
                }
            
                var activeFatigueCoeffs =
                    _submarinesFatigueDefs.First(
                        a => a.SubmarineId == activeSubmarineDef.Id && a.FatigueLvl == activeSubmarine.FatigueLevel);

                var timeToDecrease = CommandTimestamp.Ticks - activeSubmarine.LastFatigueLvlUpTimestamp;

                var requiredTime = TimeSpan.FromSeconds(activeFatigueCoeffs.Time).Ticks;

                repeat = timeToDecrease >= requiredTime;

                if (!repeat)
                {
                    // In a do-while, continue jumps to the condition, which is false here, so the
                    // loop ends.
                    continue;
                }

                activeSubmarine.FatigueLevel--;
                if (activeSubmarine.FatigueLevel == 0)
                {
                    activeSubmarine.NoFatigueBattles = 0;
                }
                activeSubmarine.LastFatigueLvlUpTimestamp += requiredTime;
            }
            while (repeat);
        }

        /// <summary>
        /// Applies time-based recovery first so the new level builds on the current one. A clean
        /// submarine counts clean battles until NoFatigueBattles reaches Durability minus one; with
        /// Durability 3, the third battle raises fatigue to 1. Once fatigued, each battle adds a
        /// level, up to the highest level defined for that submarine, and restarts the recovery
        /// clock.
        /// </summary>
        [SharedCommand("Начиление износа активной лодке после боя")]
        internal void AddFatigue()
        {
            RecalcFatigue(State.ActiveSubmarineIndex);

            var activeSubmarine = State.Slots[State.ActiveSubmarineIndex];
            var activeSubmarineDef = _submarinesDefsDict[activeSubmarine.ItemId];
            var maxFatigue = GetMaxFatigue(activeSubmarine.ItemId);

            var fatigueIsDue = activeSubmarine.FatigueLevel > 0 || activeSubmarine.NoFatigueBattles >= activeSubmarineDef.Durability - 1;

            if (!fatigueIsDue)
            {
                activeSubmarine.NoFatigueBattles++;
                return;
            }

            activeSubmarine.NoFatigueBattles = 0;
            activeSubmarine.FatigueLevel = Math.Min(maxFatigue, activeSubmarine.FatigueLevel + 1);
            activeSubmarine.LastFatigueLvlUpTimestamp = CommandTimestamp.Ticks;
        }

        /// <summary>
        /// Highest FatigueLvl among the submarine's rows; Max throws InvalidOperationException when
        /// there are none.
        /// </summary>
        private int GetMaxFatigue(string submarineId)
        {
            return _submarinesFatigueDefs.Where(a => a.SubmarineId == submarineId).Max(a => a.FatigueLvl);
        }

        /// <summary>
        /// After recovery, a paid reset charges the price of every level from 1 to the current one
        /// at once, so level 3 spends three price ids. isFree skips the charge. Nothing happens at
        /// level 0.
        /// </summary>
        [SharedCommand("Снятие износа за деньги")]
        internal void ResetFatigue(int slotIndex, bool isFree)
        {
            RecalcFatigue(slotIndex);
            var activeSubmarine = State.Slots[slotIndex];

            if (activeSubmarine.FatigueLevel == 0)
            {
                return;
            }

            var defs = GetFatigueDefs(activeSubmarine);            

            if (!isFree)
            {
                var priceIds = defs.Select(a => a.PriceId).ToArray();
                _moneyModule.SpendByPriceIds(priceIds);
            }

            activeSubmarine.FatigueLevel = 0;
            activeSubmarine.NoFatigueBattles = 0;
        }

        public int GetFullRepairTime(int slotIndex)
        {
            var activeSubmarine = State.Slots[slotIndex];
            return GetFullRepairTime(activeSubmarine);
        }

        /// <summary>
        /// Seconds until full recovery from the stored level: the summed Time of levels 1 to
        /// current, minus the time since the last change. With 60 and 30 seconds and 20 seconds
        /// elapsed it returns 70. The stored level is not recalculated first, so the result can be
        /// negative.
        /// </summary>
        public int GetFullRepairTime(S.SubmarineItem submarine)
        {
            if (submarine.FatigueLevel == 0)
            {
                return 0;
            }

            var timeSum = GetFatigueDefs(submarine).Sum(a => a.Time);

            var timeSumSpan = new TimeSpan(0, 0, (int)timeSum);
            var alreadyCooldownSpan = new TimeSpan(submarine.LastFatigueLvlUpTimestamp - CommandTimestamp.Ticks);

            return (int)((alreadyCooldownSpan + timeSumSpan).TotalSeconds);
        }

        /// <summary>
        /// Works like GetFullRepairTime but counts only the current level's time.
        /// </summary>
        public int GetLevelRepairTime(S.SubmarineItem submarine)
        {
            if (submarine.FatigueLevel == 0)
            {
                return 0;
            }

            var time = GetFatigueDef(submarine.ItemId, submarine.FatigueLevel).Time;

            var timeSpan = new TimeSpan(0, 0, (int) time);
            var alreadyCooldownSpan = new TimeSpan(submarine.LastFatigueLvlUpTimestamp - CommandTimestamp.Ticks);

            return (int)((alreadyCooldownSpan + timeSpan).TotalSeconds);
        }

        [SharedCommand("Время снятия износа лодки за просмотр рекламы")]
        internal void SetAdsTimeStamp()
        {
            State.AdsFatigueTimestamp = CommandTimestamp.Ticks;
        }

        /// <summary>
        /// Cooldown from the FatigueAdsCooldownHours setting, default 24, minus the time since
        /// SetAdsTimeStamp. 24 hours with a view 10 hours ago gives 14 hours, and the result goes
        /// negative once the full period has passed.
        /// </summary>
        public TimeSpan GetAdsCooldown(DateTime now)
        {
            var maxCooldown = TimeSpan.FromHours(_settings.GetValue("FatigueAdsCooldownHours", 24));
            var lastAdsDate = GetLastAdsDate();       

            return maxCooldown - new TimeSpan(now.Ticks - lastAdsDate.Ticks);
        }

        private DateTime GetLastAdsDate()
        {
            return new DateTime(State.AdsFatigueTimestamp);
        }

        public float GetRewardCoeff(int slotIndex)
        {
            var activeSubmarine = State.Slots[slotIndex];
            return GetRewardCoeff(activeSubmarine);
        }

        /// <summary>
        /// Reward multiplier of the row matching the current fatigue level exactly, or 1 when there
        /// is none.
        /// </summary>
        public float GetRewardCoeff(S.SubmarineItem submarine)
        {
            float val = 1;
            var activeFatigueCoeffs = _submarinesFatigueDefs.FirstOrDefault(a => a.SubmarineId == submarine.ItemId && a.FatigueLvl == submarine.FatigueLevel);
            if (activeFatigueCoeffs != null)
            {
                val = activeFatigueCoeffs.Reward;
            }
            return val;
        }

        /// <summary>
        /// One entry per level from 1 to FatigueLevel, in order; an entry is null where a row is
        /// absent.
        /// </summary>
        public List<SubmarinesFatigueDef> GetFatigueDefs(S.SubmarineItem submarine)
        {
            var defs = new List<SubmarinesFatigueDef>();

            var id = submarine.ItemId;

            for (int i = 1; i <= submarine.FatigueLevel; i++)
            {
                var def = GetFatigueDef(id, i);
                defs.Add(def);
            }

            return defs;
        }

        public SubmarinesFatigueDef GetFatigueDef(string submarineId, int fatigueLvl)
        {
            return
                _submarinesFatigueDefs.FirstOrDefault(
                    a => a.FatigueLvl == fatigueLvl && a.SubmarineId == submarineId);
        }

        /// <summary>
        /// Slots can keep growing only while there are more slot defs than slots.
        /// </summary>
        [Description("Есть ли ещё хотя бы 1 слот доступный для покупки, или все куплены?")]
        public bool SlotAvailableToBuy()
        {
            return _slotsDefs.Count > State.Slots.Count;
        }

        [Description("Возвращает деф слота, который можно купить")]
        public SubmarineSlotDef GetNextSlot()
        {
            if (!SlotAvailableToBuy())
            {
                return null;
            }

            var slotIndex = State.Slots.Count;
            return _slotsDefs[slotIndex];
        }

        /// <summary>
        /// Each upgrade level is looked up as a string key, and the def's value minus 1 becomes
        /// that stat's bonus, so a Hull of 2 gives a Health bonus of 1. The sum of
        /// SubmarineStats(1), the upgrade bonuses and the perk buffs is then combined with the
        /// definition's base stats through SubmarineStats' operators.
        /// </summary>
        [Description("Вычисляет статы лодки (например ХП в зависимости от износа)")]
        public SubmarineStats GetStats(S.SubmarineItem submarineitem)
        {
            var submarineDef = _submarinesDefsDict[submarineitem.ItemId];
            var upgradeStats = new SubmarineStats(0);

            SubmarineUpgradesDef submarineUpgradesDef;

            if (_submarineUpgradesDefsDict.TryGetValue(submarineitem.HullLevel.ToString(), out submarineUpgradesDef))
            {
                upgradeStats.Health = submarineUpgradesDef.Hull - 1;
            }

            if (_submarineUpgradesDefsDict.TryGetValue(submarineitem.EngineLevel.ToString(), out submarineUpgradesDef))
            {
                upgradeStats.Speed = submarineUpgradesDef.Engine - 1;
            }

            if (_submarineUpgradesDefsDict.TryGetValue(submarineitem.MainWeaponLevel.ToString(), out submarineUpgradesDef))
            {
                upgradeStats.MainWeapon = submarineUpgradesDef.MainWeapon - 1;
            }

            if (_submarineUpgradesDefsDict.TryGetValue(submarineitem.SecondWeaponLevel.ToString(), out submarineUpgradesDef))
            {
                upgradeStats.SecondWeapon = submarineUpgradesDef.SecondWeapon - 1;
            }

            var basicStats = new SubmarineStats(submarineDef);
            var perksStats = _perksModule.GetPerksBuffs(submarineitem, 0);
            var coeffStats = new SubmarineStats(1) + upgradeStats + perksStats;
            return basicStats * coeffStats;
        }

        /// <summary>
        /// All upgrade levels at zero give 1; SubmarineQuests uses this for upgrade quests.
        /// </summary>
        public int SubmarineLevel(S.SubmarineItem item)
        {
            return item.EngineLevel + item.HullLevel + item.MainWeaponLevel + item.SecondWeaponLevel + 1;
        }

        /// <summary>
        /// Returns -1 when the submarine is not in a slot.
        /// </summary>
        public int GetSubmarineSlot(S.SubmarineItem submarine)
        {
            var slotIndex = State.Slots.FindIndex(x => x != null && x.SerialId == submarine.SerialId);
            return slotIndex;
        }

        public S.SubmarineItem GetSubmarine(int slotIndex)
        {
            var submarine = State.Slots[slotIndex];
            return submarine;
        }

        /// <summary>
        /// Slotted copies come first, then storage copies of the same definition.
        /// </summary>
        internal S.SubmarineItem[] GetSubmarinesById(string submarineId)
        {
            var submarines = new List<S.SubmarineItem>();

            var slotSubmarines = State.Slots.Where(a => a != null && a.ItemId == submarineId);
            submarines.AddRange(slotSubmarines);

            var storageSubmarines = _storageModule.GetItemsByClass(ItemClass.Submarine).Where(a => a.ItemId == submarineId).OfType<S.SubmarineItem>();
            submarines.AddRange(storageSubmarines);

            return submarines.ToArray();
        }

        public SubmarineDef GetSubmarineDef(string submarineId)
        {
            return _submarinesDefsDict[submarineId];
        }

        /// <summary>
        /// Checks slots first, then storage; returns null when neither has the serial id.
        /// </summary>
        internal S.SubmarineItem GetSubmarineBySerialId(int serialId)
        {
            var item = GetItemBySerialId(serialId) as S.SubmarineItem;
            if (item != null)
            {
                return item;
            }

            item = _storageModule.GetItemBySerialId(serialId) as S.SubmarineItem;
            return item;
        }

        /// <summary>
        /// Unlike GetRewardCoeff, takes the highest row at or below the current level, so an absent
        /// level falls back to the one beneath it.
        /// </summary>
        public SubmarinesFatigueDef GetFatigueCoeffs(int slot)
        {
            var activeSubmarine = State.Slots[slot];
            return _submarinesFatigueDefs.Where(a => a.SubmarineId == activeSubmarine.ItemId && a.FatigueLvl <= activeSubmarine.FatigueLevel).OrderByDescending(a => a.FatigueLvl).FirstOrDefault();
        }

        private S.Item GetItemBySerialId(int serialId)
        {
            return State.Slots.FirstOrDefault(x => x != null && x.SerialId == serialId);
        }

        /// <summary>
        /// Clears every slot holding the serial id and returns how many it cleared; the list length
        /// does not change.
        /// </summary>
        internal int RemoveItemFromSlot(int serialId)
        {
            var count = 0;
            for (int i = 0, len = State.Slots.Count; i < len; i++)
            {
                if (State.Slots[i] != null && State.Slots[i].SerialId == serialId)
                {
                    State.Slots[i] = null;
                    ++count;
                }
            }
            return count;
        }

        /// <summary>
        /// Moves to the next occupied slot after the active one, without wrapping; at the end
        /// nothing changes.
        /// </summary>
        [SharedCommand("Выбрать следующую подлодку как активную")]
        internal void NextSubmarine()
        {
            var nextSlot = GetNextLoadedSlot(State.ActiveSubmarineIndex);

            if (nextSlot < 0 || nextSlot >= State.Slots.Count)
            {
                return;
            }
            State.ActiveSubmarineIndex = nextSlot;
            OnChangeSelectedSubmarineIndex.Schedule(nextSlot);
        }

        /// <summary>
        /// Moves to the previous occupied slot; at the start nothing changes.
        /// </summary>
        [SharedCommand("Выбрать предыдущую подлодку как активную")]
        internal void PrevSubmarine()
        {
            var prevSlot = GetPrevLoadedSlot(State.ActiveSubmarineIndex);

            if (prevSlot < 0)
            {
                return;
            }
            State.ActiveSubmarineIndex = prevSlot;
            OnChangeSelectedSubmarineIndex.Schedule(prevSlot);
        }

        public S.SubmarineItem GetActiveSubmarine()
        {
            return CloneMessagePackObject(State.Slots[State.ActiveSubmarineIndex]);
        }
        /// <summary>
        /// Returns slotted submarines only; storage is not included.
        /// </summary>
        public List<S.SubmarineItem> GetAllSubmarines()
        {
            return State.Slots.Where(x => x != null).ToList();
        }
        public int ActiveSubmarineIndex => State.ActiveSubmarineIndex;

        public int SlotsCount => State.Slots.Count;

        public int GetNextLoadedSlot(int slotIndex)
        {
            for (var i = slotIndex + 1; i < State.Slots.Count; i++)
            {
                if (State.Slots[i] != null)
                {
                    return i;
                }
            }
            return -1;
        }

        public int GetPrevLoadedSlot(int slotIndex)
        {
            for (var i = slotIndex - 1; i >= 0; i--)
            {
                if (State.Slots[i] != null)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Returns the first slot holding null, or -1 when all are filled.
        /// </summary>
        public int GetEmptySlot()
        {
            for (var i = 0; i < State.Slots.Count; i++)
            {
                if (SlotIsEmpty(i))
                {
                    return i;
                }
            }
            return -1;
        }

        public bool SlotIsEmpty(int slotIndex) => State.Slots[slotIndex] == null;

        /// <summary>
        /// Looks only at slots; a copy in storage does not count.
        /// </summary>
        public bool HasSubmarine(string itemId)
        {
            return State.Slots.Find(x => x != null && x.ItemId == itemId) != null;
        }

        /// <summary>
        /// Highest Tier among definitions, or 0 when there are none.
        /// </summary>
        internal int MaxAcceptableTier()
        {
            var maxTier = 0;
            foreach (var submarine in _submarinesDefs)
            {
                maxTier = Math.Max(maxTier, submarine.Tier);
            }
            return maxTier;
        }
    }
}

namespace S
{
    /// <summary>
    /// Payloads for the commands above, one per SharedCommand, with MessagePack keys from 1 in
    /// parameter order; commands without parameters get empty classes.
    /// </summary>
    [MessagePack.MessagePackObject(false)]
    public class SubmarinesModule_ClaimSubmarineDailyBonus
    {
        [MessagePack.Key(1)] public int serialId { get; set; }
    }
    [MessagePack.MessagePackObject(false)]
    public class SubmarinesModule_BuySubmarine
    {
        [MessagePack.Key(1)] public string submarineDefId { get; set; }
    }
    [MessagePack.MessagePackObject(false)]
    public class SubmarinesModule_EquipSubmarine
    {
        [MessagePack.Key(1)] public int serialId { get; set; }
        [MessagePack.Key(2)] public int slotIndex { get; set; }
    }
    [MessagePack.MessagePackObject(false)]
    public class SubmarinesModule_BuyAndEquipSubmarine
    {
        [MessagePack.Key(1)] public string submarineDefId { get; set; }
        [MessagePack.Key(2)] public int slotIndex { get; set; }
    }
    [MessagePack.MessagePackObject(false)]
    public class SubmarinesModule_SetActiveSubmarine
    {
        [MessagePack.Key(1)] public int serialId { get; set; }
    }
    [MessagePack.MessagePackObject(false)]
    public class SubmarinesModule_SaleSubmarine
    {
        [MessagePack.Key(1)] public int serialId { get; set; }
    }
    [MessagePack.MessagePackObject(false)]
    public class SubmarinesModule_BuyNextSlot
    {
    }
    [MessagePack.MessagePackObject(false)]
    public class SubmarinesModule_RecalcFatigue
    {
        [MessagePack.Key(1)] public int slotIndex { get; set; }
    }
    [MessagePack.MessagePackObject(false)]
    public class SubmarinesModule_AddFatigue
    {
    }
    [MessagePack.MessagePackObject(false)]
    public class SubmarinesModule_ResetFatigue
    {
        [MessagePack.Key(1)] public int slotIndex { get; set; }
        [MessagePack.Key(2)] public bool isFree { get; set; }
    }
    [MessagePack.MessagePackObject(false)]
    public class SubmarinesModule_SetAdsTimeStamp
    {
    }
    [MessagePack.MessagePackObject(false)]
    public class SubmarinesModule_NextSubmarine
    {
    }
    [MessagePack.MessagePackObject(false)]
    public class SubmarinesModule_PrevSubmarine
    {
    }
}
