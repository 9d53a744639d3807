/*
 * Price row: an amount of one MoneyType, with Id and TargetType strings.
 */
using System;
using S;

namespace DraviBex.SharedLogic.Modules
{
    [Serializable]
    public class PriceDef
    {
        public string Id;
        public MoneyType CurrencyType;
        public int CurrencyAmount;
        public string TargetType;
    }
}
