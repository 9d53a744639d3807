/*
 * Extends promo handling by running the base handler first. The "add_gold" function then credits
 * real currency by the parameter's integer value, and int.Parse throws when the parameter is not a
 * whole number.
 */
using DraviBex.SharedLogic.Modules;
using UnityDI;

namespace DraviBex.SharedLogic.Modules
{
    public class SubmarinePromoModule : PromoModule
    {
        [Dependency]
        private MoneyModule _moneyModule;

        protected override void GivePromoBonusToPlayer(string function, string parameter)

        {
            base.GivePromoBonusToPlayer(function, parameter);

            if (function == "add_gold")
            {
                _moneyModule.Add(S.MoneyType.MoneyTypeReal, int.Parse(parameter), "UNDEFINED", "Promo");
            }
        }
    }
}
