/*
 * SetState stores the given LegacyUserProfile as module state; GetState returns State passed
 * through CloneMessagePackObject instead of the field itself.
 */
using MessagePack;
using DraviBex.SharedLogicBase;

namespace S
{
    public class PlanetCommanderStateLogic : SharedLogicModule<LegacyUserProfile>
    {
        [SharedCommand]
        internal void SetState(LegacyUserProfile newState)
        {
            State = newState;
        }

        public LegacyUserProfile GetState()
        {
            return this.CloneMessagePackObject(State);
        }
    }
}
