using System;

namespace DraviBex.SharedLogic
{
    /// <summary>
    /// The tables that the premium shop's test scene holds; all of Definitions, lookups included.
    /// </summary>
    [Serializable]
    public class PremiumShopTestDefinitions : Definitions
    {
    }
}
