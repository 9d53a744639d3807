/*
 * Drives fresh TestGame cores with commands at times offset from one fixed Start, then checks
 * hangar rules through module getters. The rules covered are when offers are marked viewed and
 * types unlock, which roulette copy is available, how fatigue rises, falls and is repaired, how
 * upgrade chances and costs work, and when a sale is refused. ContainerHolder.Container is static,
 * so the purchase test swaps in its own container and puts the old one back in finally. The last
 * two tests build legacy file saves through TestGame.InSaveFolder and check what
 * StorageInitializer leaves in the SQLite store.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Billing;
using DraviBex.SaveSystem;
using DraviBex.ServerShared;
using DraviBex.SharedLogic;
using DraviBex.SharedLogic.Modules;
using S;
using UnityDI;
using Xunit;

namespace SharedLogic.Tests
{
    public class HangarOffersAndSaveRuleTests
    {
        /// <summary>
        /// Every command time below is an offset from this one instant, so expiry and cooldown
        /// checks land on exact boundaries.
        /// </summary>
        private static readonly DateTime Start = TestGame.Start;

        [Fact]
        public void OfferExpiryMarksNonRegularOffersAndUnlocksWestThenEast()
        {
            // The program shares this static container, so it is saved here and restored in
            // finally, which keeps the validator registered below out of other tests.
            var previous = ContainerHolder.Container;
            try
            {
                ContainerHolder.Container = new Container();
                var validator = new StoreReceiptValidator();
                // This validator answers IsValid only for transactions passed to MarkPaid, so the
                // test alone decides whether the purchase below counts as paid.
                ContainerHolder.Container.RegisterInstance<IReceiptValidator>(validator);
                var core = TestGame.NewCore();
                var offers = core.GetModule<SubmarineSpecialOffersModule>();
                Assert.Equal(new[] { OfferType.Starter, OfferType.Regular }, offers.GetUnlockOffersType);

                core.Run(new SubmarineSpecialOffersModule_UpdateOffers(), Start);
                Assert.Equal(new[] { "offer_boat", "offer_starter", "offer_regular" }, offers.GetCurrentOffers.Select(o => o.OfferId));

                // offer_starter and offer_regular last 86400 s, offer_boat 172800 s
                var day = Start.AddDays(1);
                // At exactly 86400 s, offer_starter and offer_regular have both reached their end,
                // but only offer_starter is marked viewed. offer_boat, at half its 172800 s, is
                // still live. The same update unlocks West and appends offer_west.
                core.Run(new SubmarineSpecialOffersModule_UpdateOffers(), day);
                Assert.True(Offer(offers, "offer_starter").IsView);
                Assert.False(Offer(offers, "offer_regular").IsView);
                Assert.False(Offer(offers, "offer_boat").IsView);
                Assert.Equal(new[] { OfferType.Starter, OfferType.Regular, OfferType.West }, offers.GetUnlockOffersType);
                Assert.Equal("offer_west", offers.GetCurrentOffers.Last().OfferId);

                // Marking tx-west first is what makes the validator answer IsValid for the receipt
                // below.
                validator.MarkPaid("tx-west");
                var receipt = new UnityPurchaseReceipt { TransactionID = "tx-west" };
                core.Run(new PremiumShopModule_ClaimItem { skuId = "sku_west", receipt = receipt }, day.AddHours(1));

                // The paid claim of sku_west marks offer_west Used and unlocks East, whose offer
                // is appended last, so West and East open one after the other.
                Assert.True(Offer(offers, "offer_west").Used);
                Assert.Equal(new[] { OfferType.Starter, OfferType.Regular, OfferType.West, OfferType.East }, offers.GetUnlockOffersType);
                Assert.Equal("offer_east", offers.GetCurrentOffers.Last().OfferId);
                // This core got no money command before the claim, so the 500 soft come from the
                // claim alone.
                Assert.Equal(500, core.GetModule<MoneyModule>().GetAmount(MoneyType.MoneyTypeIngame));
            }
            finally
            {
                ContainerHolder.Container = previous;
            }
        }

        [Fact]
        public void AvailableRouletteOfferIsItsLiveCopyNotTheEndedOne()
        {
            // with the seed of "player-9" the first two tries at hull level 3 fail, and each
            // failure offers offer_roulette_1
            var core = TestGame.NewCore("player-9");
            var offers = core.GetModule<SubmarineSpecialOffersModule>();
            // Soft money and 24 tier-1 hull blueprints pay for the tries below.
            core.Run(new MoneyModule_BuyMoneyPacket { packetId = "bank_soft_10000" }, Start);
            core.Run(new BlueprintModule_AddSubmarineHullBlueprints { tier = 1, amount = 24 }, Start);
            core.Run(new SubmarineSpecialOffersModule_UpdateOffers(), Start);
            // Tries one and two raise the hull to level 2. The third is the first try at level 3;
            // it fails and adds the first roulette copy, stamped Start.
            for (var i = 0; i < 3; i++)
            {
                core.Run(new SubmarineUpgradesModule_TryUpgradeHull { slotIndex = 0 }, Start);
            }

            // a day later offer_starter and the first roulette copy have ended
            var day = Start.AddDays(1);
            core.Run(new SubmarineSpecialOffersModule_UpdateOffers(), day);
            // The second failing try, a day later, adds another copy of offer_roulette_1 stamped
            // with day's ticks.
            core.Run(new SubmarineUpgradesModule_TryUpgradeHull { slotIndex = 0 }, day);

            var available = offers.GetAvailableOffer();
            // Both copies share the id, so the timestamp and the unviewed flag show that
            // GetAvailableOffer returned the live copy, not the ended one.
            Assert.Equal(("offer_roulette_1", day.Ticks, false), (available.OfferId, available.AddTimestamp, available.IsView));
        }

        [Fact]
        public void FatigueRisesAfterDurabilityUpToMaxAndFallsOneLevelPerItsTime()
        {
            var core = TestGame.NewCore();
            var subs = core.GetModule<SubmarinesModule>();

            var levels = new List<int>();
            // Worked through: battles one and two leave level 0, battles three to five raise it to
            // 1, 2 and 3, and the sixth stays at the maximum of 3.
            for (var i = 0; i < 6; i++)
            {
                core.Run(new SubmarinesModule_AddFatigue(), Start);
                levels.Add(subs.GetSubmarine(0).FatigueLevel);
            }
            // sub_east_1: Durability 3, fatigue levels 1 to 3
            Assert.Equal(new[] { 0, 0, 1, 2, 3, 3 }, levels);

            // each level of sub_east_1 falls after 3600 s
            core.Run(new SubmarinesModule_RecalcFatigue { slotIndex = 0 }, Start.AddMinutes(119));
            // At 119 minutes only one whole 3600 s period has passed, so level 3 falls just to 2;
            // the partial second hour counts for nothing.
            Assert.Equal(2, subs.GetSubmarine(0).FatigueLevel);
            // Three hours from Start cover three periods, enough to bring level 3 down to 0.
            core.Run(new SubmarinesModule_RecalcFatigue { slotIndex = 0 }, Start.AddHours(3));
            Assert.Equal(0, subs.GetSubmarine(0).FatigueLevel);

            // After the full recovery the battle count restarts: the next battle leaves level 0
            // and counts as the first battle without fatigue.
            core.Run(new SubmarinesModule_AddFatigue(), Start.AddHours(3));
            Assert.Equal((0, 1), (subs.GetSubmarine(0).FatigueLevel, subs.GetSubmarine(0).NoFatigueBattles));
        }

        [Fact]
        public void FatigueRepairCostsItsLevelsPricesOrIsFree()
        {
            var core = TestGame.NewCore();
            var money = core.GetModule<MoneyModule>();
            var subs = core.GetModule<SubmarinesModule>();
            core.Run(new MoneyModule_BuyMoneyPacket { packetId = "bank_soft_10000" }, Start);
            // Five battles bring sub_east_1 to level 3, as in the test above.
            for (var i = 0; i < 5; i++)
            {
                core.Run(new SubmarinesModule_AddFatigue(), Start);
            }

            core.Run(new SubmarinesModule_ResetFatigue { slotIndex = 0, isFree = false }, Start);
            // price_fatigue_1..3: 50 + 100 + 150 soft
            Assert.Equal(9700, money.GetAmount(MoneyType.MoneyTypeIngame));
            Assert.Equal(0, subs.GetSubmarine(0).FatigueLevel);

            // The repair restarted the battle count, so three more battles give only level 1.
            for (var i = 0; i < 3; i++)
            {
                core.Run(new SubmarinesModule_AddFatigue(), Start);
            }
            Assert.Equal(1, subs.GetSubmarine(0).FatigueLevel);
            core.Run(new SubmarinesModule_ResetFatigue { slotIndex = 0, isFree = true }, Start);
            Assert.Equal(0, subs.GetSubmarine(0).FatigueLevel);
            // A paid repair at level 0 has no levels to price, so the wallet still shows 9700
            // after the free and the paid repair.
            core.Run(new SubmarinesModule_ResetFatigue { slotIndex = 0, isFree = false }, Start);
            Assert.Equal(9700, money.GetAmount(MoneyType.MoneyTypeIngame));
        }

        [Fact]
        public void UpgradeChanceRisesWithBlueprintsUpToCertainty()
        {
            var core = TestGame.NewCore();
            var upgrades = core.GetModule<SubmarineUpgradesModule>();
            core.Run(new MoneyModule_BuyMoneyPacket { packetId = "bank_soft_10000" }, Start);
            // Six blueprints are exactly the 2 and 4 that levels 1 and 2 take. The chance getter
            // below takes a blueprint count as an argument instead of using storage.
            core.Run(new BlueprintModule_AddSubmarineHullBlueprints { tier = 1, amount = 6 }, Start);
            core.Run(new SubmarineUpgradesModule_TryUpgradeHull { slotIndex = 0 }, Start);
            core.Run(new SubmarineUpgradesModule_TryUpgradeHull { slotIndex = 0 }, Start);

            // hull level 3 succeeds at 0.7; each blueprint adds the ValueAdd of the first
            // UpgradeBlueprintChances row whose MaxUpgradeValue is above the chance so far
            Assert.Equal(0.7m, upgrades.GetBlueprintChanceUpgrade(SubmarineBlueprintType.Hull, 0));
            // Worked: 0.7 plus 0.05 per blueprint gives 0.75 and 0.8. From 0.8 on, the step is
            // 0.02, so 3 blueprints give 0.82 and 10 give 0.8 + 8 × 0.02 = 0.96.
            Assert.Equal(0.75m, upgrades.GetBlueprintChanceUpgrade(SubmarineBlueprintType.Hull, 1));
            Assert.Equal(0.8m, upgrades.GetBlueprintChanceUpgrade(SubmarineBlueprintType.Hull, 2));
            Assert.Equal(0.82m, upgrades.GetBlueprintChanceUpgrade(SubmarineBlueprintType.Hull, 3));
            Assert.Equal(0.96m, upgrades.GetBlueprintChanceUpgrade(SubmarineBlueprintType.Hull, 10));
            // With 20 blueprints the result is 1, not the 1.16 that the 0.02 step alone would
            // give.
            Assert.Equal(1m, upgrades.GetBlueprintChanceUpgrade(SubmarineBlueprintType.Hull, 20));
            // The engine is still at level 0, and there the chance is 1.
            Assert.Equal(1m, upgrades.GetBlueprintChanceUpgrade(SubmarineBlueprintType.Engine, 5));
        }

        [Fact]
        public void UpgradeAlwaysSucceedsBelowLevelThreeAndAFailureRaisesTheNextChance()
        {
            // with the seed of "player-9" the first two tries at level 3 fail and the third succeeds
            var core = TestGame.NewCore("player-9");
            var upgrades = core.GetModule<SubmarineUpgradesModule>();
            var subs = core.GetModule<SubmarinesModule>();
            core.Run(new MoneyModule_BuyMoneyPacket { packetId = "bank_soft_10000" }, Start);
            core.Run(new BlueprintModule_AddSubmarineHullBlueprints { tier = 1, amount = 24 }, Start);

            core.Run(new SubmarineUpgradesModule_TryUpgradeHull { slotIndex = 0 }, Start);
            core.Run(new SubmarineUpgradesModule_TryUpgradeHull { slotIndex = 0 }, Start);
            // Levels 1 and 2 need no luck: both tries succeed and the failure bonus stays 0.
            Assert.Equal((2, 0f), (subs.GetSubmarine(0).HullLevel, subs.GetSubmarine(0).UpgradeChanceAdd));

            core.Run(new SubmarineUpgradesModule_TryUpgradeHull { slotIndex = 0 }, Start);
            // The first try at level 3 fails. The level stays 2 and UpgradeChanceAdd becomes 0.05,
            // which lifts the zero-blueprint chance from 0.7 to 0.75.
            Assert.Equal((2, 0.05f), (subs.GetSubmarine(0).HullLevel, subs.GetSubmarine(0).UpgradeChanceAdd));
            Assert.Equal(0.75m, upgrades.GetBlueprintChanceUpgrade(SubmarineBlueprintType.Hull, 0));

            core.Run(new SubmarineUpgradesModule_TryUpgradeHull { slotIndex = 0 }, Start);
            // A second failure adds another 0.05, for a bonus of 0.1 and a chance of 0.8.
            Assert.Equal((2, 0.1f), (subs.GetSubmarine(0).HullLevel, subs.GetSubmarine(0).UpgradeChanceAdd));
            Assert.Equal(0.8m, upgrades.GetBlueprintChanceUpgrade(SubmarineBlueprintType.Hull, 0));

            core.Run(new SubmarineUpgradesModule_TryUpgradeHull { slotIndex = 0 }, Start);
            // The success raises the hull to 3 and resets the bonus to 0.
            Assert.Equal((3, 0f), (subs.GetSubmarine(0).HullLevel, subs.GetSubmarine(0).UpgradeChanceAdd));
            // 100 + 150 for levels 1 and 2, then 200 for each of the three tries at level 3
            Assert.Equal(10000 - 850, core.GetModule<MoneyModule>().GetAmount(MoneyType.MoneyTypeIngame));
        }

        [Fact]
        public void UpgradeIsRefusedUnpaidAndRollsWithTheUpgradedSubmarinesChance()
        {
            var core = TestGame.NewCore();
            var subs = core.GetModule<SubmarinesModule>();
            var blueprints = core.GetModule<BlueprintModule>();
            core.Run(new BlueprintModule_AddSubmarineHullBlueprints { tier = 1, amount = 2 }, Start);

            // no money, then fewer than 2 + 1 blueprints, then a negative count
            core.Run(new SubmarineUpgradesModule_TryUpgradeHull { slotIndex = 0 }, Start);
            core.Run(new MoneyModule_BuyMoneyPacket { packetId = "bank_soft_10000" }, Start);
            core.Run(new SubmarineUpgradesModule_TryUpgradeHull { slotIndex = 0, blueprintsCount = 1 }, Start);
            core.Run(new SubmarineUpgradesModule_TryUpgradeHull { slotIndex = 0, blueprintsCount = -2 }, Start);
            // None of the three refused tries changed anything: the level is 0, both blueprints
            // are kept, and the wallet holds only the 10000 just bought.
            Assert.Equal(0, subs.GetSubmarine(0).HullLevel);
            Assert.Equal(2, blueprints.GetSubmarineBlueprintsAmount(SubmarineBlueprintType.Hull, 1));
            Assert.Equal(10000, core.GetModule<MoneyModule>().GetAmount(MoneyType.MoneyTypeIngame));

            // the active submarine's hull is at its last level; the one in slot 1 is upgraded
            subs.GetSubmarine(0).HullLevel = 5;
            // The level was written straight onto the object GetSubmarine returns, with no
            // command. The hard packet then pays for slot 1, which gets a new sub_west_1 at hull
            // level 0.
            core.Run(new MoneyModule_BuyMoneyPacket { packetId = "bank_hard_100" }, Start);
            core.Run(new SubmarinesModule_BuyNextSlot(), Start);
            core.Run(new SubmarinesModule_BuyAndEquipSubmarine { submarineDefId = "sub_west_1", slotIndex = 1 }, Start);
            core.Run(new SubmarineUpgradesModule_TryUpgradeHull { slotIndex = 1 }, Start);
            // The slot-1 hull reaches level 1, so the try rolled for slot 1's submarine instead of
            // being refused because the active one is at level 5.
            Assert.Equal(1, subs.GetSubmarine(1).HullLevel);
        }

        [Fact]
        public void SellingRefusesTheActiveSubmarineAndPaysBackTenPercentOfItsPrice()
        {
            var core = TestGame.NewCore();
            var money = core.GetModule<MoneyModule>();
            var subs = core.GetModule<SubmarinesModule>();
            for (var i = 0; i < 3; i++)
            {
                // Three packets give 300 hard, the price of sub_west_2 below.
                core.Run(new MoneyModule_BuyMoneyPacket { packetId = "bank_hard_100" }, Start);
            }
            core.Run(new MoneyModule_BuyMoneyPacket { packetId = "bank_soft_10000" }, Start);
            var active = subs.GetSubmarine(0).SerialId;

            // Selling the active submarine is refused: slot 0 keeps it and no soft is paid.
            core.Run(new SubmarinesModule_SaleSubmarine { serialId = active }, Start);
            Assert.Equal(active, subs.GetSubmarine(0).SerialId);
            Assert.Equal(10000, money.GetAmount(MoneyType.MoneyTypeIngame));

            // sub_west_2 costs 300 hard and, being premium, gets a new slot
            core.Run(new SubmarinesModule_BuyAndEquipSubmarine { submarineDefId = "sub_west_2", slotIndex = -1 }, Start);
            Assert.Equal(0, money.GetAmount(MoneyType.MoneyTypeReal));
            // Selling it repays 30 hard, ten percent of 300, and empties slot 1.
            core.Run(new SubmarinesModule_SaleSubmarine { serialId = subs.GetSubmarine(1).SerialId }, Start);
            Assert.Null(subs.GetSubmarine(1));
            Assert.Equal(30, money.GetAmount(MoneyType.MoneyTypeReal));

            // the command may sell from storage as well as from a slot
            var stored = core.Run<int>(new SubmarinesModule_BuySubmarine { submarineDefId = "sub_west_1" }, Start);
            core.Run(new SubmarinesModule_SaleSubmarine { serialId = stored }, Start);
            // 10000 soft, less 1500 for sub_west_1, plus 150 back on selling it; storage holds no
            // submarine afterwards.
            Assert.Equal(10000 - 1500 + 150, money.GetAmount(MoneyType.MoneyTypeIngame));
            Assert.Equal(0, core.GetModule<StorageModule>().CountByClass(ItemClass.Submarine));
        }

        [Fact]
        public void StorageMigrationLeavesAFilledSqliteStoreAlone()
        {
            TestGame.InSaveFolder(folder =>
            {
                var legacy = new DraviBex.SaveSystem.FileSystemStorage.Storage(folder);
                legacy.UserProfile = new UserProfile { Version = 1, PlayerId = "legacy-player" };
                legacy.AddCommand(SharedLogicCore.MakeCommand(new TutorialModule_SetStep { stepId = 3 }, Start));
                legacy.AddCommand(SharedLogicCore.MakeCommand(new TutorialModule_SetChapter { chapterId = 2 }, Start));
                legacy.SetString("PlayerId", "legacy-player");
                ContainerHolder.Container = new Container();
                // The first init finds the SQLite store empty and copies the legacy profile,
                // commands and string into it.
                StorageInitializer.TryInitStorage();

                // The legacy store is then changed in all three parts before a second init.
                legacy.UserProfile = new UserProfile { Version = 1, PlayerId = "changed" };
                legacy.AddCommand(SharedLogicCore.MakeCommand(new TutorialModule_SetFirstBattleFinished(), Start));
                legacy.SetString("PlayerId", "changed");
                // A fresh container each time, so the storage resolved below is the one the second
                // init registered.
                ContainerHolder.Container = new Container();
                StorageInitializer.TryInitStorage();
                var storage = ContainerHolder.Container.Resolve<IStorage>(null);

                // Every value is the first copy's, so the filled SQLite store was not written
                // over.
                Assert.Equal("legacy-player", storage.UserProfile.PlayerId);
                Assert.Equal(2, storage.LastCommandSerial);
                Assert.Equal("legacy-player", storage.GetString("PlayerId", string.Empty));
            });
        }

        [Fact]
        public void LegacyStoreHoldingOnlyThePlayerIdIsMigrated()
        {
            TestGame.InSaveFolder(folder =>
            {
                // The legacy store holds only the PlayerId string, with no profile and no
                // commands.
                new DraviBex.SaveSystem.FileSystemStorage.Storage(folder).SetString("PlayerId", "legacy-player");
                ContainerHolder.Container = new Container();
                StorageInitializer.TryInitStorage();
                var storage = ContainerHolder.Container.Resolve<IStorage>(null);

                Assert.Equal("legacy-player", storage.GetString("PlayerId", string.Empty));
                // The string is copied, while the profile stays null and the command serial stays
                // 0.
                Assert.Null(storage.UserProfile);
                Assert.Equal(0, storage.LastCommandSerial);
            });
        }

        /// <summary>
        /// Single throws when no offer, or more than one, has the id, so each call also checks that
        /// the id is unique.
        /// </summary>
        private static SpecialOfferState Offer(SubmarineSpecialOffersModule offers, string offerId)
        {
            return offers.GetCurrentOffers.Single(o => o.OfferId == offerId);
        }
    }
}
