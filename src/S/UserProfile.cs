using System.Collections.Generic;
using MessagePack;

namespace S
{
    /// <summary>
    /// The saved player: the version of its upgrade steps, the player id, and each module's state as
    /// MessagePack bytes under the module's type name.
    /// </summary>
    [MessagePackObject]
    public class UserProfile
    {
        [Key(0)]
        public int Version;

        [Key(1)]
        public string PlayerId;

        [Key(2)]
        public Dictionary<string, byte[]> ModuleStates = new Dictionary<string, byte[]>();
    }

    /// <summary>
    /// One command as it travels and is stored: the CRC-32 id of the command type's name, the
    /// command's MessagePack bytes and the time it was made, in ticks.
    /// </summary>
    [MessagePackObject]
    public class CommandContainer
    {
        [Key(0)]
        public int CommandId;

        [Key(1)]
        public byte[] CommandData;

        [Key(2)]
        public long Timestamp;
    }

    /// <summary>
    /// Definitions pages as loaded: PageName[i] names the page whose rows Json[i] holds as a JSON
    /// array.
    /// </summary>
    [MessagePackObject]
    public class DefsData
    {
        [Key(0)]
        public List<string> PageName = new List<string>();

        [Key(1)]
        public List<string> Json = new List<string>();
    }
}
