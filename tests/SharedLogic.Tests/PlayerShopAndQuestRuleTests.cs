/*
 * Checks the guard rules around player commands run through SharedLogicCore: a shop claim pays
 * only for a receipt the validator reports paid, and only once per transaction; a command that
 * throws leaves the stored profile bytes as they were; promo codes and first-login values apply
 * once; and quest progress is capped by a target. Tests that read the serialized ModuleStates
 * afterwards build the profile and core themselves, and the rest use TestGame.NewCore. All
 * commands run at the fixed time T or at a time derived from it. The receipt test swaps the global
 * container and restores it in finally, so its validator does not reach other tests.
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
    public class PlayerShopAndQuestRuleTests
    {
        private static readonly DateTime T = TestGame.Start;

        [Fact]
        public void UnpaidReceiptGivesNothingAndPaidOneGivesOnce()
        {
            // The validator must be in the global container before the core is built, so the
            // previous container is kept here and put back in finally, whatever the asserts do.
            var container = ContainerHolder.Container;
            ContainerHolder.Container = new Container();
            try
            {
                var validator = new StoreReceiptValidator();
                ContainerHolder.Container.RegisterInstance<IReceiptValidator>(validator);
                var core = TestGame.NewCore();
                var money = core.GetModule<MoneyModule>();
                var premium = core.GetModule<PremiumModule>();
                var claim = new S.PremiumShopModule_ClaimItem { skuId = "sku_starter", receipt = new S.UnityPurchaseReceipt { Store = "GooglePlay", TransactionID = "tr-1" } };

                // Tr-1 is not yet marked paid, so this claim adds nothing. It also must not use up
                // the transaction, because the same receipt pays once it is marked.
                core.Run(claim, T);
                Assert.Equal(0, money.GetAmount(S.MoneyType.MoneyTypeReal));

                // Both claims after MarkPaid use transaction tr-1. If each one paid, the checks
                // below would see 20 hard, 1000 soft and 14 days of premium instead of 10, 500 and
                // 7.
                validator.MarkPaid("tr-1");
                core.Run(claim, T);
                core.Run(claim, T);

                // claim_bonus: cr_hard_10; sku_starter: cr_soft_500 and cr_premium_7
                Assert.Equal(10, money.GetAmount(S.MoneyType.MoneyTypeReal));
                Assert.Equal(500, money.GetAmount(S.MoneyType.MoneyTypeIngame));
                // Premium runs from T, so the time left measured at T is the whole 7 days.
                Assert.Equal(TimeSpan.FromDays(7), premium.TimeToFinish(T));
            }
            finally
            {
                ContainerHolder.Container = container;
            }
        }

        [Fact]
        public void ThrowingCommandLeavesProfileAsItWas()
        {
            // The profile is built here rather than by NewCore, so its ModuleStates can be
            // snapshotted and compared after the failing commands.
            var profile = new S.UserProfile { PlayerId = "player-1" };
            var core = new SharedLogicCore(profile, TestGame.LoadDefs());
            // 10000 soft and 20 keys let the failing commands get past their payment checks, so
            // each one fails inside its work rather than up front.
            core.Run(new S.MoneyModule_BuyMoneyPacket { packetId = "bank_soft_10000" }, T);
            core.Run(new S.RouletteModule_AddKeys { amount = 20, source = "test", itemId = "a" }, T);
            // ToArray copies each module's bytes, so the snapshot keeps this moment's values even
            // if the profile's arrays were later written in place.
            var saved = profile.ModuleStates.ToDictionary(a => a.Key, a => a.Value.ToArray());
            var money = core.GetModule<MoneyModule>();
            var storage = core.GetModule<StorageModule>();

            // spends 5000 and stores the boat, then finds no slot 9
            Assert.Throws<ArgumentOutOfRangeException>(() => core.Run(new S.SubmarinesModule_BuyAndEquipSubmarine { submarineDefId = "sub_east_2", slotIndex = 9 }, T));
            Assert.Throws<KeyNotFoundException>(() => core.Run(new S.SubmarinesModule_BuySubmarine { submarineDefId = "sub_unknown" }, T));
            // Assert.Throws matches the exact type, so the core must let the command's own
            // exception types out rather than wrap them.
            Assert.Throws<Exception>(() => core.Run(new S.RouletteModule_OpenBox { boxId = "box_locked", free = false }, T));

            // 10000 soft means the 5000 paid for sub_east_2 was given back along with the rest of
            // the failed command. The boat is also not in storage, and the slot count is still 1.
            Assert.Equal(10000, money.GetAmount(S.MoneyType.MoneyTypeIngame));
            Assert.Equal(20, core.GetModule<RouletteModule>().Keys);
            Assert.Equal(0, storage.CountItemsById("sub_east_2"));
            Assert.Equal(1, core.GetModule<SubmarinesModule>().SlotsCount);
            // The getters above cover only some modules. Here every module's key set and raw bytes
            // must equal the snapshot, so nothing was added, dropped or changed.
            Assert.Equal(saved.Keys.OrderBy(a => a), profile.ModuleStates.Keys.OrderBy(a => a));
            foreach (var state in saved)
            {
                Assert.Equal(state.Value, profile.ModuleStates[state.Key]);
            }
        }

        [Fact]
        public void PromoCodeWorksOnceAndUnknownFunctionGivesNothing()
        {
            var profile = new S.UserProfile { PlayerId = "player-1" };
            var core = new SharedLogicCore(profile, TestGame.LoadDefs());
            var money = core.GetModule<MoneyModule>();

            core.Run(new S.PromoModule_UsePromo { promocode = "WELCOME", function = "add_gold", parameter = "50" }, T);
            // The repeated WELCOME is refused, leaving 50 hard rather than 100.
            core.Run(new S.PromoModule_UsePromo { promocode = "WELCOME", function = "add_gold", parameter = "50" }, T);
            Assert.Equal(50, money.GetAmount(S.MoneyType.MoneyTypeReal));

            // GIFT with an unknown function gives nothing, yet it still marks the code used, which
            // is why the add_gold GIFT after it also gives nothing. The stored list holds both
            // codes in the order used.
            core.Run(new S.PromoModule_UsePromo { promocode = "GIFT", function = "add_silver", parameter = "10" }, T);
            core.Run(new S.PromoModule_UsePromo { promocode = "GIFT", function = "add_gold", parameter = "10" }, T);
            Assert.Equal(50, money.GetAmount(S.MoneyType.MoneyTypeReal));
            Assert.Equal(0, money.GetAmount(S.MoneyType.MoneyTypeIngame));
            // The persisted state is read straight from the profile, so the test checks what is
            // saved rather than what the module reports.
            var state = MessagePackSerializer.Deserialize<PromoModuleState>(profile.ModuleStates["SubmarinePromoModule"]);
            Assert.Equal(new[] { "WELCOME", "GIFT" }, state.UsedPromocodes);
        }

        [Fact]
        public void PlayerNameWinsOverSocialUntilResetAndLoginTimeAndZoneAreSetOnce()
        {
            var core = TestGame.NewCore();
            var identity = core.GetModule<PlayerIdentity>();

            // A name set by the player stays over a social-network name until ResetUserSocialName
            // allows social names again, after which the next social name is taken.
            core.Run(new S.PlayerIdentity_SetPlayerName { name = "Captain" }, T);
            core.Run(new S.PlayerIdentity_SetSocialNetworkNameSL { name = "Social" }, T);
            Assert.Equal("Captain", core.PlayerName);
            core.Run(new S.PlayerIdentity_ResetUserSocialName { name = "Reset" }, T);
            core.Run(new S.PlayerIdentity_SetSocialNetworkNameSL { name = "Social" }, T);
            Assert.Equal("Social", core.PlayerName);

            // The second call of each pair comes later or carries another value, and it is
            // ignored: first login stays at T and the zone stays at 3.
            core.Run(new S.PlayerIdentity_SetFirstLoginTime(), T);
            core.Run(new S.PlayerIdentity_SetFirstLoginTime(), T.AddDays(1));
            core.Run(new S.PlayerIdentity_SetTimeZone { timezone = 3 }, T);
            core.Run(new S.PlayerIdentity_SetTimeZone { timezone = -5 }, T);
            Assert.Equal(T, identity.FirstLoginTimestamp);
            Assert.Equal(3, identity.TimeZone);
        }

        [Fact]
        public void RateGameOfferFollowsItsRules()
        {
            var core = TestGame.NewCore();
            var rate = core.GetModule<RateGameModule>();

            // With no earlier answer, 5 in the first argument and at least 1 in the second gives
            // an offer; 4 in the first, or 0 in the second, does not.
            Assert.False(rate.IsOfferToRateGame(4, 3));
            Assert.False(rate.IsOfferToRateGame(5, 0));
            Assert.True(rate.IsOfferToRateGame(5, 1));

            // After RateGameLater at 5, the first argument must reach 15 and the second 2: 14, or
            // 15 with 1, gives no offer.
            core.Run(new S.RateGameModule_RateGameLater { totalMatches = 5 }, T);
            Assert.False(rate.IsOfferToRateGame(14, 3));
            Assert.False(rate.IsOfferToRateGame(15, 1));
            Assert.True(rate.IsOfferToRateGame(15, 2));

            // A fresh core, so NeverRateGame is tested without the earlier RateGameLater.
            core = TestGame.NewCore();
            rate = core.GetModule<RateGameModule>();
            core.Run(new S.RateGameModule_NeverRateGame(), T);
            Assert.False(rate.IsOfferToRateGame(100, 5));
        }

        [Fact]
        public void LevelAndUpgradeQuestsGainOnlyUpToTheFirstQuestsTarget()
        {
            // a second quest of each type, with a larger target than q_level's and q_upgrade's 3
            var defs = TestGame.LoadDefs();
            foreach (var def in new[]
            {
                new QuestDef { Id = "w_level", QuestType = "reach_level", QuestClass = "Weekly", Amount = 10 },
                new QuestDef { Id = "w_upgrade", QuestType = "upgrade_boat", QuestClass = "Weekly", Amount = 10 },
            })
            {
                // Each quest goes into both the list and the lookup dictionary, and the core is
                // built only afterwards, from the changed defs.
                defs.QuestDefs.Add(def);
                defs.QuestDefDict[def.Id] = def;
            }
            var core = new SharedLogicCore(new S.UserProfile { PlayerId = "player-1" }, defs);
            var quests = core.GetModule<SubmarineQuests>();

            // Soft currency and six tier-1 hull blueprints pay for two hull upgrades of slot 0,
            // taking the boat from level 1 to 3.
            core.Run(new S.ExperienceModule_AddExperience { delta = 300 }, T);
            core.Run(new S.MoneyModule_BuyMoneyPacket { packetId = "bank_soft_10000" }, T);
            core.Run(new S.BlueprintModule_AddSubmarineHullBlueprints { tier = 1, amount = 6 }, T);
            core.Run(new S.SubmarineUpgradesModule_TryUpgradeHull { slotIndex = 0 }, T);
            core.Run(new S.SubmarineUpgradesModule_TryUpgradeHull { slotIndex = 0 }, T);

            // player level 3, boat level 3: levels 2 and 3 add 2 and then 1
            Assert.Equal(new Dictionary<int, int> { { 10, 3 } }, quests.GetCompletedByType(d => d.Id == "w_level"));
            Assert.Equal(new Dictionary<int, int> { { 10, 3 } }, quests.GetCompletedByType(d => d.Id == "w_upgrade"));
        }

        [Fact]
        public void DefaultWeekZeroIsNotCheckedAsAPlayedEvent()
        {
            // Finishing w0_win and w0_exp while the event state is still at its default week 0
            // must not put week 0 into the unclaimed events list.
            var profile = new S.UserProfile { PlayerId = "player-1" };
            var core = new SharedLogicCore(profile, TestGame.LoadDefs());
            core.Run(new S.QuestModule_IncrementQuestById { questId = "w0_win", delta = 10 }, T);
            core.Run(new S.QuestModule_IncrementQuestById { questId = "w0_exp", delta = 2000 }, T);

            core.Run(new S.QuestEventsModule_UpdateEvent(), T);

            var state = MessagePackSerializer.Deserialize<QuestEventsModuleState>(profile.ModuleStates["SubmarineQuestEvents"]);
            Assert.Empty(state.UnclamedEvent);
        }
    }
}
