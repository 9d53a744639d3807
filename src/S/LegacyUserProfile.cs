using System.Collections.Generic;
using MessagePack;

namespace S
{
    /// <summary>
    /// The profile saved by the game's earlier version, kept whole as PlanetCommanderStateLogic's
    /// state.
    /// </summary>
    [MessagePackObject]
    public class LegacyUserProfile
    {
        [Key(0)]
        public Dictionary<string, string> Values = new Dictionary<string, string>();
    }
}
