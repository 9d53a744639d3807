namespace SharedLogicBase.Sources
{
    /// <summary>
    /// A game's tuning tables; OnAfterDeserialize rebuilds their lookups once the pages are loaded.
    /// </summary>
    public interface IGameDefinitions
    {
        void OnAfterDeserialize();
    }
}
