namespace S
{
    using MessagePack;
    [MessagePackObject]
    public class PlanetCommanderStateLogic_SetState
      {
        [Key((int) 1)]
        public S.LegacyUserProfile newState{ get; set; }
        
    }
}
