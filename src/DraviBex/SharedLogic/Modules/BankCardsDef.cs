/*
 * One bank card row; MoneyModule.BuyMoneyPacket finds it by Id and credits its Amount in its
 * MoneyType.
 */
using System;
using S;

namespace DraviBex.SharedLogic.Modules
{
    [Serializable]
    public class BankCardsDef
    {
        public string Id;

        public MoneyType MoneyType;
        public int Amount;
        public double Price;
        public string Name;

        public string Icon;
    }
}
