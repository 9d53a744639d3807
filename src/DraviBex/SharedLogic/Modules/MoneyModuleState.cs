/*
 * Stores an amount per S.MoneyType under MessagePack key 4; the dictionary starts empty, not null.
 */
using System.Collections.Generic;
using MessagePack;

namespace DraviBex.SharedLogic.Modules
{
    [MessagePackObject]
    public class MoneyModuleState
    {
        [Key(4)]
        public Dictionary<S.MoneyType, int> Amounts = new Dictionary<S.MoneyType, int>();
    }
}
