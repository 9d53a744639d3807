/*
 * Two MessagePack payload classes, for completing and for resetting a tutorial, each carry one
 * tutorial type string.
 */
using MessagePack;

namespace S
{
    [MessagePackObject(false)] 
    public class TutorialModule_CompleteTutorialByIdSL
    {
        /// <summary>
        /// Integer key 1 sets the serialized position, so both sides must keep the same key.
        /// </summary>
        [Key(1)]
        public string tutorialType { get; set; }
    }

    [MessagePackObject(false)] 
    public class TutorialModule_ResetTutorialByIdSL
    {
        [Key(1)]
        public string tutorialType { get; set; }
    }
}
