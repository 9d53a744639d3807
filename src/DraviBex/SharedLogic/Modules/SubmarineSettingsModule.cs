/*
 * Exposes game settings as typed properties over SettingsModuleBase.GetValue. Each property reads
 * its named key with the given default on every access. The first five pass true as the last
 * argument and the rest pass false. SubmarinesModule reads MaxHangarSlots and
 * SubmarineDailyBonusAmount from here.
 */
using System;

namespace DraviBex.SharedLogic.Modules
{
    public class SubmarineSettingsModule : SettingsModuleBase
    {
        public int MaxHangarSlots => GetValue<int>("MaxHangarSlots", 0, true);
        public int MaxFatigueLevel => GetValue<int>("MaxFatigueLevel", 0, true);
        public TimeSpan FatigueLvlDownTime => GetValue<TimeSpan>("FatigueLvlDownTime", default(TimeSpan), true);
        public float HardToSoftMoney => GetValue<float>("HardToSoftMoney", 0f, true);
        public float KeysToSoftMoney => GetValue<float>("KeysToSoftMoney", 0f, true);
        public int TorpedoSlotsCount => GetValue("TorpedoSlotsCount", 2, false);
        public int EmblemSlotsCount => GetValue("EmblemSlotsCount", 1, false);
        public int EmblemSlotLimit => GetValue("EmblemSlotLimit", 1, false);
        public int ConsumableMaxSlots => GetValue("ConsumableMaxSlots", 1, false);
        public int PirateBoxSeasonPeriodDays => GetValue("PirateBoxSeasonPeriodDays", 7, false);
        public int BoxAdsCooldownHours => GetValue("BoxAdsCooldownHours", 4, false);
        /// <summary>
        /// The literal 2 makes GetValue's type argument int, so this property and the next two
        /// float properties are read as ints and then widened to float.
        /// </summary>
        public float PremiumExpKoef => GetValue("PremiumExpKoef", 2, false);
        public float PremiumMoneyKoef => GetValue("PremiumMoneyKoef", 2, false);
        public float PremiumLeagueKoef => GetValue("PremiumLeagueKoef", 2, false);
        public int PremiumDailyKoef => GetValue("PremiumDailyKoef", 2, false);
        public float InvulnerabilityTime => GetValue("InvulnerabilityTime", 10f, false);
        /// <summary>
        /// The property name starts lower-case, but the key it reads starts with a capital B.
        /// </summary>
        public float botAimingMinDistanceScatter => GetValue("BotAimingMinDistanceScatter", 0f, false);
        public float botAimingMaxDistanceScatter => GetValue("BotAimingMaxDistanceScatter", 1000f, false);
        public int SubmarineDailyBonusAmount => GetValue("SubmarineDailyBonusAmount", 1, false);
        public float AfkWarningTime => GetValue("AfkWarningTime", 45f, false);
        public float AfkKickTime => GetValue("AfkKickTime", 60f, false);
        public float BattleResultAssistsKoeff => GetValue("BattleResultAssistsKoeff", 0.35f, false);
        public int ChatMessageCount => GetValue("ChatMessageCount", 20, false);
}
}
