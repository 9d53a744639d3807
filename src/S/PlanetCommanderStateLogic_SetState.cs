/*
 * Wraps one LegacyUserProfile at key 1, matching the single parameter of SetState.
 */
namespace S
{
    using MessagePack;
    [MessagePackObject]
    public class PlanetCommanderStateLogic_SetState
      {
        [Key(1)]
        public S.LegacyUserProfile newState{ get; set; }
        
    }
}
