/*
 * MessagePack tutorial types: ConcreteTutorialState stores a string Id, and three argument
 * messages each carry one value for step, chapter, or the first-after-battle flag.
 */
using MessagePack;
using DraviBex.Serialization;
using UnityDI;
using DraviBex.SharedLogicBase;

namespace S
{
    [MessagePackObject(false)]
    public class ConcreteTutorialState
    {
        /// <summary>
        /// Uses key 0, while the message classes start at key 1.
        /// </summary>
        [Key(0)]
        public string  Id;
    }

    [MessagePack.MessagePackObjectAttribute(false)]
    public class TutorialModule_SetStep
    {
        [MessagePack.Key(1)]
        public int stepId { get; set; }
    }

    [MessagePack.MessagePackObjectAttribute(false)]
    public class TutorialModule_SetChapter
    {
        [MessagePack.Key(1)]
        public int chapterId { get; set; }
    }

    [MessagePack.MessagePackObjectAttribute(false)]
    public class TutorialModule_SetIsFirstAfterBattleTutorial
    {
        [MessagePack.Key(1)]
        public bool value { get; set; }
    }
}
