namespace S
{
    public enum MoneyType
    {
        MoneyTypeIngame,
        MoneyTypeReal,
        MoneyTypeKeys,
    }

    public enum EnergyType
    {
        Battle,
        Survival,
    }

    /// <summary>
    /// Blueprint and upgrade types; the names are parsed from reward rows, so they must not change.
    /// </summary>
    public enum SubmarineBlueprintType
    {
        None,
        Hull,
        Engine,
        MainWeapon,
        SecondWeapon,
    }

    public enum EloRatingGameResult
    {
        Lose,
        Draw,
        Win,
    }
}
