/*
 * Declares the enums that the modules share. Members have no explicit values, so each one is
 * numbered from 0 in declared order.
 */
namespace DraviBex.SharedLogic.Modules
{
    public enum SubmarineFaction
    {
        None,
        East,
        West,
    }

    public enum SubmarineType
    {
        None,
        Light,
        Heavy,
    }

    public enum ConsumableModuleType
    {
        Active,
        Passive,
        Torpedo,
        Emblem,
    }

    /// <summary>
    /// Compared by its number with the Rarity of reward rows.
    /// </summary>
    public enum ConsumableModuleRarity
    {
        /// <summary>
        /// Common is 0, Rare 1, Epic 2 and Legendary 3, so reordering these changes which reward
        /// rows match.
        /// </summary>
        Common,
        Rare,
        Epic,
        Legendary,
    }

    public enum ModuleSlotType
    {
        ConsumableSlot,
        EmblemSlot,
        TorpedoSlot,
    }

    public enum LockerType
    {
        Level,
        Submarine,
    }

    public enum OfferType
    {
        /// <summary>
        /// OfferDef.OfferType is read from these names when the definitions are parsed, so renaming
        /// a member breaks rows that use the old name.
        /// </summary>
        Starter,
        Regular,
        West,
        East,
        Advanced,
        Ultimate,
        Blueprint,
        Experience,
        Roulette,
        Trophy,
        Boat,
    }

    public enum QuestEventType
    {
        None,
        Weekly,
    }

    public enum ItemClass
    {
        Submarine,
        SubmarineBlueprint,
        ConsumableModule,
    }

    /// <summary>
    /// Stored in BattleResult.GameMode by its number.
    /// </summary>
    public enum GameMode
    {
        /// <summary>
        /// Classic is stored as 0 and Survive as 1.
        /// </summary>
        Classic,
        Survive,
    }

    public enum MatchResult
    {
        /// <summary>
        /// None is 0, the value an unset field holds.
        /// </summary>
        None,
        Win,
        Lose,
        Draw,
    }
}
