/*
 * Records the player's answer to a rate-the-game prompt and decides when to show it again. The two
 * command methods write a status, plus the match count when the prompt is deferred.
 * IsOfferToRateGame reads that status together with the caller's match count and win streak.
 */
using MessagePack;
using DraviBex.Serialization;
using DraviBex.SharedLogicBase;

namespace S
{
    [MessagePackObject(false)]
    public class RateGameModule_RateGameLater
    {
        [Key(1)]
        public int totalMatches { get; set; }
    }


   
    [MessagePackObject(false)]
    public class RateGameModule_NeverRateGame
	{
	}
}

namespace DraviBex.SharedLogic.Modules
{
    [MessagePackObject(false)]
    public class RateGameState
    {
        [Key(0)]
        public int RateGameStatus;
        [Key(1)]
        public int MatchesPlayedWhenDeferred;
    }

    public class RateGameModule : SharedLogicModule<RateGameState>
    {
        /// <summary>
        /// This private enum shadows the state class name inside the module. Its values 0, 1 and 2
        /// are stored as ints, so a zeroed state reads as Idle.
        /// </summary>
        private enum RateGameState
        {
            Idle,
            ShowLater,
            NeverShowOffer,
        }

        [SharedCommand]
        internal void RateGameLater(int totalMatches)
        {
            State.RateGameStatus = (int)RateGameState.ShowLater;
            State.MatchesPlayedWhenDeferred = totalMatches;
        }

        [SharedCommand]
        internal void NeverRateGame()
        {
            State.RateGameStatus = (int)RateGameState.NeverShowOffer;
        }

        /// <summary>
        /// For example, deferring at 12 matches gives no offer until 22 matches, and then only with
        /// a win streak of at least 2.
        /// </summary>
        public bool IsOfferToRateGame(int totalMatches, int currentWinStreak)
        {
            if(State.RateGameStatus == (int)RateGameState.NeverShowOffer)
            {
                return false;
            }
                
            // Below 5 matches no offer is made, whatever the status.
            if(totalMatches < 5)
            {
                return false;
            }

            if(State.RateGameStatus == (int)RateGameState.Idle)
            {
                // Before any answer, a single win is enough.
                return currentWinStreak >= 1;
            }

            if(State.RateGameStatus == (int)RateGameState.ShowLater)
            {
                if(totalMatches - State.MatchesPlayedWhenDeferred < 10)
                {
                    return false;
                }
                // After a deferral the bar is stricter. A streak of 1 returns false here, while in
                // Idle it would return true.
                if(currentWinStreak > 1)
                {
                    return true;
                }
                return false;
            }

            return false;
        }
    }
}
