/*
 * Checks module behaviour by running commands on TestGame cores at times offset from Start and
 * reading module getters. It also checks saving from three sides: the module bytes a core writes
 * into its profile, StorageInitializer's copy of a legacy file store into SQLite, and the
 * MessagePack array layout of the match messages. The last test rebuilds premium-shop lookups with
 * no core at all.
 */
using System;
using System.Linq;
using DraviBex.SaveSystem;
using DraviBex.SharedLogic;
using DraviBex.SharedLogic.Modules;
using MessagePack;
using Newtonsoft.Json.Linq;
using PlanetCommanderPlugin.DataTypes;
using S;
using UnityDI;
using Xunit;

namespace SharedLogic.Tests
{
    public class HangarOffersAndSaveTests
    {
        private static readonly DateTime Start = TestGame.Start;

        [Fact]
        public void SpecialOffers_UnlockedTypesFilledExpiredMarkedLeagueOfferAdded()
        {
            var core = TestGame.NewCore();
            var offers = core.GetModule<SubmarineSpecialOffersModule>();
            // Ids of the Trophy offer defs, so the league offer added below can be found without
            // naming it.
            var trophyIds = TestGame.LoadDefs().OfferDefs.Where(d => d.OfferType == OfferType.Trophy).Select(d => d.Id).ToList();

            core.Run(new SubmarineSpecialOffersModule_UpdateOffers(), Start);
            // The type is given as a string; West is appended after the default Starter and
            // Regular.
            core.Run(new SubmarineSpecialOffersModule_UnlockOfferType { type = "West" }, Start);
            core.Run(new SubmarineSpecialOffersModule_AddLagueOffer(), Start);

            Assert.Equal(new[] { OfferType.Starter, OfferType.Regular, OfferType.West }, offers.GetUnlockOffersType);
            // Exactly one current offer is a trophy offer, and it comes last, after the four that
            // the update and the unlock added.
            var leagueOffer = Assert.Single(offers.GetCurrentOffers, o => trophyIds.Contains(o.OfferId)).OfferId;
            Assert.Equal(new[] { "offer_boat", "offer_starter", "offer_regular", "offer_west", leagueOffer },
                offers.GetCurrentOffers.Select(o => o.OfferId));
            Assert.True(offers.HasLeagueOffer());

            // the trophy offer lasts 86400 s, the West one 172800 s
            core.Run(new SubmarineSpecialOffersModule_UpdateOffers(), Start.AddDays(1));
            // One day on, offer_starter and the trophy offer are marked viewed. offer_regular
            // lasts as long but is not marked, and offer_west and offer_boat are still live.
            Assert.Equal(new[] { "offer_starter", leagueOffer },
                offers.GetCurrentOffers.Where(o => o.IsView).Select(o => o.OfferId));
            // A viewed trophy offer no longer counts as a league offer.
            Assert.False(offers.HasLeagueOffer());
        }

        [Fact]
        public void Storage_RemoveItemReturnsCountRemoved()
        {
            var core = TestGame.NewCore();
            var storage = core.GetModule<StorageModule>();
            // The three blueprints become three items with their own serials; after two removals
            // only serials[2] is left.
            core.Run(new BlueprintModule_AddSubmarineHullBlueprints { tier = 1, amount = 3, source = "test", itemId = "" }, Start);
            var serials = storage.Items.Where(i => i.ItemClass == ItemClass.SubmarineBlueprint).Select(i => i.SerialId).ToList();

            Assert.Equal(1, core.Run<int>(new StorageModule_RemoveItem { serialId = serials[0] }, Start));
            Assert.Equal(1, core.Run<int>(new StorageModule_RemoveItem { serialId = serials[1] }, Start));
            // Removing a serial that is already gone returns 0 rather than failing.
            Assert.Equal(0, core.Run<int>(new StorageModule_RemoveItem { serialId = serials[0] }, Start));

            Assert.Equal(new[] { serials[2] },
                storage.Items.Where(i => i.ItemClass == ItemClass.SubmarineBlueprint).Select(i => i.SerialId));
        }

        [Fact]
        public void PremiumItemForHard_GivesRewardsAndSpendsPrice()
        {
            var core = TestGame.NewCore();
            var money = core.GetModule<MoneyModule>();
            // These 100 hard are the only money this core gets, so each balance below is what the
            // two purchases leave or give.
            core.Run(new MoneyModule_BuyMoneyPacket { packetId = "bank_hard_100" }, Start);

            // psi_keys: claim group claim_keys (3 keys, 100 soft), price sku_keys_hard (20 hard)
            core.Run(new SubmarinePremiumShopModule_BuyPremiumItemForHard { premiumItemId = "psi_keys" }, Start);
            core.Run(new SubmarinePremiumShopModule_BuyPremiumItemForHard { premiumItemId = "psi_keys" }, Start);

            // Worked: 100 − 2 × 20 = 60 hard, 2 × 100 = 200 soft and 2 × 3 = 6 keys.
            Assert.Equal(60, money.GetAmount(MoneyType.MoneyTypeReal));
            Assert.Equal(200, money.GetAmount(MoneyType.MoneyTypeIngame));
            Assert.Equal(6, money.GetAmount(MoneyType.MoneyTypeKeys));
        }

        [Fact]
        public void SubmarineUpgrades_SpendMoneyAndBlueprintsAndRaiseLevels()
        {
            var core = TestGame.NewCore();
            var money = core.GetModule<MoneyModule>();
            var blueprints = core.GetModule<BlueprintModule>();
            core.Run(new MoneyModule_BuyMoneyPacket { packetId = "bank_soft_10000" }, Start);
            // Six hull blueprints cover levels 1 and 2; two of each other kind cover one level
            // each.
            core.Run(new BlueprintModule_AddSubmarineBlueprints { blueprintType = SubmarineBlueprintType.Hull, tier = 1, amount = 6 }, Start);
            core.Run(new BlueprintModule_AddSubmarineEngineBlueprints { tier = 1, amount = 2 }, Start);
            core.Run(new BlueprintModule_AddSubmarineMainWeaponBlueprints { tier = 1, amount = 2 }, Start);
            core.Run(new BlueprintModule_AddSubmarineSecondWeaponBlueprints { tier = 1, amount = 2 }, Start);

            // sub_east_1 costs 1000 soft: level 1 takes 10% and 2 blueprints, level 2 15% and 4
            core.Run(new SubmarineUpgradesModule_TryUpgradeHull { slotIndex = 0 }, Start);
            // The generic TryUpgrade with type Hull is the second hull try, so the hull reaches
            // level 2.
            core.Run(new SubmarineUpgradesModule_TryUpgrade { submarineUpgradeType = SubmarineBlueprintType.Hull, slotIndex = 0 }, Start);
            core.Run(new SubmarineUpgradesModule_TryUpgradeEngine { slotIndex = 0 }, Start);
            core.Run(new SubmarineUpgradesModule_TryUpgradeMainWeapon { slotIndex = 0 }, Start);
            core.Run(new SubmarineUpgradesModule_TryUpgradeSecondWeapon { slotIndex = 0 }, Start);

            var submarine = core.GetModule<SubmarinesModule>().GetActiveSubmarine();
            Assert.Equal((2, 1, 1, 1), (submarine.HullLevel, submarine.EngineLevel, submarine.MainWeaponLevel, submarine.SecondWeaponLevel));
            // 10% of 1000 for each first level and 15% for the hull's second level leave 9450
            // soft.
            Assert.Equal(10000 - 100 - 150 - 3 * 100, money.GetAmount(MoneyType.MoneyTypeIngame));
            // The hull's 2 + 4 blueprints and the engine's 2 were all taken.
            Assert.Equal(0, blueprints.GetSubmarineBlueprintsAmount(SubmarineBlueprintType.Hull, 1));
            Assert.Equal(0, blueprints.GetSubmarineBlueprintsAmount(SubmarineBlueprintType.Engine, 1));

            core.Run(new SubmarineUpgradesModule_TryRefundBlueprints
            {
                costType = MoneyType.MoneyTypeIngame,
                costAmount = 50,
                bpType = SubmarineBlueprintType.Engine,
                submarineTier = 1,
                blueprintsAmount = 3,
            }, Start);
            // The refund takes its 50 soft cost and gives 3 tier-1 engine blueprints: 9450 − 50 =
            // 9400.
            Assert.Equal(9400, money.GetAmount(MoneyType.MoneyTypeIngame));
            Assert.Equal(3, blueprints.GetSubmarineBlueprintsAmount(SubmarineBlueprintType.Engine, 1));
        }

        [Fact]
        public void SubmarinesAndHangar_BuyPlaceSelectSellSlotsAndDailyBonus()
        {
            var core = TestGame.NewCore();
            var money = core.GetModule<MoneyModule>();
            var subs = core.GetModule<SubmarinesModule>();
            var storage = core.GetModule<StorageModule>();
            core.Run(new MoneyModule_BuyMoneyPacket { packetId = "bank_soft_10000" }, Start);
            core.Run(new MoneyModule_BuyMoneyPacket { packetId = "bank_hard_100" }, Start);
            var firstSerial = subs.GetSubmarine(0).SerialId;

            // The second slot costs 50 of the 100 hard.
            core.Run(new SubmarinesModule_BuyNextSlot(), Start);
            Assert.Equal(2, subs.SlotsCount);
            Assert.Equal(50, money.GetAmount(MoneyType.MoneyTypeReal));

            // BuySubmarine returns the new serial and puts the submarine in storage for 1500 soft.
            var serial = core.Run<int>(new SubmarinesModule_BuySubmarine { submarineDefId = "sub_west_1" }, Start);
            Assert.Equal(8500, money.GetAmount(MoneyType.MoneyTypeIngame));
            Assert.Equal(1, storage.CountByClass(ItemClass.Submarine));
            // Equipping moves it out of storage into slot 1.
            core.Run(new SubmarinesModule_EquipSubmarine { serialId = serial, slotIndex = 1 }, Start);
            Assert.Equal(serial, subs.GetSubmarine(1).SerialId);
            Assert.Equal(0, storage.CountByClass(ItemClass.Submarine));

            core.Run(new SubmarinesModule_SetActiveSubmarine { serialId = serial }, Start);
            Assert.Equal(1, subs.ActiveSubmarineIndex);
            // Prev and Next step the active index between the two filled slots.
            core.Run(new SubmarinesModule_PrevSubmarine(), Start);
            Assert.Equal(0, subs.ActiveSubmarineIndex);
            core.Run(new SubmarinesModule_NextSubmarine(), Start);
            Assert.Equal(1, subs.ActiveSubmarineIndex);

            // Buying sub_east_2 into the filled slot 0 costs 5000 soft and moves the first
            // submarine back to storage.
            core.Run(new SubmarinesModule_BuyAndEquipSubmarine { submarineDefId = "sub_east_2", slotIndex = 0 }, Start);
            Assert.Equal("sub_east_2", subs.GetSubmarine(0).ItemId);
            Assert.Equal(firstSerial, storage.Items.Single(i => i.ItemClass == ItemClass.Submarine).SerialId);
            Assert.Equal(3500, money.GetAmount(MoneyType.MoneyTypeIngame));

            // Slot 0 is not the active slot now, so its sale is allowed and repays 500, ten
            // percent of 5000.
            core.Run(new SubmarinesModule_SaleSubmarine { serialId = subs.GetSubmarine(0).SerialId }, Start);
            Assert.Null(subs.GetSubmarine(0));
            Assert.Equal(4000, money.GetAmount(MoneyType.MoneyTypeIngame));

            // The daily bonus of the submarine in slot 1 is one tier-1 blueprint, added to
            // storage.
            var bonus = core.Run<ChestsRewardDef>(new SubmarinesModule_ClaimSubmarineDailyBonus { serialId = serial }, Start);
            Assert.Equal(("bp", 1, 1), (bonus.ItemType, bonus.Tier, bonus.Amount));
            Assert.Equal(1, storage.CountByClass(ItemClass.SubmarineBlueprint));
            // Eleven hours after the claim the bonus is refused with null; at twelve hours it is
            // paid again.
            Assert.Null(core.Run<ChestsRewardDef>(new SubmarinesModule_ClaimSubmarineDailyBonus { serialId = serial }, Start.AddHours(11)));
            Assert.NotNull(core.Run<ChestsRewardDef>(new SubmarinesModule_ClaimSubmarineDailyBonus { serialId = serial }, Start.AddHours(12)));
            Assert.Equal(2, storage.CountByClass(ItemClass.SubmarineBlueprint));
        }

        [Fact]
        public void Fatigue_BattlesAddWearTimeRemovesItRepairCostsAndAdsTimeIsKept()
        {
            var core = TestGame.NewCore();
            var money = core.GetModule<MoneyModule>();
            var subs = core.GetModule<SubmarinesModule>();
            core.Run(new MoneyModule_BuyMoneyPacket { packetId = "bank_soft_10000" }, Start);

            // Four battles: the first two leave level 0, and the next two reach level 2.
            for (var i = 0; i < 4; i++)
            {
                core.Run(new SubmarinesModule_AddFatigue(), Start);
            }
            Assert.Equal(2, subs.GetSubmarine(0).FatigueLevel);

            // One hour is the 3600 s of one level, so level 2 falls to 1.
            core.Run(new SubmarinesModule_RecalcFatigue { slotIndex = 0 }, Start.AddHours(1));
            Assert.Equal(1, subs.GetSubmarine(0).FatigueLevel);

            // A repair at level 1 costs only price_fatigue_1, 50 soft.
            core.Run(new SubmarinesModule_ResetFatigue { slotIndex = 0, isFree = false }, Start.AddHours(1));
            Assert.Equal(0, subs.GetSubmarine(0).FatigueLevel);
            Assert.Equal(9950, money.GetAmount(MoneyType.MoneyTypeIngame));

            // The ads timestamp is set at Start, so an hour later 23 of the 24 hours remain.
            core.Run(new SubmarinesModule_SetAdsTimeStamp(), Start);
            // FatigueAdsCooldownHours is not in the Settings page: 24 h by default
            Assert.Equal(TimeSpan.FromHours(23), subs.GetAdsCooldown(Start.AddHours(1)));
        }

        [Fact]
        public void Tutorial_StateFollowsCommands()
        {
            // The core is built straight on this profile, so its module bytes can be read from the
            // profile after the commands.
            var profile = new UserProfile { PlayerId = "player-1" };
            var core = new SharedLogicCore(profile, TestGame.LoadDefs());

            core.Run(new TutorialModule_SetStep { stepId = 5 }, Start);
            core.Run(new TutorialModule_SetChapter { chapterId = 2 }, Start);
            core.Run(new TutorialModule_SetFirstBattleFinished(), Start);
            core.Run(new TutorialModule_SetIsFirstAfterBattleTutorial { value = true }, Start);
            core.Run(new TutorialModule_CompleteTutorialByIdSL { tutorialType = "Intro" }, Start);
            core.Run(new TutorialModule_CompleteTutorialByIdSL { tutorialType = "Hangar" }, Start);
            // Completing Hangar twice still leaves one entry, and resetting Intro removes Intro
            // from the list.
            core.Run(new TutorialModule_CompleteTutorialByIdSL { tutorialType = "Hangar" }, Start);
            core.Run(new TutorialModule_ResetTutorialByIdSL { tutorialType = "Intro" }, Start);

            // TutorialModule's state is read back from the profile's bytes under the module's type
            // name, which shows that the core wrote it there.
            var state = MessagePackSerializer.Deserialize<TutorialModuleState>(profile.ModuleStates["TutorialModule"]);
            Assert.Equal((5, 2, true, true), (state.StepId, state.ChapterId, state.FirstBattleFinished, state.IsFirstAfterBattleTutorial));
            Assert.Equal(new[] { "Hangar" }, state.CompletedTutorials.Select(t => t.Id));
            Assert.False(core.GetModule<TutorialModule>().IsTutorialCompleted("Intro"));
        }

        [Fact]
        public void SaveSystem_LegacyStoreIsCopiedIntoEmptySqliteStore()
        {
            TestGame.InSaveFolder(folder =>
            {
                // A core made over this profile fills its module states, which the legacy store
                // then saves as they are.
                var profile = new UserProfile { PlayerId = "legacy-player" };
                new SharedLogicCore(profile, TestGame.LoadDefs());
                // Two commands a minute apart, kept so that their ids and bytes can be compared
                // after the copy.
                var step = SharedLogicCore.MakeCommand(new TutorialModule_SetStep { stepId = 3 }, Start);
                var chapter = SharedLogicCore.MakeCommand(new TutorialModule_SetChapter { chapterId = 2 }, Start.AddMinutes(1));
                var legacy = new DraviBex.SaveSystem.FileSystemStorage.Storage(folder);
                legacy.UserProfile = profile;
                legacy.AddCommand(step);
                legacy.AddCommand(chapter);
                legacy.SetString("PlayerId", "legacy-player");

                // A new container, so that TryInitStorage registers the storage it picks, which is
                // read back below.
                ContainerHolder.Container = new Container();
                StorageInitializer.TryInitStorage();
                var storage = ContainerHolder.Container.Resolve<IStorage>(null);

                Assert.IsType<DraviBex.SaveSystem.SQLiteStorage.Storage>(storage);
                // The copy's Version reads 1, although the profile was built with its default of
                // 0.
                Assert.Equal((1, "legacy-player"), (storage.UserProfile.Version, storage.UserProfile.PlayerId));
                Assert.Equal(profile.ModuleStates["TutorialModule"], storage.UserProfile.ModuleStates["TutorialModule"]);
                Assert.Equal(2, storage.LastCommandSerial);
                // Serials run from 1 in the order the legacy store received the commands.
                var commands = storage.GetCommands(1, 2);
                Assert.Equal(new[] { step.CommandId, chapter.CommandId }, commands.Select(c => c.CommandId));
                Assert.Equal(chapter.CommandData, commands[1].CommandData);
                Assert.Equal("legacy-player", storage.GetString("PlayerId", string.Empty));
            });
        }

        [Fact]
        public void MatchMessages_KeepKeyLayoutThroughMessagePack()
        {
            // Only LoadLevel, FinishMatch and SequenceNo are set, so every other key serializes as
            // nil.
            var server = new PhotonServerMessage
            {
                LoadLevel = new LoadLevel { LevelName = "Arena" },
                FinishMatch = new FinishMatch { Team0Score = 3, Team1Score = 5, BattleEndType = "Time" },
                SequenceNo = 42,
            };
            var serverBytes = MessagePackSerializer.Serialize(server);
            // ConvertToJson shows the MessagePack array as JSON, so each index is a key of
            // PhotonServerMessage.
            var serverArray = JArray.Parse(MessagePackSerializer.ConvertToJson(serverBytes));
            // The array has 16 entries, keys 0 to 15. Key 0 is nil. LoadLevel sits at key 2 as its
            // own array, with its key 0 nil and LevelName at key 1. SequenceNo is at key 15.
            Assert.Equal(16, serverArray.Count);
            Assert.Equal(JTokenType.Null, serverArray[0].Type);
            Assert.Equal("[null,\"Arena\"]", serverArray[2].ToString(Newtonsoft.Json.Formatting.None));
            Assert.Equal(42, (int)serverArray[15]);
            var back = MessagePackSerializer.Deserialize<PhotonServerMessage>(serverBytes);
            Assert.Equal(("Arena", 42), (back.LoadLevel.LevelName, back.SequenceNo));
            Assert.Equal((3, 5, "Time"), (back.FinishMatch.Team0Score, back.FinishMatch.Team1Score, back.FinishMatch.BattleEndType));

            var client = new PhotonClientMessage
            {
                ReportShipSlots = new ReportShipSlots { PhotonViewId = 7, Slots = 4, Team = 1, ActorNr = 2, PlayerGuid = new byte[] { 1, 2, 3 } },
                Reconnected = new Reconnected { LastSeenCommandNo = 99 },
            };
            var clientBytes = MessagePackSerializer.Serialize(client);
            var clientArray = JArray.Parse(MessagePackSerializer.ConvertToJson(clientBytes));
            // The client message spans keys 0 to 14, with Reconnected at key 14 holding
            // LastSeenCommandNo at its key 1.
            Assert.Equal(15, clientArray.Count);
            Assert.Equal(JTokenType.Null, clientArray[0].Type);
            Assert.Equal("[null,99]", clientArray[14].ToString(Newtonsoft.Json.Formatting.None));
            var clientBack = MessagePackSerializer.Deserialize<PhotonClientMessage>(clientBytes);
            var slots = clientBack.ReportShipSlots;
            Assert.Equal((7, 4, 1, 2), (slots.PhotonViewId, slots.Slots, slots.Team, slots.ActorNr));
            // The byte array survives the round trip element by element.
            Assert.Equal(new byte[] { 1, 2, 3 }, slots.PlayerGuid);
            Assert.Equal(99, clientBack.Reconnected.LastSeenCommandNo);
        }

        [Fact]
        public void PremiumShopDefinitionsContainer_RebuildsLookupsOfItsDefinitions()
        {
            var defs = new PremiumShopTestDefinitions();
            var keys = new PremiumShopItemDef { Id = "psi_keys", SkuId = "sku_keys" };
            defs.PremiumShopItemDefs.Add(keys);
            defs.PremiumShopItemDefs.Add(new PremiumShopItemDef { Id = "psi_gold", SkuId = "sku_gold" });
            defs.OfferDefs.Add(new OfferDef { Id = "offer_west", OfferType = OfferType.West });
            // The container holds the definitions, and its OnAfterDeserialize rebuilds their
            // dictionaries from the lists.
            var container = new PremiumShopDefinitionsContainer { SharedLogicDefs = defs };

            container.OnAfterDeserialize();

            // The keys follow the order in which the defs were added.
            Assert.Equal(new[] { "psi_keys", "psi_gold" }, defs.PremiumShopItemDefDict.Keys);
            // The lookup holds the same def object, not a copy.
            Assert.Same(keys, defs.PremiumShopItemDefDict["psi_keys"]);
            // Offer defs are looked up by Id as well.
            Assert.Equal(OfferType.West, defs.OfferDefDict["offer_west"].OfferType);
        }
    }
}
