using DraviBex.SharedLogicBase;
using MessagePack;

namespace DraviBex.SharedLogic.Modules
{
    /// <summary>
    /// Times in ticks: the last ad watched for the roulette and the start of its season.
    /// </summary>
    [MessagePackObject]
    public class RouletteEventsState
    {
        [Key(0)]
        public long AdsTimestamp;

        [Key(1)]
        public long SeasonStartTimestamp;
    }

    public class RouletteEventsModule : SharedLogicModule<RouletteEventsState>
    {
        /// <summary>
        /// 0 until the first call.
        /// </summary>
        public long AdsTimestamp => State.AdsTimestamp;

        public long SeasonStartTimestamp => State.SeasonStartTimestamp;

        [SharedCommand("Время просмотра рекламы")]
        internal void SetAdsTimeStamp()
        {
            // Takes the command's time, which in Host is the line's given time when it has one.
            State.AdsTimestamp = CommandTimestamp.Ticks;
        }

        [SharedCommand("Начать сезон")]
        internal void StartSeason()
        {
            State.SeasonStartTimestamp = CommandTimestamp.Ticks;
        }
    }
}

namespace S
{
    [MessagePackObject(false)]
    public class RouletteEventsModule_SetAdsTimeStamp
    {
    }

    [MessagePackObject(false)]
    public class RouletteEventsModule_StartSeason
    {
    }
}
