/*
 * Field-less MessagePack object, so serialized instances hold no values.
 */
namespace S
{
    using MessagePack;
    [MessagePackObject]
    public class MyTestModuleLogic_IncrementMoney

    {
    }
}
