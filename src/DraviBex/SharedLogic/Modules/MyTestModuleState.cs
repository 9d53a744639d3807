/*
 * MessagePack state holding two integers: Ingame at key 0 and Real at key 1.
 */
using MessagePack;

namespace DraviBex.SharedLogic.Modules
{
    [MessagePackObject]
    public class MyTestModuleState
    {
        [Key(0)]
        public int Ingame { get; set; }

        [Key(1)]
        public int Real { get; set; }
    }
}
