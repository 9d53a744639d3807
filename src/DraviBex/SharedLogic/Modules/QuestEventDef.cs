/*
 * A serializable definition row for a quest event. It is matched to a quest group by EventIndex
 * and to a pirate box chest by ChestId.
 */
using System;

namespace DraviBex.SharedLogic.Modules
{
    [Serializable]
    public class QuestEventDef
    {
        public String Id;
        public QuestEventType QuestEventType;
        public int EventIndex;
        public string ChestId;
        public int DurationSeconds;
        public string Name;
        public string Icon;
        public string Description;
    }
}
