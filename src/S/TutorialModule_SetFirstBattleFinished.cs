/*
 * An empty MessagePack-serializable class with no keys, so its instances carry no data.
 */
using MessagePack;
using DraviBex.SharedLogicBase;


namespace S
{
    [MessagePackObject(false)]
    public class TutorialModule_SetFirstBattleFinished
    {

    }
}
