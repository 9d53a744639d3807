/*
 * Checks the numeric rules behind battle and survival rewards, the reward breakdown, blueprint
 * reward tiers, energy refill and refusal, daily reward streaks, module slot limits and locker
 * unlocking. Each test builds its own core from the test definitions and drives it through
 * core.Run with a command object and a timestamp. It then reads the outcome back through GetModule
 * or a query command. The private helpers at the end wrap the command sequences. End must register
 * a result before sending its match end, and it reads back the stored result by match id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DraviBex.ConcreteSharedLogic.Modules.LockerModule;
using DraviBex.SharedLogic;
using DraviBex.SharedLogic.Modules;
using MessagePack;
using S;
using Xunit;

namespace SharedLogic.Tests
{
    public class ProfileBattleAndProgressRuleTests
    {
        /// <summary>
        /// Every timestamp below is an offset from this one moment, so energy refill and daily
        /// reward assertions depend on these exact offsets.
        /// </summary>
        private static readonly DateTime Start = TestGame.Start;

        [Fact]
        public void BattleRewardsComeFromTheLevelRowTheSubmarineTrophiesAndThePerformance()
        {
            var core = TestGame.NewCore();

            // End fixes the local player's stats at 2 kills, 2 assists, 1 point, 1 module and 1
            // torpedo, which are the numbers the formula below uses.
            var win = End(core, "win", MatchResult.Win, 0, 30, 10);
            // level 1 row: 100 + (2 kills + 0.35 * 2 assists + 1 point) * 100 * 0.1 + (1 module + 1 torpedo) * 100 * 0.05
            Assert.Equal(147, win.Experience);
            // 200 * (1 + (30 - 10) / 100)
            Assert.Equal(240, win.Money);
            // TrophyMultiplier is 1 in End, so the 10 league points are the submarine's trophy
            // value unchanged.
            Assert.Equal(10, win.LeaguePoints);

            // Claiming pays the 147 experience, which crosses 100 and takes the player to level 2,
            // so the loss below is priced from the level 2 row.
            core.Run(new BattleResultsModule_ClaimReward { matchId = "win" }, Start);
            Assert.Equal(2, core.GetModule<ExperienceModule>().Level);

            var lose = End(core, "lose", MatchResult.Lose, 0, 30, 10);
            // level 2 row: 50 + 3.7 * 50 * 0.1 + 2 * 50 * 0.05 = 73.5; no score bonus on a loss
            Assert.Equal(73, lose.Experience);
            Assert.Equal(100, lose.Money);
            Assert.Equal(2, lose.LeaguePoints);
        }

        [Fact]
        public void SurvivalRewardsTakeTheRowOfTheLargestMinScoreNotAboveTheScore()
        {
            var core = TestGame.NewCore();
            // BattleResult.GameMode is an int, so the enum is cast once here.
            var mode = (int)GameMode.Survive;

            // Nothing is claimed between these three matches, so the profile they are priced
            // against stays as a new profile.
            var zero = End(core, "s0", MatchResult.Win, mode, 0, 0);
            var hundred = End(core, "s100", MatchResult.Win, mode, 100, 0);
            var between = End(core, "s150", MatchResult.Win, mode, 150, 0);

            Assert.Equal(new[] { 50, 20, 1 }, new[] { zero.Money, zero.Experience, zero.LeaguePoints });
            Assert.Equal(new[] { 150, 60, 3 }, new[] { hundred.Money, hundred.Experience, hundred.LeaguePoints });
            // 150 has no row of its own and takes the 100 row, so it pays the same as a score of
            // exactly 100.
            Assert.Equal(new[] { 150, 60, 3 }, new[] { between.Money, between.Experience, between.LeaguePoints });
        }

        [Fact]
        public void BattleRewardBreakdownAddsUpToTheMoneyPaid()
        {
            var core = TestGame.NewCore();

            // 200 * 1.5 from the emblem * 1.2 from the score
            var win = End(core, "win", MatchResult.Win, 0, 30, 10, 1.5f);
            Assert.Equal(360, win.Money);
            // FullBattleReward maps part names to float amounts, and MoneyBase is the 200 before
            // any multiplier.
            var parts = core.GetModule<BattleResultsModule>().FullBattleReward;
            Assert.Equal(200f, parts["MoneyBase"]);
            // The parts are floats, so the sum is compared to 3 decimal places: the Money parts
            // other than MoneyBase must add 160 to reach the 360 paid.
            Assert.Equal(360f, parts.Where(p => p.Key.StartsWith("Money")).Sum(p => p.Value), 3);
        }

        [Fact]
        public void BlueprintRewardWithoutTierTakesAnOwnedTierWhenEverySubmarineIsFullyUpgraded()
        {
            var core = TestGame.NewCore();
            var submarine = core.GetModule<SubmarinesModule>().GetSubmarine(0);
            // All four part levels of the starting submarine are set to 5. cr_bp_any names no
            // tier, so SetupReward has to choose one, and it must choose tier 1.
            submarine.HullLevel = submarine.EngineLevel = submarine.MainWeaponLevel = submarine.SecondWeaponLevel = 5;

            var reward = TestGame.LoadDefs().ChestsRewardDefDict["cr_bp_any"];
            Assert.Equal(1, core.GetModule<SubmarineChestModule>().SetupReward(reward).Tier);
        }

        [Fact]
        public void EnergyRefillsOnePointPerDurationUpToTheMaximum()
        {
            var core = TestGame.NewCore();
            var energy = core.GetModule<EnergyModule>();
            // This leaves 2 of 5 battle points and 0 of 3 survival points, both spent at Start; a
            // battle point returns every 600 s and a survival point every 1200 s.
            Spend(core, EnergyType.Battle, 3, Start);
            Spend(core, EnergyType.Survival, 3, Start);

            // At 599 s no full period has passed, and the first point comes back exactly at 600 s.
            Assert.Equal(2, energy.GetCurrentAmount(EnergyType.Battle, Start.AddSeconds(599)));
            Assert.Equal(3, energy.GetCurrentAmount(EnergyType.Battle, Start.AddSeconds(600)));
            Assert.Equal(4, energy.GetCurrentAmount(EnergyType.Battle, Start.AddSeconds(1200)));
            Assert.Equal(5, energy.GetCurrentAmount(EnergyType.Battle, Start.AddSeconds(1800)));
            // at 900 s one point has come back: the next at 1200 s, the last at 1800 s
            Assert.Equal(TimeSpan.FromSeconds(900), energy.TimeToFullTank(EnergyType.Battle, Start.AddSeconds(900)));
            // After ten hours the amount stops at the maximum of 5 instead of growing with elapsed
            // time.
            Assert.Equal(5, energy.GetCurrentAmount(EnergyType.Battle, Start.AddHours(10)));
            Assert.Equal(0, energy.GetCurrentAmount(EnergyType.Survival, Start.AddSeconds(1199)));
            Assert.Equal(1, energy.GetCurrentAmount(EnergyType.Survival, Start.AddSeconds(1200)));
            Assert.Equal(3, energy.GetCurrentAmount(EnergyType.Survival, Start.AddHours(10)));

            // At 1200 s the refill has brought battle energy up to 4 before the spend of 1 is
            // taken, which leaves 3.
            Spend(core, EnergyType.Battle, 1, Start.AddSeconds(1200));
            Assert.Equal(3, energy.GetCurrentAmount(EnergyType.Battle, Start.AddSeconds(1200)));
        }

        [Fact]
        public void EnergySpendBelowZeroIsRefusedAndLeavesTheEnergyAsItWas()
        {
            var core = TestGame.NewCore();
            // Spending 4 of 5 leaves 1, and no point returns before 600 s.
            Spend(core, EnergyType.Battle, 4, Start);

            // Only 1 point is available at 60 s, so a spend of 2 is refused with this message.
            var error = Assert.ThrowsAny<Exception>(() => Spend(core, EnergyType.Battle, 2, Start.AddSeconds(60)));
            Assert.Equal("Not enough energy", error.Message);
            var state = core.Run<EnergyState>(new EnergyModule_GetEnergyState { energyType = EnergyType.Battle }, Start.AddSeconds(60));
            // Amount is still 1 and LastSpentTimestamp still holds Start, so the refused spend
            // wrote nothing to the state.
            Assert.Equal(1, state.Amount);
            Assert.Equal(Start.Ticks, state.LastSpentTimestamp);

            // Spending exactly what is left is allowed and reaches 0.
            Spend(core, EnergyType.Battle, 1, Start.AddSeconds(60));
            Assert.Equal(0, core.GetModule<EnergyModule>().GetCurrentAmount(EnergyType.Battle, Start.AddSeconds(60)));
        }

        [Fact]
        public void DailyRewardDaysFollowTheStreakAndTheBonusDoublesTheAmount()
        {
            var core = TestGame.NewCore();
            var money = core.GetModule<MoneyModule>();

            // The first claim on a new profile gives day 1.
            Assert.Equal("cr_soft_100", Claim(core, false, Start).Id);
            // A second claim 23 hours later returns null and pays nothing, so the balance stays at
            // the first 100.
            Assert.Null(Claim(core, false, Start.AddHours(23)));
            Assert.Equal(100, money.GetAmount(MoneyType.MoneyTypeIngame));

            // The bonus doubles cr_keys_3 from 3 to 6, and the returned def already carries the
            // doubled amount.
            var day2 = Claim(core, true, Start.AddDays(1));
            Assert.Equal("cr_keys_3", day2.Id);
            Assert.Equal(6, day2.Amount);
            Assert.Equal(6, money.GetAmount(MoneyType.MoneyTypeKeys));

            // Nothing was claimed at day 2, so the claim at day 3 starts the streak over at day 1
            // and adds another 100.
            Assert.Equal("cr_soft_100", Claim(core, false, Start.AddDays(3)).Id);
            Assert.Equal(200, money.GetAmount(MoneyType.MoneyTypeIngame));

            // after the last row (day_10) the streak goes on at day_8, the first day of month 2
            core.Run(new DailyRewardsConcreteModule_SetDay { day = 10 }, Start.AddDays(3));
            var wrapped = Claim(core, true, Start.AddDays(4));
            Assert.Equal("cr_soft_500", wrapped.Id);
            // cr_soft_500 is doubled by the bonus to 1000, and 200 + 1000 = 1200.
            Assert.Equal(1200, money.GetAmount(MoneyType.MoneyTypeIngame));
            // Refresh on the following day reports day 9, the one after the wrapped day 8.
            Assert.Equal(9, core.Run<int>(new DailyRewardModule_Refresh(), Start.AddDays(5)));
        }

        [Fact]
        public void EquipPutsAtMostTheSlotLimitOfEachTypeAndLeavesTheRestInStorage()
        {
            var core = TestGame.NewCore();
            var serial = core.GetModule<SubmarinesModule>().GetSubmarine(0).SerialId;
            // A new profile already holds one mod_repair_1 and one torp_basic_1, so storage starts
            // at 5 repair, 7 torpedo and 3 emblem modules.
            core.Run(new ConsumableModule_AddModule { moduleId = "mod_repair_1", amount = 4 }, Start);
            core.Run(new ConsumableModule_AddModule { moduleId = "torp_basic_1", amount = 6 }, Start);
            core.Run(new ConsumableModule_AddModule { moduleId = "emblem_money_1", amount = 3 }, Start);

            // Slot 0 takes modules, slot 1 torpedoes and slot 3 emblems.
            Equip(core, serial, "mod_repair_1", 0);
            Equip(core, serial, "torp_basic_1", 1);
            Equip(core, serial, "emblem_money_1", 3);

            // This reads the submarine again on each call, so it always sees the current modules.
            int Aboard(string id) => core.GetModule<SubmarinesModule>().GetSubmarine(0).Modules.Count(m => m.ItemId == id);
            var storage = core.GetModule<ConsumableModule>();
            // sub_east_1: ModuleSlotLimit 3, TorpedoSlotLimit 5; EmblemSlotLimit setting absent, so 1
            Assert.Equal(3, Aboard("mod_repair_1"));
            Assert.Equal(5, Aboard("torp_basic_1"));
            Assert.Equal(1, Aboard("emblem_money_1"));
            // What stays in storage is the owned count less what went aboard: 5 - 3, 7 - 5 and 3 -
            // 1.
            Assert.Equal(2, storage.GetConsumableAmount("mod_repair_1"));
            Assert.Equal(2, storage.GetConsumableAmount("torp_basic_1"));
            Assert.Equal(2, storage.GetConsumableAmount("emblem_money_1"));

            // Equipping into a full slot moves nothing, and storage keeps its 2.
            Equip(core, serial, "mod_repair_1", 0);
            Assert.Equal(3, Aboard("mod_repair_1"));
            Assert.Equal(2, storage.GetConsumableAmount("mod_repair_1"));
        }

        [Fact]
        public void LockersOpenByPlayerLevelBySubmarineLevelOrByOwningThePremiumSubmarine()
        {
            var defs = TestGame.LoadDefs();
            // The core is built by hand so the test keeps the definitions and can look up locker
            // defs by Tag.
            var core = new SharedLogicCore(new UserProfile { PlayerId = "player-1" }, defs);
            var lockers = core.GetModule<LockerModule>();
            var level2 = defs.LockerDefs.Single(d => d.Tag == "level_2");
            var east2 = defs.LockerDefs.Single(d => d.Tag == "sub_east_2");
            var west1 = defs.LockerDefs.Single(d => d.Tag == "sub_west_1");

            // 99 experience keeps the player at level 1, and the 100th point reaches level 2 and
            // opens the level_2 locker.
            core.Run(new ExperienceModule_AddExperience { delta = 99 }, Start);
            Assert.True(lockers.IsLocked(level2));
            core.Run(new ExperienceModule_AddExperience { delta = 1 }, Start);
            Assert.False(lockers.IsLocked(level2));

            Assert.True(lockers.IsLocked(east2));
            // hull level 1 costs 10% of 1000 soft and 2 hull blueprints of tier 1
            core.Run(new MoneyModule_BuyMoneyPacket { packetId = "bank_soft_10000" }, Start);
            core.Run(new BlueprintModule_AddSubmarineHullBlueprints { tier = 1, amount = 2 }, Start);
            // One hull upgrade takes submarine 0 from level 1 to level 2, which opens sub_east_2.
            core.Run(new SubmarineUpgradesModule_TryUpgradeHull { slotIndex = 0 }, Start);
            Assert.Equal(2, core.GetModule<SubmarineUpgradesModule>().SubmarineLevel(0));
            Assert.False(lockers.IsLocked(east2));
            // sub_west_1 stays locked, because the submarine level does not open it.
            Assert.True(lockers.IsLocked(west1));

            // Three hard currency packets are bought before the purchase of sub_west_2 below.
            for (var i = 0; i < 3; i++)
            {
                core.Run(new MoneyModule_BuyMoneyPacket { packetId = "bank_hard_100" }, Start);
            }

            // Owning sub_west_2 is what opens the sub_west_1 locker.
            core.Run(new SubmarinesModule_BuySubmarine { submarineDefId = "sub_west_2" }, Start);
            Assert.False(lockers.IsLocked(west1));
        }

        [Fact]
        public void UnlockingAnUnknownLockerGroupIsRefused()
        {
            var profile = new UserProfile { PlayerId = "player-1" };
            var core = new SharedLogicCore(profile, TestGame.LoadDefs());
            // level_2 is a known group, so this unlock succeeds and is saved into the profile.
            core.Run(new LockerModule_Unlock { lockerGroupId = "level_2" }, Start);

            // An unknown group id throws, and its message names the id.
            var error = Assert.ThrowsAny<Exception>(() => core.Run(new LockerModule_Unlock { lockerGroupId = "no_such_group" }, Start));
            Assert.Contains("no_such_group", error.Message);
            // LockerModule's state is stored in the profile as MessagePack bytes; after the
            // refused call they still list level_2 alone, so the failed unlock added nothing.
            var saved = MessagePackSerializer.Deserialize<LockerModuleState>(profile.ModuleStates["LockerModule"]);
            Assert.Equal(new[] { "level_2" }, saved.UnlockedLockers);
        }

        /// <summary>
        /// Builds a result for sub_east_1 with the fixed local stats and all multipliers at 1
        /// except money, then sends RegisterResult and MatchEnd in that order at Start. Single
        /// throws unless exactly one stored result has this match id.
        /// </summary>
        private static BattleResult End(SharedLogicCore core, string matchId, MatchResult outcome, int gameMode, int myScore, int enemyScore, float moneyMultiplier = 1)
        {
            var local = new PlayerScores { id = 1, isLocalPlayer = true, kills = 2, assists = 2, cpCapturedCount = 1, modulesUsed = 1, consumableMissilesUsed = 1 };
            var result = new BattleResult
            {
                MatchId = matchId,
                Win = outcome == MatchResult.Win,
                FatigueMultiplier = 1,
                XpMultiplier = 1,
                MoneyMultiplier = moneyMultiplier,
                TrophyMultiplier = 1,
                submarineId = "sub_east_1",
                GameMode = gameMode,
                MyTeamScore = myScore,
                EnemyTeamScore = enemyScore,
                PlayerStats = new List<PlayerScores> { local },
            };
            core.Run(new BattleResultsModule_RegisterResult { battleResult = result }, Start);
            core.Run(new BattleResultsModule_MatchEnd { matchEnd = new MatchEnd { MatchId = matchId, Result = outcome } }, Start);
            return core.GetModule<BattleResultsModule>().Results.Single(r => r.MatchId == matchId);
        }

        /// <summary>
        /// Sends one equip command for the given submarine serial and slot, always at Start.
        /// </summary>
        private static void Equip(SharedLogicCore core, int serial, string moduleId, int slot)
        {
            core.Run(new ConsumableModule_EquipModule { submarineSerialId = serial, moduleId = moduleId, slotIndex = slot }, Start);
        }

        /// <summary>
        /// Spends at the given time, which is what the refill arithmetic is measured against.
        /// </summary>
        private static void Spend(SharedLogicCore core, EnergyType type, int amount, DateTime time)
        {
            core.Run(new EnergyModule_Spend { energyType = type, amount = amount }, time);
        }

        /// <summary>
        /// Returns the reward given, which is null when the day was already claimed.
        /// </summary>
        private static ChestsRewardDef Claim(SharedLogicCore core, bool withBonus, DateTime time)
        {
            return core.Run<ChestsRewardDef>(new DailyRewardModule_ClaimRewards { withBonus = withBonus }, time);
        }
    }
}
