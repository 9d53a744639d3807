/*
 * Applies promo codes. The state lists every code already used. UsePromo records a new code and
 * passes its function and parameter to GivePromoBonusToPlayer, which does nothing here and is left
 * to subclasses. A repeated code is ignored.
 */
using System.Collections.Generic;
using DraviBex.SharedLogicBase;
using MessagePack;

namespace DraviBex.SharedLogic.Modules
{
    [MessagePackObject]
    public class PromoModuleState
    {
        [Key(0)]
        public List<string> UsedPromocodes = new List<string>();
    }

    /// <summary>
    /// Promo codes: each code works once, handing its function and parameter to the game.
    /// </summary>
    public class PromoModule : SharedLogicModule<PromoModuleState>
    {
        [SharedCommand("Применить промокод")]
        internal void UsePromo(string promocode, string function, string parameter)
        {
            // Codes are compared exactly, with case mattering.
            if (State.UsedPromocodes.Contains(promocode))
            {
                return;
            }

            State.UsedPromocodes.Add(promocode);
            GivePromoBonusToPlayer(function, parameter);
        }

        /// <summary>
        /// Empty in this class, so a used code is recorded without giving anything unless a
        /// subclass overrides this.
        /// </summary>
        protected virtual void GivePromoBonusToPlayer(string function, string parameter)
        {
        }
    }
}

namespace S
{
    /// <summary>
    /// The argument object of UsePromo. Its property names match the parameter names, so a host
    /// line can pass them as JSON fields.
    /// </summary>
    [MessagePackObject(false)]
    public class PromoModule_UsePromo
    {
        [Key(1)]
        public string promocode { get; set; }

        [Key(2)]
        public string function { get; set; }

        [Key(3)]
        public string parameter { get; set; }
    }
}
