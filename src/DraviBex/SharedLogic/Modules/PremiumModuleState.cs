/*
 * Premium period bounds as DateTime ticks; the default expiry of 0 keeps premium inactive.
 */
using MessagePack;

namespace DraviBex.SharedLogic.Modules
{
    [MessagePackObject]
    public class PremiumModuleState
    {
        [Key(0)]
        public long PremiumExpireTimestamp;
        
        [Key(1)]
        public long PremiumStartTimestamp;
    }
}
