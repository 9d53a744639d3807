/*
 * Serialized identity data: FirstLoginTimestamp holds ticks with 0 meaning unset, TimeZone uses
 * -100 for unset, and Secret holds 16 bytes once generated.
 */
using MessagePack;

namespace DraviBex.SharedLogic.Modules
{
    [MessagePackObject]
    public class PlayerIdentityState
    {
        [Key(0)] public string PlayerName;
        [Key(1)] public bool IsNameOverridenByPlayer;
        [Key(2)] public int TimeZone;
        [Key(3)] public long FirstLoginTimestamp;
        [Key(4)] public byte[] Secret;
    }
}
