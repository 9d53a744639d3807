/*
 * Keeps per-currency balances in MoneyModuleState.Amounts and reports every change through
 * scheduled events. Add and Spend are the only methods that write a balance. SpendByPriceIds,
 * Repayment and BuyMoneyPacket translate price rows or bank cards into calls to those two.
 * GetAmount reads a missing currency as zero and EnoughMoney compares against it, while Spend
 * itself performs no balance check. Price rows arrive injected both as a list and as a
 * string-keyed dictionary, and SpendByPriceIds reads the dictionary.
 */
using DraviBex.ConcreteSharedLogic.Modules;
using DraviBex.Serialization;
using DraviBex.SharedLogicBase;
using S;
using System;
using System.Collections.Generic;
using System.Linq;
using static DraviBex.SharedLogicBase.LordaraMathf;

namespace DraviBex.SharedLogic.Modules
{
    public class MoneyModule : SharedLogicModule<MoneyModuleState>
    {
        /// <summary>
        /// Share of a price returned by Repayment: a price of 250 gives back RoundToInt(25.0) = 25.
        /// </summary>
        private const float RepaymentRate = 0.1f;

        [UnityDI.Dependency]
        private SubmarineSettingsModule _settingsModule;

        [GooglePageRef("BankCardsDefs")]
        [UnityDI.Dependency] protected List<BankCardsDef> _bankCards;

        [GooglePageRef("Prices")]
        [UnityDI.Dependency] protected List<PriceDef> _prices;
        [UnityDI.Dependency] private Dictionary<string, PriceDef> _pricesDict;

        /// <summary>
        /// Arguments are currency, credited amount, source and sourceId, as Add passes them.
        /// </summary>
        public ScheduledAction<MoneyType, int, string, string> OnMoneyEarned;
        public ScheduledAction<MoneyType, int, string> OnMoneySpent;
        public ScheduledAction<int, string, string> OnRealMoneySpent;
        public ScheduledAction<int, string, string> OnInGameMoneySpent;
        /// <summary>
        /// Carries the new balance, not the delta.
        /// </summary>
        public ScheduledAction<MoneyType, int> OnChangeAmount;
        public ScheduledAction<MoneyType, int> NotEnoughMoney;
        public ScheduledAction<MoneyType, int> OnBuyMoneyPackage;

        public MoneyModule()
        {
            OnMoneyEarned = new ScheduledAction<MoneyType, int, string, string>(ScheduledActionCaller);
            OnMoneySpent = new ScheduledAction<MoneyType, int, string>(ScheduledActionCaller);
            OnRealMoneySpent = new ScheduledAction<int, string, string>(ScheduledActionCaller);
            OnInGameMoneySpent = new ScheduledAction<int, string, string>(ScheduledActionCaller);
            OnChangeAmount = new ScheduledAction<MoneyType, int>(ScheduledActionCaller);
            NotEnoughMoney = new ScheduledAction<MoneyType, int>(ScheduledActionCaller);
            OnBuyMoneyPackage = new ScheduledAction<MoneyType, int>(ScheduledActionCaller);
        }

        internal void SpendByPriceIds(params string[] priceIds)
        {
            // Sums amounts per currency so each currency is charged once. Example: ids priced 100
            // and 50 in-game plus 5 real produce Spend(Ingame, 150) and Spend(Real, 5).
            var prices = new Dictionary<MoneyType, int>();
            foreach (var id in priceIds)
            {
                // An id missing from _pricesDict throws KeyNotFoundException. A repeated id is
                // counted each time it appears.
                var priceMoneyDef = _pricesDict[id];
                if (!prices.ContainsKey(priceMoneyDef.CurrencyType))
                {
                    prices[priceMoneyDef.CurrencyType] = priceMoneyDef.CurrencyAmount;
                }
                else
                {
                    prices[priceMoneyDef.CurrencyType] += priceMoneyDef.CurrencyAmount;
                }
            }

            foreach (var currencyTotal in prices)
            {
                // Every total gets target "Fatigue" and an empty targetId, ignoring the rows' own
                // TargetType.
                Spend(currencyTotal.Key, currencyTotal.Value, "Fatigue", string.Empty);
            }
        }

        internal void Spend(MoneyType currencyType, int amount, string target, string targetId)
        {
            // Subtracts without consulting EnoughMoney.
            State.Amounts[currencyType] -= amount;
            OnChangeAmount.Schedule(currencyType, State.Amounts[currencyType]);
            OnMoneySpent.Schedule(currencyType, amount, target);
            // Only in-game and real currencies get a type-specific event; Keys and other types get
            // just the two generic events.
            switch (currencyType)
            {
                case MoneyType.MoneyTypeIngame:
                    OnInGameMoneySpent.Schedule(amount, target, targetId);
                    break;
                case MoneyType.MoneyTypeReal:
                    OnRealMoneySpent.Schedule(amount, target, targetId);
                    break;
            }
        }

        internal void Spend(PriceDef price)
        {
            // Passes the price's TargetType as target and its Id as targetId.
            Spend(price.CurrencyType, price.CurrencyAmount, price.TargetType, price.Id);
        }

        internal void Repayment(PriceDef price)
        {
            Add(price.CurrencyType,
                RoundToInt(price.CurrencyAmount * RepaymentRate), "SubmarineSale", price.Id);
        }

        public float GetRepaymentRate()
        {
            return RepaymentRate;
        }

        public bool EnoughMoney(PriceDef price)
        {
            return EnoughMoney(price.CurrencyType, price.CurrencyAmount);
        }

        public bool EnoughMoney(MoneyType type, int amount)
        {
            return GetAmount(type) >= amount;
        }

        internal void Add(MoneyType currencyType, int amount, string source, string sourceId)
        {
            // The first credit of a currency creates its entry, so later Spend and GetAmount calls
            // see it.
            if (State.Amounts.ContainsKey(currencyType))
            {
                State.Amounts[currencyType] += amount;
            }
            else
            {
                State.Amounts[currencyType] = amount;
            }

            // The change event carries the new total, and the earned event carries the credited
            // amount.
            OnChangeAmount.Schedule(currencyType, State.Amounts[currencyType]);
            OnMoneyEarned.Schedule(currencyType, amount, source, sourceId);
        }

        public int GetIngamePrice(PriceDef price)
        {
            switch (price.CurrencyType)
            {
                case MoneyType.MoneyTypeIngame:
                    return price.CurrencyAmount;
                case MoneyType.MoneyTypeReal:
                    // The (int) cast drops the fraction, so 3 real at a rate of 12.5 gives 37.
                    // Currency types without a case throw.
                    return (int) (price.CurrencyAmount * _settingsModule.HardToSoftMoney);
                case MoneyType.MoneyTypeKeys:
                    return (int) (price.CurrencyAmount * _settingsModule.KeysToSoftMoney);
                default:
                    throw new NotImplementedException(price.CurrencyType.ToString());
            }
        }

        public int GetAmount(MoneyType currencyType)
        {
            // A missing currency reads as 0, so EnoughMoney(type, 0) is true even before any Add.
            if (!State.Amounts.ContainsKey(currencyType))
                return 0;
            
            return State.Amounts[currencyType];
        }
        
        [SharedCommand]
        internal void BuyMoneyPacket(string packetId)
        {
            // For an unknown packetId, FirstOrDefault returns null and the next line throws, so
            // nothing is credited.
            var bankCardsDef = _bankCards.FirstOrDefault(x => x.Id == packetId);
            // Credits the card's Amount with source "Iap"; Price is not read here.
            Add(bankCardsDef.MoneyType, bankCardsDef.Amount, "Iap", packetId);
            OnBuyMoneyPackage.Schedule(bankCardsDef.MoneyType, bankCardsDef.Amount);
        }
    }
}
