/*
 * Keeps the player's name, time zone, first-login time and a random secret. The time zone,
 * first-login time and secret are each written once, guarded by -100, 0 and null respectively. A
 * name the player sets blocks later social-network names until ResetUserSocialName clears the
 * flag.
 */
using System;
using DraviBex.SharedLogicBase;
using UnityDI;

namespace DraviBex.SharedLogic.Modules
{
    public class PlayerIdentity : SharedLogicModule<PlayerIdentityState>
    {
        public ScheduledAction<string> OnPlayerNameChanged;
        
        public PlayerIdentity()
        {
            OnPlayerNameChanged = ScheduledActionCaller;
        }

        /// <summary>
        /// Tick 0 means not yet set and reads as DateTime.MinValue.
        /// </summary>
        public new DateTime FirstLoginTimestamp => new DateTime(State.FirstLoginTimestamp);
        public int TimeZone => State.TimeZone;
        public byte[] Secret => State.Secret;
        
        [Dependency] private RandomModule _randomModule;
        
        public override void MakeDefaultState(){
            base.MakeDefaultState();
            // Yields names such as Player4821.
            State.PlayerName = "Player" + _randomModule.RandomInt(1000, 9999);
            State.TimeZone = -100;
            GenerateSecret();
        }

        [SharedCommand]
        internal void GenerateSecret()
        {
            if (State.Secret != null) return;
            State.Secret = new byte[16];
            _randomModule.RandomBytes(State.Secret);
        }

        [SharedCommand]
        internal void SetFirstLoginTime()
        {
            if (State.FirstLoginTimestamp != 0) return;
            State.FirstLoginTimestamp = CommandTimestamp.Ticks;
        }

        [SharedCommand]
        internal void SetTimeZone(int timezone)
        {
            // -100 marks an unset zone, so SetTimeZone(3) followed by SetTimeZone(5) keeps 3.
            if (State.TimeZone == -100)
            {
                State.TimeZone = timezone;
            }
        }

        [SharedCommand]
        internal void SetPlayerName(string name)
        {
            State.PlayerName = name;
            State.IsNameOverridenByPlayer = true;
            OnPlayerNameChanged.Schedule(name);
        }

        [SharedCommand]
        internal void SetSocialNetworkNameSL(string name)
        {
            // Ignored while the player's own name stands, and then no event fires.
            if (State.IsNameOverridenByPlayer) return;
            
            State.PlayerName = name;
            OnPlayerNameChanged.Schedule(name);
        }

        [SharedCommand]
        internal void ResetUserSocialName(string name)
        {
            State.IsNameOverridenByPlayer = false;
            // Clearing the flag first means the social name is always applied and announced.
            SetSocialNetworkNameSL(name);
        }

        public bool NameFromSocialAllowed => !State.IsNameOverridenByPlayer;
        public string PlayerName => State.PlayerName;
    }
}
