/*
 * Tracks a premium period as start and expiry ticks. Buying a pack either opens a new period at
 * the command time or extends an active one. The multiplier properties return the configured
 * premium values while the period is active, and 1 otherwise.
 */
using System;
using System.Collections.Generic;
using DraviBex.Serialization;
using DraviBex.SharedLogicBase;
using UnityDI;

namespace DraviBex.SharedLogic.Modules
{
    public class PremiumModule : SharedLogicModule<PremiumModuleState>
    {
        [GooglePageRef("Premium")]
        [Dependency] private List<PremiumPackDef> _premiumPacks;
        
        [Dependency] private Dictionary<string, PremiumPackDef> _premiumPackDefsDict;
        [Dependency] private SubmarineSettingsModule _settings;

        public ScheduledAction OnBuyPremium;

        public PremiumModule()
        {
            OnBuyPremium = ScheduledActionCaller;
        }

        internal void BuyPremiumPackage(string packageId)
        {
            // Unknown package ids throw KeyNotFoundException.
            var package = _premiumPackDefsDict[packageId];

            if (IsPremiumActive(CommandTimestamp))
            {
                // Extending keeps the old start: 2 days left plus a 30-day pack leaves 32 days,
                // and progress is measured over the whole stacked period.
                State.PremiumExpireTimestamp += TimeSpan.FromDays(package.Duration).Ticks;
            }
            else
            {
                State.PremiumExpireTimestamp = (CommandTimestamp + TimeSpan.FromDays(package.Duration)).Ticks;
                State.PremiumStartTimestamp = CommandTimestamp.Ticks;
            }
            
            OnBuyPremium.Schedule();
        }

        public bool IsPremiumActive(DateTime currentTime)
        {
            // The default expiry of 0 means never active; the comparison is strict, so the expiry
            // tick itself counts as inactive.
            return currentTime.Ticks < State.PremiumExpireTimestamp; 
        }

        public TimeSpan TimeToFinish(DateTime currentTime)
        {
            return new DateTime(State.PremiumExpireTimestamp) - currentTime;
        }

        public float NormalizedProgress(DateTime currentTime)
        {
            var duration = State.PremiumExpireTimestamp - State.PremiumStartTimestamp;
            // Elapsed time over total time, unclamped: halfway through a 30-day period gives 0.5,
            // past expiry the value exceeds 1, and with both stamps at 0 the double division gives
            // Infinity.
            return (float) ((double) (currentTime - new DateTime(State.PremiumStartTimestamp)).Ticks / duration);
        }

        public float ExpKoef => IsPremiumActive(CommandTimestamp) ? _settings.PremiumExpKoef : 1;
        public float MoneyKoef => IsPremiumActive(CommandTimestamp) ? _settings.PremiumMoneyKoef : 1;
        public float LeagueKoef => IsPremiumActive(CommandTimestamp) ? _settings.PremiumLeagueKoef : 1;
        public int DailyKoef => IsPremiumActive(CommandTimestamp) ? _settings.PremiumDailyKoef : 1;
    }
}
