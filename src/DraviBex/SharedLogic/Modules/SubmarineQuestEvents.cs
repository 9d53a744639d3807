/*
 * Tracks the weekly quest event. The week index is mapped onto a quest group, and the event is
 * complete once all Weekly quests of that group are done. Weeks whose completed event reward was
 * not claimed are recorded, and EventRewardClaimed sets the flag that stops further recording.
 */
using System;
using System.Collections.Generic;
using DraviBex.SharedLogic.Modules;
using DraviBex.SharedLogicBase;
using DraviBex.Serialization;
using S;
using System.Linq;
using UnityDI;

namespace DraviBex.SharedLogic.Modules
{
    public class SubmarineQuestEvents : QuestEventsModule
    {
        [GooglePageRef("QuestEvents")]
        [Dependency]
        protected List<QuestEventDef> _questEventDefs;
        
        [GooglePageRef("PirateBoxChests")]
        [Dependency]
        private List<PirateBoxChestDef> _pirateBoxChestDefs;

        [SharedCommand("Отметить что забрали награду за евент")]
        internal void EventRewardClaimed()
        {
            State.CliamReward = true;
        }
        
        internal override void CheckUnclamedReward(int weekIndex)
        {
            // A null list of unclaimed weeks is replaced with an empty array first, so the ToList
            // below never sees null.
            if(State.UnclamedEvent == null)
                State.UnclamedEvent = new int[] {};
            
            var list = State.UnclamedEvent.ToList();
            // A week is recorded only once, and only while the reward flag is unset and the
            // current group is complete.
            if (!State.CliamReward && IsComplitedEvent() && !list.Contains(weekIndex))
            {
                list.Add(weekIndex);
                State.UnclamedEvent = list.ToArray();
            }
        }

        public new int GetQuestGroupfromIndex()
        {
            // Wraps the week index around the group count. With WeekIndex 7 and MaxQuestGroupIndex
            // 2, the group is 7 % 3 = 1.
            return State.WeekIndex % (MaxQuestGroupIndex+1);
        }

        public bool IsCliamReward
        {
            get { return State.CliamReward;}
        }

        public string SavedEventId
        {
            // Precondition: a QuestEventDef must have EventIndex equal to the current group.
            // Otherwise Find returns null and reading Id throws.
            get { return _questEventDefs.Find(a=>a.EventIndex == GetQuestGroupfromIndex()).Id; }
        }
        
        public new bool IsComplitedEvent()
        {
            // With no Weekly quests in the group the count is 0, and 0 <= completed holds, so the
            // event counts as complete.
            return GetEventQuestCount() <= GetEventQuestCountComplited();
        }

        public PirateBoxChestDef GetEventBox(QuestEventDef def)
        {
            return _pirateBoxChestDefs.FirstOrDefault(a => a.Id == def.ChestId);
        }
        
        public new int GetEventQuestCount()
        {
            return _questDefs.FindAll(x=> x.QuestClass == "Weekly" && x.QuestGroupIndex == GetQuestGroupfromIndex()).ToList().Count;
        }
        
        public new int GetEventQuestCountComplited()
        {
            var completedQuestDefs = _questModule.ComplitedQuestByClass("Weekly");
            return completedQuestDefs.Where(x=>x.QuestGroupIndex == GetQuestGroupfromIndex()).ToList().Count;
        }
    }
}
