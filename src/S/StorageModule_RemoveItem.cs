/*
 * MessagePack arguments for StorageModule.RemoveItem, with serialId at key 1.
 */
using MessagePack;

namespace S
{
    [MessagePackObject(false)]
    public class StorageModule_RemoveItem
    {
        [Key(1)]
        public int serialId { get; set; }
    }
}
