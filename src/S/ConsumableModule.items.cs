/*
 * The item type for modules held in storage and aboard submarines. Its ItemId keys the definition
 * dictionary.
 */
using MessagePack;
using S;

namespace S
{
    [MessagePackObject(false)]
    public class ConsumableModuleItem : Item
    {
    }
}
