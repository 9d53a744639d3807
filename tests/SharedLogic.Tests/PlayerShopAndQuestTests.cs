/*
 * Drives SharedLogicCore through one module's commands per test and checks the outcome: login
 * catch-up, money packets, perks and stats, legacy state, identity, store claims, promo codes,
 * weekly quest events, quest payouts and rerolls, rate-game offers and the key roulette. Commands
 * go in through core.Run with the time to use, and Run<T> returns a command's result where one is
 * checked. Results are read back through module getters or by deserializing a module's bytes from
 * profile.ModuleStates with MessagePack. Tests that do the latter create the profile themselves.
 * Sum totals the reward amounts of one item type for the roulette checks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Billing;
using DraviBex.ServerShared;
using DraviBex.SharedLogic;
using DraviBex.SharedLogic.Modules;
using MessagePack;
using UnityDI;
using Xunit;

namespace SharedLogic.Tests
{
    public class PlayerShopAndQuestTests
    {
        private static readonly DateTime T = TestGame.Start;

        [Fact]
        public void LoginMigrationCatchesUpQuestsSlotsAndTutorials()
        {
            // The profile is kept so that a second core can be built over the same saved state.
            var profile = new S.UserProfile { PlayerId = "player-1" };
            var core = new SharedLogicCore(profile, TestGame.LoadDefs());
            core.Run(new S.TutorialModule_SetFirstBattleFinished(), T);
            // Level 3 is set before the slot purchase, so the slot that opens at level 3 is missed
            // until login catches it up.
            core.Run(new S.ExperienceModule_SetLevel { level = 3 }, T);
            // slot_2 opens at level 3, but level 3 came before slot_1 was bought
            core.Run(new S.SubmarinesModule_BuyNextSlot(), T);
            // a profile saved before the quests existed
            profile.ModuleStates.Remove("SubmarineQuests");
            // The new core reads the profile as left above, with no quest state.
            core = new SharedLogicCore(profile, TestGame.LoadDefs());
            var quests = core.GetModule<SubmarineQuests>();
            // Before login nothing is caught up: there are still 2 slots, and reach_level reports
            // {0, 0}. In these dictionaries the keys are quest targets and the values are
            // progress.
            Assert.Equal(2, core.GetModule<SubmarinesModule>().SlotsCount);
            Assert.Equal(new Dictionary<int, int> { { 0, 0 } }, quests.GetCompletedByType("reach_level"));

            // Login catch-up must bring the quests up to the boat's level and tier and the
            // player's level, open the missed slot (3 in all), and mark the first-battle tutorial
            // done from the earlier flag.
            core.Run(new S.MigrationModule_OnUserLogin(), T);

            // the default boat is level 1 and tier 1, the player level 3
            Assert.Equal(new Dictionary<int, int> { { 3, 1 } }, quests.GetCompletedByType("upgrade_boat"));
            Assert.Equal(new Dictionary<int, int> { { 1, 1 } }, quests.GetCompletedByType("boat_tier_1"));
            Assert.Equal(new Dictionary<int, int> { { 3, 3 } }, quests.GetCompletedByType("reach_level"));
            Assert.Equal(3, core.GetModule<SubmarinesModule>().SlotsCount);
            Assert.True(core.GetModule<TutorialModule>().IsTutorialCompleted(TutorialModule.FirstBattleTutorialId));
        }

        [Fact]
        public void MoneyPacketsAddTheirCurrencyAndAmount()
        {
            var core = TestGame.NewCore();
            // bank_hard_100 is bought twice to show that packets add to the balance: 2 × 100 = 200
            // hard.
            foreach (var packet in new[] { "bank_soft_10000", "bank_hard_100", "bank_hard_100", "bank_keys_10" })
            {
                core.Run(new S.MoneyModule_BuyMoneyPacket { packetId = packet }, T);
            }

            var money = core.GetModule<MoneyModule>();
            Assert.Equal(10000, money.GetAmount(S.MoneyType.MoneyTypeIngame));
            Assert.Equal(200, money.GetAmount(S.MoneyType.MoneyTypeReal));
            Assert.Equal(10, money.GetAmount(S.MoneyType.MoneyTypeKeys));
        }

        [Fact]
        public void TestModuleCommandsChangeItsCounters()
        {
            var core = TestGame.NewCore();
            core.Run(new S.MyTestModuleLogic_IncrementMoney(), T);
            core.Run(new S.MyTestModuleLogic_AnotherTestCommand(), T);
            core.Run(new S.MyTestModuleLogic_AddByDefinition { id = "test_small" }, T);
            core.Run(new S.MyTestModuleLogic_AddByDefinition { id = "test_big" }, T);

            var test = core.GetModule<MyTestModuleLogic>();
            Assert.Equal(17, test.Ingame);
            Assert.Equal(17, test.Real);
        }

        [Fact]
        public void LevelTriggerOffersPerksAndChosenPerkChangesStats()
        {
            var core = TestGame.NewCore();
            var submarines = core.GetModule<SubmarinesModule>();
            var perks = core.GetModule<PerksModule>();
            var boat = submarines.GetActiveSubmarine();

            // LevelUp to 4 on the active boat must offer perk_weapons and perk_sonar, in that
            // order.
            core.Run(new S.PerksModule_LevelUp { item = boat, level = 4 }, T);
            Assert.Equal(new[] { "perk_weapons", "perk_sonar" }, perks.PerksToChoose(boat.SerialId));

            // Choosing a perk clears the offer. The boat is then fetched again, so its perks and
            // stats come from the current state.
            core.Run(new S.PerksModule_ChoosePerk { serialId = boat.SerialId, perk = "perk_weapons" }, T);
            Assert.Empty(perks.PerksToChoose(boat.SerialId));
            boat = submarines.GetActiveSubmarine();
            Assert.Equal(new[] { "perk_weapons" }, boat.Perks);
            var stats = submarines.GetStats(boat);
            // The third argument compares to 3 decimal places.
            Assert.Equal(115.0, stats.MainWeapon, 3);
            Assert.Equal(55.0, stats.SecondWeapon, 3);
            Assert.Equal(1000.0, stats.Health, 3);
        }

        [Fact]
        public void LegacyStateIsReplacedAndReadBackAsACopy()
        {
            var core = TestGame.NewCore();
            // The second SetState replaces the whole profile, so rank from the first is gone.
            core.Run(new S.PlanetCommanderStateLogic_SetState { newState = new S.LegacyUserProfile { Values = { ["gold"] = "5", ["rank"] = "2" } } }, T);
            core.Run(new S.PlanetCommanderStateLogic_SetState { newState = new S.LegacyUserProfile { Values = { ["gold"] = "7" } } }, T);

            var legacy = core.GetModule<S.PlanetCommanderStateLogic>();
            var copy = legacy.GetState();
            Assert.Equal(new Dictionary<string, string> { ["gold"] = "7" }, copy.Values);
            // Writing to the returned copy must leave the module's own values unchanged.
            copy.Values["gold"] = "0";
            Assert.Equal("7", legacy.GetState().Values["gold"]);
        }

        [Fact]
        public void PlayerIdentityCommandsSetTheirValues()
        {
            var core = TestGame.NewCore();
            var identity = core.GetModule<PlayerIdentity>();
            // The secret is copied before GenerateSecret. The asserts expect it to be 16 bytes and
            // still equal afterwards, so an existing secret is kept.
            var secret = identity.Secret.ToArray();

            core.Run(new S.PlayerIdentity_GenerateSecret(), T);
            core.Run(new S.PlayerIdentity_SetFirstLoginTime(), T);
            core.Run(new S.PlayerIdentity_SetTimeZone { timezone = 3 }, T);
            core.Run(new S.PlayerIdentity_SetSocialNetworkNameSL { name = "Social" }, T);
            Assert.Equal("Social", core.PlayerName);
            // Setting a player name replaces the social name and turns NameFromSocialAllowed off.
            // ResetUserSocialName turns it back on and applies its own name at once.
            core.Run(new S.PlayerIdentity_SetPlayerName { name = "Captain" }, T);
            Assert.Equal("Captain", core.PlayerName);
            Assert.False(identity.NameFromSocialAllowed);
            core.Run(new S.PlayerIdentity_ResetUserSocialName { name = "Social2" }, T);

            Assert.Equal("Social2", core.PlayerName);
            Assert.True(identity.NameFromSocialAllowed);
            Assert.Equal(16, secret.Length);
            Assert.Equal(secret, identity.Secret);
            Assert.Equal(T, identity.FirstLoginTimestamp);
            Assert.Equal(3, identity.TimeZone);
        }

        [Fact]
        public void UnpaidStorePurchaseGivesNothing()
        {
            // The store validator is registered in a fresh global container, and the old one is
            // restored in finally so other tests keep it.
            var container = ContainerHolder.Container;
            ContainerHolder.Container = new Container();
            try
            {
                ContainerHolder.Container.RegisterInstance<IReceiptValidator>(new StoreReceiptValidator());
                var profile = new S.UserProfile { PlayerId = "player-1" };
                var core = new SharedLogicCore(profile, TestGame.LoadDefs());

                // The developer payload is stored and both receipts carry it, yet tr-1 and tr-2
                // are never marked paid. So neither claim pays, records a transaction or starts
                // premium.
                core.Run(new S.PremiumShopModule_SetDeveloperPayload { developerPayload = "payload-1" }, T);
                core.Run(new S.PremiumShopModule_ClaimItem { skuId = "sku_starter", receipt = new S.UnityPurchaseReceipt { Store = "GooglePlay", TransactionID = "tr-1", Payload = "payload-1" } }, T);
                core.Run(new S.PremiumShopModule_ClaimItem { skuId = "sku_regular", receipt = new S.UnityPurchaseReceipt { Store = "GooglePlay", TransactionID = "tr-2", Payload = "payload-1" } }, T);

                var state = MessagePackSerializer.Deserialize<PremiumShopModuleState>(profile.ModuleStates["SubmarinePremiumShopModule"]);
                Assert.Equal("payload-1", state.DeveloperPayload);
                Assert.Empty(state.ClaimedTransactions);
                var money = core.GetModule<MoneyModule>();
                Assert.Equal(0, money.GetAmount(S.MoneyType.MoneyTypeIngame));
                Assert.Equal(0, money.GetAmount(S.MoneyType.MoneyTypeReal));
                Assert.False(core.GetModule<PremiumModule>().IsPremiumActive(T));
            }
            finally
            {
                ContainerHolder.Container = container;
            }
        }

        [Fact]
        public void AddGoldPromoCodesAddHardCurrency()
        {
            var core = TestGame.NewCore();
            // Different codes each pay once: 50 + 25 = 75 hard.
            core.Run(new S.PromoModule_UsePromo { promocode = "WELCOME", function = "add_gold", parameter = "50" }, T);
            core.Run(new S.PromoModule_UsePromo { promocode = "SPRING", function = "add_gold", parameter = "25" }, T);

            Assert.Equal(75, core.GetModule<MoneyModule>().GetAmount(S.MoneyType.MoneyTypeReal));
        }

        [Fact]
        public void WeeklyEventMovesOnRemembersUnclaimedAndRecordsClaim()
        {
            var profile = new S.UserProfile { PlayerId = "player-1" };
            var core = new SharedLogicCore(profile, TestGame.LoadDefs());
            var events = core.GetModule<SubmarineQuestEvents>();
            // 2026-01-05 is day 739620 from 0001-01-01: week 105660, group 105660 % 2 = 0
            core.Run(new S.QuestEventsModule_UpdateEvent(), T);
            Assert.Equal("event_week_0", events.SavedEventId);
            // Finishing both week-0 quests makes week 105660 a week that was played.
            core.Run(new S.QuestModule_IncrementQuestById { questId = "w0_win", delta = 10 }, T);
            core.Run(new S.QuestModule_IncrementQuestById { questId = "w0_exp", delta = 2000 }, T);

            // Seven days on, the next week's group gives event_week_1, and the reward is claimed
            // within that week.
            core.Run(new S.QuestEventsModule_UpdateEvent(), T.AddDays(7));
            Assert.Equal("event_week_1", events.SavedEventId);
            core.Run(new S.SubmarineQuestEvents_EventRewardClaimed(), T.AddDays(7));
            Assert.True(events.IsCliamReward);
            // Moving to another week clears the claim flag.
            core.Run(new S.QuestEventsModule_UpdateEvent(), T.AddDays(14));

            Assert.False(events.IsCliamReward);
            // week 105662 is group 0 again, with no play: the Weekly quests started over
            core.Run(new S.QuestEventsModule_UpdateEvent(), T.AddDays(21));
            // T plus 21 days is week 105660 + 3 = 105663. Only 105660, played and never claimed,
            // is left unclaimed, because week 105661 was claimed.
            var state = MessagePackSerializer.Deserialize<QuestEventsModuleState>(profile.ModuleStates["SubmarineQuestEvents"]);
            Assert.Equal(105663, state.WeekIndex);
            Assert.Equal(new[] { 105660 }, state.UnclamedEvent);
        }

        [Fact]
        public void QuestsProgressPayOnceDoubleAndRerollTwiceADay()
        {
            var profile = new S.UserProfile { PlayerId = "player-1" };
            var core = new SharedLogicCore(profile, TestGame.LoadDefs());
            var quests = core.GetModule<SubmarineQuests>();
            var money = core.GetModule<MoneyModule>();

            // Increment 2 puts q_win at 2 of its target 3, while upgrade_boat gets nothing yet.
            core.Run(new S.QuestModule_IncrementQuestByTypeSL { questType = "win_battle", increment = 2 }, T);
            Assert.Equal(new Dictionary<int, int> { { 3, 2 } }, quests.GetCompletedByType("win_battle"));
            // upgrade_boat needs level 2, the player is level 1
            Assert.Equal(new Dictionary<int, int> { { 0, 0 } }, quests.GetCompletedByType("upgrade_boat"));
            // Adding 5 stops at the target of 3, and q_win is then listed as a completed Regular
            // quest.
            core.Run(new S.QuestModule_IncrementQuestById { questId = "q_win", delta = 5 }, T);
            Assert.Equal(new Dictionary<int, int> { { 3, 3 } }, quests.GetCompletedByType("win_battle"));
            Assert.Equal(new[] { "q_win" }, quests.ComplitedQuestByClass("Regular").Select(a => a.Id));

            // The second payout request for q_win adds nothing more, leaving 100 soft.
            core.Run(new S.QuestModule_GiveQuestRevenue { questId = "q_win" }, T);
            core.Run(new S.QuestModule_GiveQuestRevenue { questId = "q_win" }, T);
            Assert.Equal(100, money.GetAmount(S.MoneyType.MoneyTypeIngame));
            // the paid quest opens again tomorrow; the ad opens it now
            core.Run(new S.QuestModule_IncrementQuestById { questId = "q_win", delta = 1 }, T);
            Assert.Equal(new Dictionary<int, int> { { 3, 0 } }, quests.GetCompletedByType("win_battle"));
            core.Run(new S.QuestModule_QuestWatchAds { id = "q_win" }, T);
            core.Run(new S.QuestModule_IncrementQuestById { questId = "q_win", delta = 1 }, T);
            Assert.Equal(new Dictionary<int, int> { { 3, 1 } }, quests.GetCompletedByType("win_battle"));

            // q_level is completed directly, and the x2 timestamp is set before the doubled
            // payout. The test expects that payout to give 20 hard and the timestamp to be stored
            // as T's ticks.
            core.Run(new S.QuestModule_IncrementQuestById { questId = "q_level", delta = 3 }, T);
            core.Run(new S.QuestModule_SetAdsRevenueX2TimeStamp(), T);
            core.Run(new S.QuestModule_GiveQuestRevenue { questId = "q_level", doubleRevenue = true }, T);
            Assert.Equal(20, money.GetAmount(S.MoneyType.MoneyTypeReal));
            var state = MessagePackSerializer.Deserialize<S.QuestModuleState>(profile.ModuleStates["SubmarineQuests"]);
            Assert.Equal(T.Ticks, state.LastQuestRevenueX2Timestamp);

            // Each pass adds 100 to q_exp, whose target is 500, then rerolls it. The two rerolls
            // at T reset it to 0, and the third at T is refused, leaving 100. The next day's
            // reroll is allowed again and resets 200 to 0.
            Assert.Equal(2, quests.MaxRerollCounter);
            var progress = new List<int>();
            foreach (var time in new[] { T, T, T, T.AddDays(1) })
            {
                core.Run(new S.QuestModule_IncrementQuestById { questId = "q_exp", delta = 100 }, time);
                core.Run(new S.QuestModule_RerollQuest { questId = "q_exp" }, time);
                progress.Add(quests.GetCompletedByType("earn_exp")[500]);
            }

            // the third reroll of the day is refused, the next day's works
            Assert.Equal(new[] { 0, 0, 100, 0 }, progress);
        }

        [Fact]
        public void RateGameCommandsChangeTheOffer()
        {
            var core = TestGame.NewCore();
            var rate = core.GetModule<RateGameModule>();

            // RateGameLater at 7 moves the first threshold to 17, and NeverRateGame then turns off
            // even that offer.
            core.Run(new S.RateGameModule_RateGameLater { totalMatches = 7 }, T);
            Assert.False(rate.IsOfferToRateGame(16, 2));
            Assert.True(rate.IsOfferToRateGame(17, 2));
            core.Run(new S.RateGameModule_NeverRateGame(), T);
            Assert.False(rate.IsOfferToRateGame(17, 2));
        }

        [Fact]
        public void RouletteSeasonAndAdsTimesAreRecorded()
        {
            var core = TestGame.NewCore();
            // Both times are stored as the ticks of the time passed to Run, 5 hours apart here.
            core.Run(new S.RouletteEventsModule_StartSeason(), T);
            core.Run(new S.RouletteEventsModule_SetAdsTimeStamp(), T.AddHours(5));

            var events = core.GetModule<RouletteEventsModule>();
            Assert.Equal(T.Ticks, events.SeasonStartTimestamp);
            Assert.Equal(T.AddHours(5).Ticks, events.AdsTimestamp);
        }

        [Fact]
        public void KeysAddAndSpendAndBoxesOpen()
        {
            var core = TestGame.NewCore();
            var roulette = core.GetModule<RouletteModule>();
            var money = core.GetModule<MoneyModule>();

            // AddKeys returns the new total, 7 then 12. WithdrawKeys of 4 leaves 8, and 9 is
            // refused as more than 8, leaving the balance as it was.
            Assert.Equal(7, core.Run<int>(new S.RouletteModule_AddKeys { amount = 7, source = "test", itemId = "a" }, T));
            Assert.Equal(12, core.Run<int>(new S.RouletteModule_AddKeys { amount = 5, source = "test", itemId = "b" }, T));
            Assert.True(core.Run<bool>(new S.RouletteModule_WithdrawKeys { keys = 4, target = "test" }, T));
            Assert.False(core.Run<bool>(new S.RouletteModule_WithdrawKeys { keys = 9, target = "test" }, T));
            Assert.Equal(8, roulette.Keys);

            // A free opening costs no keys. Soft starts at 0, so soft equals the bonus plus any
            // soft rewards.
            var free = core.Run<OpenBoxResult>(new S.RouletteModule_OpenBox { boxId = "box_open", free = true }, T);
            // one reward from each of list_common's two pools; bonus 50..149 times softMult 1.0
            Assert.Equal(2, free.Rewards.Count);
            Assert.InRange(free.BonusSoft, 50, 149);
            Assert.Equal(free.BonusSoft + Sum(free, "soft_currency"), money.GetAmount(S.MoneyType.MoneyTypeIngame));
            Assert.Equal(8 + Sum(free, "key_currency"), roulette.Keys);

            var keys = roulette.Keys;
            // A paid opening of box_open costs 5 keys, offset by any key rewards.
            var paid = core.Run<OpenBoxResult>(new S.RouletteModule_OpenBox { boxId = "box_open", free = false }, T);
            Assert.Equal(keys - 5 + Sum(paid, "key_currency"), roulette.Keys);

            // The check covers both the exact Exception type and its message.
            var error = Assert.Throws<Exception>(() => core.Run(new S.RouletteModule_OpenBox { boxId = "box_locked", free = true }, T));
            Assert.Equal("Box box_locked is locked", error.Message);
        }

        /// <summary>
        /// Totals the amounts of one item type among the rewards, giving 0 when there are none, so
        /// rewards of other types never change a check.
        /// </summary>
        private static int Sum(OpenBoxResult result, string itemType)
        {
            return result.Rewards.Where(a => a.ItemType == itemType).Sum(a => a.Amount);
        }
    }
}
