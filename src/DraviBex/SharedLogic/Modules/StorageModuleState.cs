using System.Collections.Generic;
using MessagePack;

namespace DraviBex.SharedLogic.Modules
{
    /// <summary>
    /// The items in storage, and the last serial id given to an item.
    /// </summary>
    [MessagePackObject]
    public class StorageModuleState
    {
        [Key(0)]
        public List<S.Item> Items = new List<S.Item>();

        [Key(1)]
        public int SerialId;
    }
}
