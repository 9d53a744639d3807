using MessagePack;
using DraviBex.SharedLogicBase;
using S;

namespace S
{
    // Events
    [MessagePackObject(false)]
    public class SubmarineQuestEvents_EventRewardClaimed
    {
    }
}
