/*
 * Exercises a SharedLogicCore end to end: profile creation and version upgrade, definitions loaded
 * from data/defs.json and updated from page JSON, then battle rewards, blueprints, chests, module
 * slots, daily rewards, energy, levels, leagues and lockers. Each test builds its own core and
 * sends command objects through core.Run with a timestamp. Query commands return a value typed by
 * Run<T>, and other results are read from modules through GetModule. Several tests build a second
 * core over the same UserProfile to check that saved state is read back on construction. The
 * helpers at the end build a minimal winning result, sum chest rewards of one item type and count
 * modules aboard the starting submarine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using DraviBex.Serialization;
using DraviBex.ServerClientUtils;
using DraviBex.SharedLogic;
using DraviBex.SharedLogic.Modules;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using S;
using Xunit;

namespace SharedLogic.Tests
{
    public class ProfileBattleAndProgressTests
    {
        /// <summary>
        /// Every timestamp in these tests is an offset from this shared moment.
        /// </summary>
        private static readonly DateTime Start = TestGame.Start;

        [Fact]
        public void NewProfileGetsDefaultStatesAndVersionZeroIsUpgradedOnce()
        {
            var profile = new UserProfile { PlayerId = "player-1" };
            var core = new SharedLogicCore(profile, TestGame.LoadDefs());

            // A new profile starts with sub_east_1, one repair module, one basic torpedo, 5 battle
            // energy and 3 survival energy.
            Assert.Equal("sub_east_1", core.GetModule<SubmarinesModule>().GetSubmarine(0).ItemId);
            var storage = core.GetModule<StorageModule>();
            Assert.Equal(1, storage.CountItemsById("mod_repair_1"));
            Assert.Equal(1, storage.CountItemsById("torp_basic_1"));
            Assert.Equal(5, core.Run<EnergyState>(new EnergyModule_GetEnergyState { energyType = EnergyType.Battle }, Start).Amount);
            Assert.Equal(3, core.Run<EnergyState>(new EnergyModule_GetEnergyState { energyType = EnergyType.Survival }, Start).Amount);
            var identity = core.GetModule<PlayerIdentity>();
            // The default name is Player followed by four digits, and the secret has 16
            // characters.
            Assert.Matches("^Player[0-9]{4}$", identity.PlayerName);
            Assert.Equal(16, identity.Secret.Length);
            // Building the core on a new profile sets its Version to 1.
            Assert.Equal(1, profile.Version);

            core.Run(new PlayerIdentity_SetPlayerName { name = "Captain" }, Start);
            // A second core over the same profile reads the saved identity, and setting a name has
            // turned NameFromSocialAllowed off.
            var again = new SharedLogicCore(profile, TestGame.LoadDefs()).GetModule<PlayerIdentity>();
            Assert.False(again.NameFromSocialAllowed);

            // Forcing Version back to 0 makes the next core run the upgrade again:
            // NameFromSocialAllowed turns back on, the name is kept and Version returns to 1.
            profile.Version = 0;
            var upgraded = new SharedLogicCore(profile, TestGame.LoadDefs()).GetModule<PlayerIdentity>();
            Assert.True(upgraded.NameFromSocialAllowed);
            Assert.Equal("Captain", upgraded.PlayerName);
            Assert.Equal(1, profile.Version);
        }

        [Fact]
        public void EveryPageLandsInItsListAndLookupAndAMissingPageKeepsTheOldValue()
        {
            // Each top-level property of the raw JSON is a page holding an array of rows.
            var pages = JObject.Parse(File.ReadAllText(Paths.Repo("data/defs.json")));
            var defs = TestGame.LoadDefs();

            // Every public field of Definitions marked with GooglePageRefAttribute must hold as
            // many entries as its page has rows. The field name is the failure message, and the
            // cast assumes each marked field is a collection.
            foreach (var field in typeof(Definitions).GetFields())
            {
                var page = field.GetCustomAttribute<GooglePageRefAttribute>();
                if (page != null)
                {
                    var expected = ((JArray)pages[page.PageName]).Count;
                    Assert.True(expected == ((ICollection)field.GetValue(defs)).Count, field.Name);
                }
            }

            var counts = new[] { defs.BotPresetDefsDict.Count, defs.PushNotificationDefsDict.Count, defs.QuestRequiriementDefDict.Count, defs.EnergyDefsDict.Count, defs.SurviveModeWavesDefsDict.Count, defs.PerkDefDict.Count };
            Assert.Equal(new[] { 2, 2, 2, 2, 3, 5 }, counts);
            Assert.Equal(150, defs.SurviveModeRewardsDefsDict[100].Silver);
            var income = defs.PerkDefDict["perk_income"];
            Assert.Equal(new[] { 1.1f, 1.1f, 1f }, new[] { income.MoneyBonus, income.ExpBonus, income.Health });
            Assert.Equal(1.2f, defs.PerkDefDict["perk_sonar"].SonarRadius);

            // DefsData keeps two parallel lists, page names and compact JSON, filled in the same
            // order; Leagues is left out so the update sees a missing page.
            var data = new DefsData();
            foreach (var page in pages.Properties().Where(p => p.Name != "Leagues"))
            {
                data.PageName.Add(page.Name);
                data.Json.Add(page.Value.ToString(Formatting.None));
            }

            var oldLeagues = defs.LeagueDefs;
            // UpdateDefinitions reports a missing page on the console, so output is captured here
            // and restored in finally even if the update throws.
            var log = new StringWriter();
            var console = Console.Out;
            Console.SetOut(log);
            try
            {
                DefinitionsUtils.UpdateDefinitions(data, defs);
            }
            finally
            {
                Console.SetOut(console);
            }

            Assert.Contains("Can't find page: attr.PageName Leagues", log.ToString());
            // The missing page leaves the very same LeagueDefs object in place, and its lookup
            // keeps all 3 leagues.
            Assert.Same(oldLeagues, defs.LeagueDefs);
            Assert.Equal(3, defs.LeagueDefDict.Count);
        }

        [Fact]
        public void AWinWithMatchEndPaysMoneyExperienceAndLeaguePointsOnce()
        {
            var core = TestGame.NewCore();
            // NewResult has no player stats and no team scores, so the reward is the base values
            // alone.
            core.Run(new BattleResultsModule_RegisterResult { battleResult = NewResult("m1") }, Start);
            core.Run(new BattleResultsModule_MatchEnd { matchEnd = new MatchEnd { MatchId = "m1", Result = MatchResult.Win } }, Start);
            core.Run(new BattleResultsModule_GiveRewards { matchId = "m1" }, Start);

            var result = core.GetModule<BattleResultsModule>().Results.Single();
            // level 1: BattleRewards "1" (BaseMoneyWin 200, BaseExpWin 100), sub_east_1 WinTrophy 10
            Assert.Equal(200, result.Money);
            Assert.Equal(100, result.Experience);
            Assert.Equal(10, result.LeaguePoints);

            // The second claim of the same match pays nothing, which is why the soft balance is
            // 400 and not 600.
            core.Run(new BattleResultsModule_ClaimReward { matchId = "m1" }, Start);
            core.Run(new BattleResultsModule_ClaimReward { matchId = "m1" }, Start);

            Assert.Empty(core.GetModule<BattleResultsModule>().Results);
            // 200 for the battle, 200 from reward_lvl_2 for reaching level 2
            Assert.Equal(400, core.GetModule<MoneyModule>().GetAmount(MoneyType.MoneyTypeIngame));
            // The 100 experience reaches level 2, which adds the reward_lvl_2 money counted above.
            Assert.Equal(100, core.GetModule<ExperienceModule>().Exp);
            Assert.Equal(10, core.GetModule<LeaguesModule>().Points);
        }

        [Fact]
        public void BlueprintCommandsPutThatManyBlueprintsOfTypeAndTierInStorage()
        {
            var core = TestGame.NewCore();
            // The typed commands and the generic command with a type both add into the same count:
            // hull tier 1 gets 3 + 2 = 5.
            core.Run(new BlueprintModule_AddSubmarineHullBlueprints { tier = 1, amount = 3 }, Start);
            core.Run(new BlueprintModule_AddSubmarineEngineBlueprints { tier = 2, amount = 2 }, Start);
            core.Run(new BlueprintModule_AddSubmarineMainWeaponBlueprints { tier = 1, amount = 4 }, Start);
            core.Run(new BlueprintModule_AddSubmarineSecondWeaponBlueprints { tier = 2, amount = 1 }, Start);
            core.Run(new BlueprintModule_AddSubmarineBlueprints { blueprintType = SubmarineBlueprintType.Hull, tier = 1, amount = 2 }, Start);

            var blueprints = core.GetModule<BlueprintModule>();
            Assert.Equal(5, blueprints.GetSubmarineBlueprintsAmount(SubmarineBlueprintType.Hull, 1));
            Assert.Equal(2, blueprints.GetSubmarineBlueprintsAmount(SubmarineBlueprintType.Engine, 2));
            Assert.Equal(4, blueprints.GetSubmarineBlueprintsAmount(SubmarineBlueprintType.MainWeapon, 1));
            Assert.Equal(1, blueprints.GetSubmarineBlueprintsAmount(SubmarineBlueprintType.SecondWeapon, 2));
            // Storage counts every blueprint item across the four types and both tiers: 3 + 2 + 4
            // + 1 + 2 = 12.
            Assert.Equal(12, core.GetModule<StorageModule>().CountByClass(ItemClass.SubmarineBlueprint));
        }

        [Fact]
        public void ChestsDrawOneRewardPerPoolAndGiveThem()
        {
            var core = TestGame.NewCore();
            var common = core.Run<List<ChestsRewardDef>>(new ChestModule_GiveChestById { chestId = "chest_common" }, Start);
            // A rarity-1 chest draws one reward from each of its three pools, and the third one
            // comes from bp_hull_1, module_rare or premium_7.
            var rare = core.Run<List<ChestsRewardDef>>(new ChestModule_GiveChestByRarity { chestRarity = 1 }, Start);

            Assert.Equal(2, common.Count);
            Assert.Equal(3, rare.Count);
            Assert.Contains(rare[2].Tag, new[] { "bp_hull_1", "module_rare", "premium_7" });
            var all = common.Concat(rare).ToList();
            // Every reward that is not a currency must name the item it gives.
            Assert.All(all.Where(r => !r.ItemType.EndsWith("_currency")), r => Assert.False(string.IsNullOrEmpty(r.ItemId)));

            var money = core.GetModule<MoneyModule>();
            // The test does not fix which rewards are drawn, so each balance is compared with the
            // sum of what was drawn; a new profile holds none of these currencies.
            Assert.Equal(Sum(all, "soft_currency"), money.GetAmount(MoneyType.MoneyTypeIngame));
            Assert.Equal(Sum(all, "hard_currency"), money.GetAmount(MoneyType.MoneyTypeReal));
            Assert.Equal(Sum(all, "key_currency"), money.GetAmount(MoneyType.MoneyTypeKeys));
            var storage = core.GetModule<StorageModule>();
            Assert.Equal(Sum(all, "bp"), storage.CountByClass(ItemClass.SubmarineBlueprint));
            // the 2 default modules plus those given
            Assert.Equal(2 + Sum(all, "module") + Sum(all, "torpedo") + Sum(all, "emblem"), storage.CountByClass(ItemClass.ConsumableModule));
            // Premium is active exactly when some premium reward was drawn.
            Assert.Equal(Sum(all, "premium") > 0, core.GetModule<PremiumModule>().IsPremiumActive(Start));
        }

        [Fact]
        public void ModulesMoveBetweenStorageAndSubmarineSlots()
        {
            var core = TestGame.NewCore();
            var consumables = core.GetModule<ConsumableModule>();
            var serial = core.GetModule<SubmarinesModule>().GetSubmarine(0).SerialId;

            // One default repair module plus the 3 added makes 4 in storage.
            core.Run(new ConsumableModule_AddModule { moduleId = "mod_repair_1", amount = 3 }, Start);
            Assert.Equal(4, consumables.GetConsumableAmount("mod_repair_1"));

            // sub_east_1 takes at most 3 of this module, so 3 go aboard and 1 stays behind.
            core.Run(new ConsumableModule_EquipModule { submarineSerialId = serial, moduleId = "mod_repair_1", slotIndex = 0 }, Start);
            Assert.Equal(3, OnBoard(core, "mod_repair_1"));
            Assert.Equal(1, consumables.GetConsumableAmount("mod_repair_1"));

            // Consuming removes one aboard without touching storage.
            core.Run(new ConsumableModule_ConsumeModule { submarineSerialId = serial, moduleId = "mod_repair_1" }, Start);
            Assert.Equal(2, OnBoard(core, "mod_repair_1"));
            // Refill tops the slot back up to 3 from storage, using the last one there.
            core.Run(new ConsumableModule_Refill { submarineSerialId = serial }, Start);
            Assert.Equal(3, OnBoard(core, "mod_repair_1"));
            Assert.Equal(0, consumables.GetConsumableAmount("mod_repair_1"));

            core.Run(new ConsumableModule_AddModule { moduleId = "mod_armor_1", amount = 2 }, Start);
            // ChangeModule sends all 3 repair modules back to storage and puts both armor modules
            // aboard, 2 being under the limit of 3.
            core.Run(new ConsumableModule_ChangeModule { submarineSerialId = serial, unequipModuleId = "mod_repair_1", equipModuleId = "mod_armor_1", slotIndex = 0 }, Start);
            Assert.Equal(0, OnBoard(core, "mod_repair_1"));
            Assert.Equal(2, OnBoard(core, "mod_armor_1"));
            Assert.Equal(3, consumables.GetConsumableAmount("mod_repair_1"));

            // Unequip returns how many modules went back to storage.
            var returned = core.Run<int>(new ConsumableModule_UnequipModule { submarineSerialId = serial, moduleId = "mod_armor_1", slotIndex = 0 }, Start);
            Assert.Equal(2, returned);
            Assert.Equal(2, consumables.GetConsumableAmount("mod_armor_1"));

            core.Run(new ConsumableModule_AddModule { moduleId = "emblem_money_1", amount = 1 }, Start);
            core.Run(new ConsumableModule_EquipModule { submarineSerialId = serial, moduleId = "emblem_money_1", slotIndex = 3 }, Start);
            // Spending emblems removes the equipped emblem and does not return it to storage.
            core.Run(new ConsumableModule_SpendEmblems(), Start);
            Assert.Equal(0, OnBoard(core, "emblem_money_1"));
            Assert.Equal(0, consumables.GetConsumableAmount("emblem_money_1"));
        }

        [Fact]
        public void DailyRewardIsGivenOnceADayAndTheStreakFollowsTheDays()
        {
            var core = TestGame.NewCore();
            // Refresh returns the day that can be claimed, or 0 once today's reward is taken.
            Assert.Equal(1, core.Run<int>(new DailyRewardModule_Refresh(), Start));

            var day1 = core.Run<ChestsRewardDef>(new DailyRewardModule_ClaimRewards { withBonus = false }, Start);
            Assert.Equal("cr_soft_100", day1.Id);
            Assert.Equal(100, core.GetModule<MoneyModule>().GetAmount(MoneyType.MoneyTypeIngame));
            Assert.Equal(0, core.Run<int>(new DailyRewardModule_Refresh(), Start.AddHours(5)));

            // After SetDay 3, the next day's claim gives day 4, cr_soft_500, making 100 + 500 =
            // 600.
            core.Run(new DailyRewardsConcreteModule_SetDay { day = 3 }, Start.AddHours(6));
            var day4 = core.Run<ChestsRewardDef>(new DailyRewardModule_ClaimRewards { withBonus = false }, Start.AddDays(1));
            Assert.Equal("cr_soft_500", day4.Id);
            Assert.Equal(600, core.GetModule<MoneyModule>().GetAmount(MoneyType.MoneyTypeIngame));

            // The reset also clears the claim made an hour earlier, so Refresh offers day 1 again
            // on the same day.
            core.Run(new DailyRewardModule_ResetRewards(), Start.AddDays(1).AddHours(1));
            Assert.Equal(1, core.Run<int>(new DailyRewardModule_Refresh(), Start.AddDays(1).AddHours(2)));
        }

        [Fact]
        public void EnergySpendsIsAddedForANewTypeAndIsBoughtBackForItsPrice()
        {
            // With Survival removed from the list, OnAfterDeserialize rebuilds the lookups from
            // the lists so they agree.
            var partial = TestGame.LoadDefs();
            partial.EnergyDefsList.RemoveAll(d => d.EnergyType == EnergyType.Survival);
            partial.OnAfterDeserialize();
            var profile = new UserProfile { PlayerId = "player-1" };
            var old = new SharedLogicCore(profile, partial);
            // A core built on these definitions makes no survival state, so the lookup throws.
            Assert.Throws<KeyNotFoundException>(() => old.Run<EnergyState>(new EnergyModule_GetEnergyState { energyType = EnergyType.Survival }, Start));

            var core = new SharedLogicCore(profile, TestGame.LoadDefs());
            // The same profile under full definitions gets a survival state added with only its
            // type set, and it reports the full 3.
            core.Run(new EnergyModule_AddEnergyState { energyState = new EnergyState { StateEnergyType = EnergyType.Survival } }, Start);
            Assert.Equal(3, core.Run<EnergyState>(new EnergyModule_GetEnergyState { energyType = EnergyType.Survival }, Start).Amount);

            core.Run(new EnergyModule_Spend { energyType = EnergyType.Battle, amount = 4 }, Start);
            core.Run(new EnergyModule_Spend { energyType = EnergyType.Survival, amount = 2 }, Start);
            var energy = core.GetModule<EnergyModule>();
            Assert.Equal(1, energy.GetCurrentAmount(EnergyType.Battle, Start));
            Assert.Equal(1, energy.GetCurrentAmount(EnergyType.Survival, Start));

            // Restoring battle energy costs price_energy, 10 of the real currency.
            var price = core.Run<PriceDef>(new EnergyModule_GetRestorePrice { energyType = EnergyType.Battle }, Start);
            Assert.Equal(("price_energy", MoneyType.MoneyTypeReal, 10), (price.Id, price.CurrencyType, price.CurrencyAmount));

            core.Run(new MoneyModule_BuyMoneyPacket { packetId = "bank_hard_100" }, Start);
            // BuyFullEnergy takes the 10 out of the 100 just bought, while SetFullEnergy refills
            // survival at no charge, so 90 remains.
            core.Run(new EnergyModule_BuyFullEnergy { energyType = EnergyType.Battle, time = Start.Ticks }, Start);
            core.Run(new EnergyModule_SetFullEnergy { energyType = EnergyType.Survival, time = Start.Ticks }, Start);
            Assert.Equal(5, energy.GetCurrentAmount(EnergyType.Battle, Start));
            Assert.Equal(3, energy.GetCurrentAmount(EnergyType.Survival, Start));
            Assert.Equal(90, core.GetModule<MoneyModule>().GetAmount(MoneyType.MoneyTypeReal));
        }

        [Fact]
        public void LevelRisesWithExperienceWithRewardsLockersAndLevelsToClaim()
        {
            var core = TestGame.NewCore();
            var experience = core.GetModule<ExperienceModule>();

            // 150 experience is past the level 2 threshold of 100, and it opens the level_2
            // locker.
            core.Run(new ExperienceModule_AddExperience { delta = 150 }, Start);
            Assert.Equal(2, experience.Level);
            Assert.False(core.GetModule<LockerModule>().IsLocked("level_2"));

            // SetLevel sets Exp to that level's threshold, 300 for level 3.
            core.Run(new ExperienceModule_SetLevel { level = 3 }, Start);
            Assert.Equal(300, experience.Exp);
            Assert.Equal(3, experience.Level);

            core.Run(new ExperienceModule_AddExperience { delta = 700 }, Start);
            Assert.Equal(1000, experience.Exp);
            // the last row caps Level: the table's rows count less one
            Assert.Equal(4, experience.Level);
            // reward_lvl_2..5: soft 200+300+400+500, hard 5+5+10+10
            Assert.Equal(1400, core.GetModule<MoneyModule>().GetAmount(MoneyType.MoneyTypeIngame));
            Assert.Equal(30, core.GetModule<MoneyModule>().GetAmount(MoneyType.MoneyTypeReal));
            Assert.Equal(new[] { 2, 3, 4, 5 }, experience.GetLevelsToClaim);

            // Levels are claimed one by one in any order, and the rest stay listed.
            core.Run(new ExperienceModule_LevelClaimed { level = 2 }, Start);
            core.Run(new ExperienceModule_LevelClaimed { level = 4 }, Start);
            Assert.Equal(new[] { 3, 5 }, experience.GetLevelsToClaim);
        }

        [Fact]
        public void LeaguePointsAddUpAndASeasonRewardIsGivenOnce()
        {
            var core = TestGame.NewCore();
            // Each score is added to the running total: 30 + 12 = 42.
            core.Run(new LeaguesModule_ScoreSL { score = 30 }, Start);
            core.Run(new LeaguesModule_ScoreSL { score = 12 }, Start);
            Assert.Equal(42, core.GetModule<LeaguesModule>().Points);

            // Builds the season end for league_1 and returns the rewards given, or null when none
            // are.
            List<ChestsRewardDef> Claim(int season, int position)
            {
                var info = new SeasonEndInfo { SeasonIndex = season, LeagueId = "league_1", Position = position };
                return core.Run<List<ChestsRewardDef>>(new LeaguesModule_ClaimRewards { seasonEndInfo = info }, Start);
            }

            Assert.Equal(3, Claim(1, 5).Count); // lr_1_top10: chest_rare, three pools
            // Claiming the same season again returns null.
            Assert.Null(Claim(1, 5));
            Assert.Equal(2, Claim(2, 50).Count); // lr_1_top100: chest_common, two pools
            // Season 3 has not been claimed, yet position 500 still gets null.
            Assert.Null(Claim(3, 500));
        }

        [Fact]
        public void LockerGroupsUnlockByCommandAndPremiumAndShownSubmarinesLeaveTheNewList()
        {
            var core = TestGame.NewCore();
            var lockers = core.GetModule<LockerModule>();
            Assert.True(lockers.IsLocked("sub_east_2"));
            Assert.True(lockers.IsLocked("sub_west_1"));

            core.Run(new LockerModule_Unlock { lockerGroupId = "sub_east_2" }, Start);
            // Unlocking by the premium submarine sub_west_2 opens the sub_west_1 locker.
            core.Run(new LockerModule_UnlockByPremium { premiumId = "sub_west_2" }, Start);
            Assert.False(lockers.IsLocked("sub_east_2"));
            Assert.False(lockers.IsLocked("sub_west_1"));
            // Both newly opened submarines are listed as unlocked and not yet shown.
            Assert.True(lockers.IsUnlockedSubmarine("sub_east_2"));
            Assert.True(lockers.IsUnlockedSubmarine("sub_west_1"));

            // Showing sub_east_2 removes it from that list and leaves sub_west_1 listed.
            core.Run(new LockerModule_OnSubmarineShown { submarineId = "sub_east_2" }, Start);
            Assert.False(lockers.IsUnlockedSubmarine("sub_east_2"));
            Assert.True(lockers.IsUnlockedSubmarine("sub_west_1"));
        }

        /// <summary>
        /// A win for sub_east_1 with all multipliers at 1 and a local player without stats;
        /// GameMode and both team scores keep their defaults.
        /// </summary>
        private static BattleResult NewResult(string matchId)
        {
            return new BattleResult
            {
                MatchId = matchId,
                Win = true,
                FatigueMultiplier = 1,
                XpMultiplier = 1,
                MoneyMultiplier = 1,
                TrophyMultiplier = 1,
                submarineId = "sub_east_1",
                PlayerStats = new List<PlayerScores> { new PlayerScores { id = 1, isLocalPlayer = true } },
            };
        }

        private static int Sum(IEnumerable<ChestsRewardDef> rewards, string itemType)
        {
            // Matches ItemType exactly and gives 0 when no reward has that type.
            return rewards.Where(r => r.ItemType == itemType).Sum(r => r.Amount);
        }

        private static int OnBoard(SharedLogicCore core, string moduleId)
        {
            var modules = core.GetModule<SubmarinesModule>().GetSubmarine(0).Modules;
            // A null module list counts as none aboard.
            return modules == null ? 0 : modules.Count(m => m.ItemId == moduleId);
        }
    }
}
