/*
 * Serialized state for the consumable module, which keeps no fields of its own.
 */
using MessagePack;

namespace DraviBex.SharedLogic.Modules
{
    [MessagePackObject(false)]
    public class ConsumableModuleState
    {
    }
}
