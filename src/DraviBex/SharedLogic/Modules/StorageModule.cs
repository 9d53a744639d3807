/*
 * Keeps the player's stored items in module state. Items can be added, replaced or removed,
 * counted or filtered by class and id, and looked up by serial number. Serial numbers come from a
 * counter in state. Adds and removals schedule OnItemAdded and OnItemRemoved, so listeners run
 * through ScheduledActionCaller rather than inline.
 */
using MessagePack;
using DraviBex.SharedLogic.Modules;
using DraviBex.SharedLogicBase;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityDI;

namespace DraviBex.SharedLogic.Modules
{
    public class StorageModule : SharedLogicModule<StorageModuleState>
    {
        public StorageModule() :
            base()
        {
            // Both scheduled actions are created here so they are never null once the module
            // exists.
            OnItemAdded = new ScheduledAction<S.Item>(this.ScheduledActionCaller);
            OnItemRemoved = new ScheduledAction(this.ScheduledActionCaller);
        }

        public override int MakeDefaultStatePriority
        { get { return 300; } }

        [SharedCommand("тест")]
        internal int RemoveItem(int serialId)
        {
            // Removes every item with this serial id and returns how many were removed, which is 0
            // when none match. OnItemRemoved is scheduled whether or not anything matched.
            var removed = State.Items.RemoveAll(x => x.SerialId == serialId);
            OnItemRemoved.Schedule();
            return removed;
        }

        internal bool RemoveItem(string itemId)
        {
            // Unlike the serial-id overload, this removes only the first item with the given
            // ItemId. It schedules OnItemRemoved only when an item was actually removed.
            var idx = State.Items.FindIndex(x => x.ItemId == itemId);
            if (idx != -1)
            {
                State.Items.RemoveAt(idx);
                OnItemRemoved.Schedule();
                return true;
            }
            return false;
        }

        [Description("Получение копии списка всех предметов, лежащих на складе")]
        public List<S.Item> Items { get { return this.CloneMessagePackObject(State.Items); } }

        public int CountByClass(ItemClass klass)
        {
            return State.Items.Count(a => a.ItemClass == klass);
        }

        public int CountItemsById(string itemId)
        {
            return State.Items.Count(a => a.ItemId == itemId);
        }

        internal void AddItem(S.Item item)
        {
            State.Items.Add(item);
            OnItemAdded.Schedule(item);
        }

        internal S.Item[] GetItemsByClass(ItemClass itemClass)
        {
            return State.Items.Where(a => a.ItemClass == itemClass).ToArray();
        }

        internal S.Item GetItemBySerialId(int serialId)
        {
            return State.Items.FirstOrDefault(x => x.SerialId == serialId);
        }

        internal void ReplaceItemState(S.Item item)
        {
            // Precondition: an item with this SerialId must already be stored. Otherwise FindIndex
            // yields -1 and the indexer throws.
            var idx = State.Items.FindIndex(x => x.SerialId == item.SerialId);
            State.Items[idx] = item;
        }

        internal int AllocateSerialId()
        {
            // Uses a pre-increment, so a counter at 0 returns 1 and keeps 1. Each call returns a
            // value one higher than the last.
            return ++State.SerialId;
        }

        public ScheduledAction<S.Item> OnItemAdded;
        public ScheduledAction OnItemRemoved;
    }
}
