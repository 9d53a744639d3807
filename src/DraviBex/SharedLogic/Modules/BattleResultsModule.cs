/*
 * Keeps a per-player list of battle results and turns each one into experience, in-game money and
 * league points. A result enters through RegisterResult. MatchEnd then copies the final stats from
 * the match's extra key/value data, computes rewards through GiveRewards for the local player's
 * entry, and marks the result closed and finished. ClaimReward pays the stored amounts to the
 * money, experience, league and quest modules and drops the result from state. Each reward is a
 * base value multiplied by repair, perk, emblem and premium factors. GetFullRewards splits the
 * totals into per-factor parts, which are cached in fullBattleReward.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MessagePack;
using DraviBex.Serialization;
using DraviBex.ServerCommon.Db;
using DraviBex.SharedLogicBase;
using S;
using UnityDI;

namespace DraviBex.SharedLogic.Modules
{
	/// <summary>
	/// Persisted module state. BattleResults stays null until the first RegisterResult creates it,
	/// so readers check for null before using it.
	/// </summary>
	[MessagePackObject]
	public class BattleResultsModuleState
	{
		[Key(0)]
		public List<BattleResult> BattleResults;
	}

	/// <summary>
	/// One row of the reward table, looked up by the player's level turned into a string. PerfKoef
	/// scales performance experience per kill, weighted assist and capture, and ModuleKoef scales
	/// experience per module or torpedo used.
	/// </summary>
	[Serializable]
	public class BattleRewardDef
	{
		public string Id;
		public float BaseExpWin;
		public float BaseExpLose;
		public float BaseMoneyWin;
		public float BaseMoneyLose;
		public float PerfKoef;
		public float ModuleKoef;
	}

	public class BattleResultsModule : SharedLogicModule<BattleResultsModuleState>
	{
		[GooglePageRef("BattleRewards")]
		[Dependency]
		private List<BattleRewardDef> _battleRewardDefs;

		[GooglePageRef("Modules")]
        [Dependency]
        private List<ConsumableModuleDef> _moduleDefs;

		[GooglePageRef("ModuleBuffs")]
        [Dependency]
        private List<ConsumableModuleBuffDef> _moduleBuffDefs;

		/// <summary>
		/// Maps a level string to its reward row. A level with no row makes FullBattleReward and
		/// GiveRewards throw KeyNotFoundException.
		/// </summary>
		[Dependency]
		Dictionary<string, BattleRewardDef> _battleRewardDefsDict;

		[Dependency]
		Dictionary<string, SubmarineDef> _submarinesDefsDict;

		/// <summary>
		/// Survive-mode tiers. Each base method takes the last tier, in enumeration order, whose
		/// MinScore the team score reaches. Last() throws if no tier qualifies.
		/// </summary>
		[Dependency]
		Dictionary<int, SurviveModeRewardsDef> _surviveRewardsDefDict;

		[Dependency]
		MoneyModule _moneyModule;

		[Dependency]
		ExperienceModule _experienceModule;

		[Dependency]
		SubmarinesModule _submarinesModule;
		[Dependency]
		ConsumableModule _consumableModule;
		[Dependency]
		PremiumModule _premiumModule;
		[Dependency]
		LeaguesModule _leaguesModule;
		[Dependency]
		QuestModule _questModule;

		/// <summary>
		/// Optional. When it is injected, MatchEnd checks the reported outcome against it and
		/// throws if the check fails.
		/// </summary>
		[Dependency]
		IMatchInfo _matchInfo;

		[Dependency]
		SubmarineSettingsModule _setting;


		/// <summary>
		/// Breakdown cache. GiveRewards overwrites it, and the getter below builds it from Result
		/// only while it is still null.
		/// </summary>
		private Dictionary<string, float> fullBattleReward;
		public Dictionary<string, float> FullBattleReward
		{
			get
			{
				if(fullBattleReward == null)
				{
					var level = _experienceModule.Level;
                	var def = _battleRewardDefsDict[level.ToString()];
					fullBattleReward = GetFullRewards(def, Result);
				}
				return fullBattleReward;
			}
		}

		public List<BattleResult> Results
		{
			get { return State.BattleResults; }
		}

		/// <summary>
		/// The latest unclaimed result whose room is closed, or null if there is none or the list
		/// does not exist yet.
		/// </summary>
		public BattleResult Result
		{
			get { return State.BattleResults?.LastOrDefault(a => !a.Claimed && a.RoomClosed); }
		}

		/// <summary>
		/// True when an unclaimed closed result is not yet finished; HasUnregisterResultIsFinish
		/// makes the same test for finished results.
		/// </summary>
		public bool HasUnregisterResultNoFinish
		{
			get { return State.BattleResults != null && State.BattleResults.Any((a) => !a.Claimed && a.RoomClosed && !a.Finished); }
		}

		public bool HasUnregisterResultIsFinish
		{
			get { return State.BattleResults != null && State.BattleResults.Any((a) => !a.Claimed && a.RoomClosed && a.Finished); }
		}

		/// <summary>
		/// Adds a result once per MatchId. A repeat returns early, so win quests and the daily
		/// bonus are not counted twice. Both use the submarine that is active at registration, and
		/// any claimed bonus is stored on the result.
		/// </summary>
		[SharedCommand]
		internal void RegisterResult(BattleResult battleResult)
		{
			if (State.BattleResults == null)
			{
				State.BattleResults = new List<BattleResult>();
			}

			if (State.BattleResults.Any(a => a.MatchId == battleResult.MatchId))
			{
				return;
			}

			State.BattleResults.Add(battleResult);

			var submarine = _submarinesModule.GetActiveSubmarine();
			
			if (battleResult.Win)
			{
				IncrementWinQuest(submarine.ItemId);
			}

			if (battleResult.Win && _submarinesModule.HasSubmarineDailyBonus(submarine.SerialId))
			{
				battleResult.DailyReward = _submarinesModule.ClaimSubmarineDailyBonus(submarine.SerialId);
			}
		}

		/// <summary>
		/// Always bumps the general win quest, then at most one class quest and one faction quest.
		/// Any other class or faction value adds nothing.
		/// </summary>
		private void IncrementWinQuest(string submarineId)
		{
			_questModule.IncrementQuestByTypeSL("win_battle", 1);

			SubmarineDef def = _submarinesDefsDict[submarineId];
			switch (def.BoatType)
			{
				case SubmarineType.Light:
					_questModule.IncrementQuestByTypeSL("win_battle_light", 1);
					break;
				case SubmarineType.Heavy:
					_questModule.IncrementQuestByTypeSL("win_battle_heavy", 1);
					break;
			}
			switch (def.Faction)
			{
				case SubmarineFaction.East:
					_questModule.IncrementQuestByTypeSL("win_battle_east", 1);
					break;
				case SubmarineFaction.West:
					_questModule.IncrementQuestByTypeSL("win_battle_west", 1);
					break;
			}
		}

		/// <summary>
		/// Computes money, experience and league points from the reward row for the current level,
		/// stores them on the result and rebuilds the breakdown cache. Nothing is paid until
		/// ClaimReward. An unknown matchId does nothing.
		/// </summary>
		[SharedCommand]
		internal void GiveRewards(string matchId)
		{
			var result = State.BattleResults.FirstOrDefault((a) => a.MatchId == matchId);
			if(result == null) return;


			var level = _experienceModule.Level;
            var def = _battleRewardDefsDict[level.ToString()];

			var exp = CalculateExperience(def, result);
			var money = CalculateMoney(def, result);
			var trophies = CalculateTrophies(def, result);

			result.Money = money;
			result.Experience = exp;
			result.LeaguePoints = trophies;

			fullBattleReward = GetFullRewards(def, result);
		}

		[SharedCommand]
		internal void MatchEnd(MatchEnd matchEnd)
		{
			var matchId = matchEnd.MatchId;
			var matchResult = matchEnd.Result;
			// Missing extra data is treated as empty, so every stat lookup below fails and leaves
			// the values unchanged.
			var extra = matchEnd.Extra ?? new Dictionary<string, string>();

			if (State.BattleResults == null)
			{
				return;
			}

			if (_matchInfo != null)
			{
				if(!_matchInfo.Validate(matchId, matchResult, SharedLogic.PlayerId.ToString()))
				{
					throw new Exception("Invalid match end info. " + matchId + ", " + matchResult);
				}
			}

			var result = State.BattleResults.FirstOrDefault((a) => a.MatchId == matchId);
			if(result == null) return;

			result.Win = matchResult == MatchResult.Win;
			// MVP stays true only if it was already set and the "mvp" entry names this player. If
			// the key is absent, the existing flag is kept.
			string mvpWinner = string.Empty;
			if (result.MVP && extra.TryGetValue("mvp", out mvpWinner))
			{
				result.MVP = mvpWinner == SharedLogic.PlayerId.ToString();
			}
			// Each stat arrives as a string keyed by player id plus a suffix, e.g. "42FRAG_SCORE".
			// A value that is missing or is not an int leaves the previous value.
			foreach (var playerScore in result.PlayerStats)
			{
				var id = playerScore.id.ToString();
				if (extra.TryGetValue(id + "FRAG_SCORE", out var value))
				{
					if (int.TryParse(value, out var val))
					{
						playerScore.kills = val;
					}
				}
				if (extra.TryGetValue(id + "DEATH_SCORE", out value))
				{
					if (int.TryParse(value, out var val))
					{
						playerScore.deaths = val;	
					}
				}
				if (extra.TryGetValue(id + "ASSIST_SCORE", out value))
				{
					if (int.TryParse(value, out var val))
					{
						playerScore.assists = val;
					}
				}
				if (extra.TryGetValue(id + "TOTAL_DAMAGE_DEALT", out value))
				{
					if (int.TryParse(value, out var val))
					{
						playerScore.damageDealt = val;
					}
				}
				if (extra.TryGetValue(id + "TOTAL_DAMAGE_TAKEN", out value))
				{
					if (int.TryParse(value, out var val))
					{
						playerScore.damageTaken = val;
					}
				}
				// Accuracy is damaging missiles over missiles fired, as a truncated percent: 7 of
				// 9 gives (int)77.7 = 77. It stays unchanged when the total is zero or either
				// count is missing.
				if (extra.TryGetValue(id + "TOTAL_MISSLES_COUNT", out value))
				{
					var missilesTotal = 0;
					var missilesDamage = 0;
					if (int.TryParse(value, out missilesTotal))
					{
						if (extra.TryGetValue(id + "MISSLES_DAMAGE_COUNT", out value))
						{
							if (int.TryParse(value, out missilesDamage))
							{
								if (missilesTotal > 0)
								{
									playerScore.accuracy = (int)((decimal)missilesDamage / missilesTotal * 100);
								}
							}
						}
					}
				}
				if (extra.TryGetValue(id + "TIME_CAPTUREPOINT", out value))
				{
					if (int.TryParse(value, out var val))
					{
						playerScore.timeOnPoint = val;
					}
				}
				// Every player entry gets this player's own team score.
				playerScore.scores = result.MyTeamScore;
				if (extra.TryGetValue(id + "TOTAL_MODULES_COUNT", out value))
				{
					if (int.TryParse(value, out var val))
					{
						playerScore.modulesUsed = val;
					}
				}
				if (extra.TryGetValue(id + "CONSUMABLE_MISSILES_COUNT", out value))
				{
					if (int.TryParse(value, out var val))
					{
						playerScore.consumableMissilesUsed = val;
					}
				}
				if (extra.TryGetValue(id + "CP_CAPTURED_COUNT", out value))
				{
					if (int.TryParse(value, out var val))
					{
						playerScore.cpCapturedCount = val;
					}
				}

				if (extra.TryGetValue(id + "SUBMARINE_LEVEL", out value))
				{
					if (int.TryParse(value, out var val))
					{
						playerScore.submarineLevel = val;
					}
				}

				// Only the local player's stats are copied into the result. The copy must come
				// before GiveRewards, because its formulas read Kills, Assists, CpCapturedCount,
				// UsedModules and UsedTorpedoes from the result.
				if (playerScore.isLocalPlayer)
				{
					result.UsedModules = playerScore.modulesUsed;
					result.UsedTorpedoes = playerScore.consumableMissilesUsed;
					result.CapturePoints = playerScore.timeOnPoint;
					result.CpCapturedCount = playerScore.cpCapturedCount;

					result.Kills = playerScore.kills;
					result.Assists = playerScore.assists;
					result.Damage = playerScore.damageDealt;

					GiveRewards(matchId);
				}
			}
			// These flags are set after rewards are computed, and they make the result visible to
			// Result and the HasUnregister properties.
			result.RoomClosed = true;
			result.Finished = true;
		}

		/// <summary>
		/// Pays the stored amounts, then removes the result, so a second claim for the same id
		/// finds nothing and returns.
		/// </summary>
		[SharedCommand]
		internal void ClaimReward(string matchId)
		{
			var result = State.BattleResults.FirstOrDefault((a) => a.MatchId == matchId);
			if(result == null) return;
			
			_moneyModule.Add(MoneyType.MoneyTypeIngame, result.Money, "Battle", matchId);
			_experienceModule.AddExperience(result.Experience);
			_leaguesModule.Score(result.LeaguePoints);
			_questModule.IncrementQuestByType("earn_trophies", result.LeaguePoints);

			result.Claimed = true;

			State.BattleResults.Remove(result);
		}

		/// <summary>
		/// The base times all factors in decimal, truncated toward zero. Base 100, repair 0.5, perk
		/// 1.25, emblem 1, premium 2 and battle 1.2 give 150.
		/// </summary>
		internal int CalculateMoney(BattleRewardDef def, BattleResult battleResult)
		{
			return (int) (MoneyBase(def, battleResult) * RepairKoef(battleResult) * PerkMoneyKoef() * EmblemMoneyKoef(battleResult) * PremMoneyKoef() * BattleKoeff(battleResult));
		}

		/// <summary>
		/// In Survive mode this is the qualifying tier's silver; otherwise it is the win or lose
		/// base from the reward row.
		/// </summary>
		private decimal MoneyBase(BattleRewardDef def, BattleResult battleResult)
		{
			if (battleResult.GameMode == (int) GameMode.Survive)
			{
				var allDefs = _surviveRewardsDefDict.Values;
				var defsFilter = allDefs.Where((rewardDef) => battleResult.MyTeamScore >= rewardDef.MinScore);
				return (decimal) defsFilter.Last().Silver;
			}
			return (decimal)(battleResult.Win ? def.BaseMoneyWin : def.BaseMoneyLose);
		}

		/// <summary>
		/// Same scheme as money, but without BattleKoeff.
		/// </summary>
		internal int CalculateExperience(BattleRewardDef def, BattleResult battleResult)
		{
			return (int) (ExperienceBase(def, battleResult) * RepairKoef(battleResult) * PerkExpKoef() * EmblemExpKoef(battleResult) * PremExpKoef());
		}

		/// <summary>
		/// Performance and module bonuses are both scaled by Base. With base 100, PerfKoef 0.1, 2
		/// kills, 2 assists at weight 0.5 and 1 capture, performance is (2+1+1)*100*0.1 = 40; 3
		/// modules at ModuleKoef 0.05 add 15, for 155 in total.
		/// </summary>
		private decimal ExperienceBase(BattleRewardDef def, BattleResult battleResult)
		{
			return Base(def, battleResult) + Performance(def, battleResult) + Modules(def, battleResult);
		}

		internal int CalculateTrophies(BattleRewardDef def, BattleResult battleResult)
		{
			return (int) (TrophyBase(battleResult) * RepairKoef(battleResult) * PerkTrophyKoef() * EmblemThrophyKoef(battleResult) * PremTrophyKoef());
		}

		/// <summary>
		/// In Survive mode this is the tier's league points; otherwise it is the WinTrophy or
		/// LoseTrophy of the result's submarine.
		/// </summary>
		private decimal TrophyBase(BattleResult battleResult)
		{
			if (battleResult.GameMode == (int) GameMode.Survive)
			{
				var allDefs = _surviveRewardsDefDict.Values;
				var defsFilter = allDefs.Where((rewardDef) => battleResult.MyTeamScore >= rewardDef.MinScore);
				return (decimal) defsFilter.Last().LeaguePoints;
			}
			var subamrine = _submarinesModule.GetSubmarineDef(battleResult.submarineId);
			return (decimal) (battleResult.Win ? subamrine.WinTrophy : subamrine.LoseTrophy);
		}

		private decimal Base(BattleRewardDef def, BattleResult battleResult)
		{
			if (battleResult.GameMode == (int) GameMode.Survive)
			{
				var allDefs = _surviveRewardsDefDict.Values;
				var defsFilter = allDefs.Where((rewardDef) => battleResult.MyTeamScore >= rewardDef.MinScore);
				return (decimal) defsFilter.Last().Experience;
			}
			return (decimal)(battleResult.Win ? def.BaseExpWin : def.BaseExpLose);
		}

		private decimal Performance(BattleRewardDef def, BattleResult battleResult)
		{
			if (battleResult.GameMode == (int) GameMode.Survive)
			{
				return 0;
			}
			return (decimal)(battleResult.Kills + _setting.BattleResultAssistsKoeff * battleResult.Assists + battleResult.CpCapturedCount) * Base(def, battleResult) * (decimal)def.PerfKoef;
		}

		private decimal Modules(BattleRewardDef def, BattleResult battleResult)
		{
			if (battleResult.GameMode == (int) GameMode.Survive)
			{
				return 0;
			}
			return (battleResult.UsedModules + battleResult.UsedTorpedoes) * Base(def, battleResult) * (decimal)def.ModuleKoef;
		}

		/// <summary>
		/// Only wins outside Survive mode get a bonus of 1% per point of score difference: 60
		/// against 45 gives 1 + 15/100 = 1.15.
		/// </summary>
		private decimal BattleKoeff(BattleResult battleResult)
		{
			if (!battleResult.Win || battleResult.GameMode == (int) GameMode.Survive)
			{
				return 1;
			}
			return 1 + (decimal)(battleResult.MyTeamScore - battleResult.EnemyTeamScore)/100;
		}

		private decimal RepairKoef(BattleResult battleResult)
		{
			return battleResult.FatigueMultiplier;
		}

		private decimal EmblemMoneyKoef(BattleResult battleResult)
		{
			return (decimal) battleResult.MoneyMultiplier;
		}

		private decimal EmblemExpKoef(BattleResult battleResult)
		{
			return (decimal) battleResult.XpMultiplier;
		}

		private decimal EmblemThrophyKoef(BattleResult battleResult)
		{
			return (decimal) battleResult.TrophyMultiplier;
		}

		/// <summary>
		/// Perk factors read the stats of the submarine that is active when the calculation runs.
		/// </summary>
		private decimal PerkExpKoef()
		{
			var stats = _submarinesModule.GetStats(_submarinesModule.GetActiveSubmarine());
			return (decimal) stats.ExpBonus;
		}

		private decimal PerkMoneyKoef()
		{
			var stats = _submarinesModule.GetStats(_submarinesModule.GetActiveSubmarine());
			return (decimal) stats.MoneyBonus;
		}

		private decimal PerkTrophyKoef()
		{
			var stats = _submarinesModule.GetStats(_submarinesModule.GetActiveSubmarine());
			return (decimal) stats.TrophyBonus;
		}

		private decimal PremExpKoef()
		{
			return (decimal) _premiumModule.ExpKoef;
		}

		private decimal PremMoneyKoef()
		{
			return (decimal) _premiumModule.MoneyKoef;
		}

		private decimal PremTrophyKoef()
		{
			return (decimal) _premiumModule.LeagueKoef;
		}

		/// <summary>
		/// Returns the buff value of the first fitted module that has both the tag and a buff row.
		/// It returns 1, meaning no buff, when nothing matches or the submarine has no modules.
		/// </summary>
		public float GetBuffCoeff(string mechanicTag)
		{
			var submarine = _submarinesModule.GetActiveSubmarine();
			var modules = submarine.Modules;
			if (modules == null) return 1;

			foreach (var module in modules)
			{
				var def = _moduleDefs.FirstOrDefault(x => x.Id == module.ItemId);
				var buffDef = _moduleBuffDefs.FirstOrDefault(x => x.ModuleId == module.ItemId);
				if (buffDef == null)
				{
					continue;
				}

				if (def.MechanicTag == mechanicTag)
				{
					return buffDef.Value;
				}
			}
			return 1;
		}

		/// <summary>
		/// Returns the first fitted module definition with the given tag, or null.
		/// </summary>
		public ConsumableModuleDef TryGetEmblem(string mechanicTag)
		{
			var submarine = _submarinesModule.GetActiveSubmarine();
			var modules = submarine.Modules;
			foreach (var module in modules)
			{
				var def = _moduleDefs.FirstOrDefault(x => x.Id == module.ItemId && x.MechanicTag == mechanicTag);
				if (def != null)
				{
					return def;
				}
			}
			return null;
		}

		/// <summary>
		/// Shares the bonus experience out to one factor by its part of the summed factor excess,
		/// with premium divided out first. With base 100, perk 1.2 and emblem 1.3, experience is
		/// 156 and the sum is 0.5; perk gets 40% of 56 = 22.4. A zero sum gives 0.
		/// </summary>
		private decimal CalculateWeightExpKoeff(decimal koeff, BattleRewardDef def, BattleResult battleResult)
		{
			var exp = (decimal) CalculateExperience(def, battleResult);
			if (PremExpKoef() - 1 > 0) {
				exp = CalculateExperience(def, battleResult) / PremExpKoef();
			}

			var summKoeff = RepairKoef(battleResult) - 1
			  + (PerkExpKoef() - 1)
			  + (EmblemExpKoef(battleResult) - 1);

			var proc = summKoeff == 0 ? 0 : (koeff - 1) * 100 / summKoeff;

			return (exp - ExperienceBase(def, battleResult)) * proc / 100;
		}

		/// <summary>
		/// Same split for money, with BattleKoeff included in the summed excess.
		/// </summary>
		private decimal CalculateWeightMoneyKoeff(decimal koeff, BattleRewardDef def, BattleResult battleResult)
		{
			var money = (decimal) CalculateMoney(def, battleResult);
			if (PremMoneyKoef() - 1 > 0) {
				money = CalculateMoney(def, battleResult) / PremMoneyKoef();
			}


			var summKoeff = RepairKoef(battleResult) - 1
			  + (PerkMoneyKoef() - 1)
			  + (EmblemMoneyKoef(battleResult) - 1)
			  + (BattleKoeff(battleResult) - 1);

			var proc = summKoeff == 0 ? 0 : (koeff - 1) * 100 / summKoeff;

			return (money - MoneyBase(def, battleResult)) * proc / 100;
		}

		/// <summary>
		/// Same split for trophies; here the summed excess also includes premium.
		/// </summary>
		private decimal CalculateWeightTrophyKoeff(decimal koeff, BattleRewardDef def, BattleResult battleResult)
		{
			var trophies = (decimal) CalculateTrophies(def, battleResult);
			if (PremTrophyKoef() - 1 > 0) {
				trophies = CalculateTrophies(def, battleResult) / PremTrophyKoef();
			}

			var summKoeff = RepairKoef(battleResult) - 1
			  + (PerkTrophyKoef() - 1)
			  + (EmblemThrophyKoef(battleResult) - 1)
			  + (PremTrophyKoef() - 1);

			var proc = summKoeff == 0 ? 0 : (koeff - 1) * 100 / summKoeff;

			return (trophies - TrophyBase(battleResult)) * proc / 100;
		}

		/// <summary>
		/// Display breakdown. Performance is split into kills, assists and captures. Each premium
		/// part is the total minus the total divided by the premium factor: 150 at premium 1.5
		/// gives 50. These float parts need not add up to the truncated totals.
		/// </summary>
		private Dictionary<string, float> GetFullRewards(BattleRewardDef def, BattleResult battleResult)
		{
			return new Dictionary<string, float>
			{
				{
					"ExpBase", (float) Base(def, battleResult)
				},
				{
					"Kills", battleResult.Kills * def.PerfKoef * (float) Base(def, battleResult)
				},
				{
					"Assists", battleResult.Assists * _setting.BattleResultAssistsKoeff * def.PerfKoef * (float) Base(def, battleResult)
				},
				{
					"CapturePoints", battleResult.CpCapturedCount * def.PerfKoef * (float) Base(def, battleResult)
				},
				{
					"Modules", (battleResult.UsedModules + battleResult.UsedTorpedoes) * (float) Base(def, battleResult) * def.ModuleKoef
				},
				{
					"ExpEmblem", (float) CalculateWeightExpKoeff(EmblemExpKoef(battleResult), def, battleResult)
				},
				{
					"ExpRepair", (float) CalculateWeightExpKoeff(RepairKoef(battleResult), def, battleResult)
				},
				{
					"ExpPerks", (float) CalculateWeightExpKoeff(PerkExpKoef(), def, battleResult)
				},
				{
					"ExpPremium", CalculateExperience(def, battleResult) - (CalculateExperience(def, battleResult) / (float)PremExpKoef())
				},
				{
					"MoneyBase", (float) MoneyBase(def, battleResult)
				},
				{
					"MoneyBattle", (float) CalculateWeightMoneyKoeff(BattleKoeff(battleResult), def, battleResult)
				},
				{
					"MoneyEmblem", (float) CalculateWeightMoneyKoeff(EmblemMoneyKoef(battleResult), def, battleResult)
				},
				{
					"MoneyRepair", (float) CalculateWeightMoneyKoeff(RepairKoef(battleResult), def, battleResult)
				},
				{
					"MoneyPerks", (float) CalculateWeightMoneyKoeff(PerkMoneyKoef(), def, battleResult)
				},
				{
					"MoneyPremium", CalculateMoney(def, battleResult) - (CalculateMoney(def, battleResult) / (float)PremMoneyKoef())
				},

				{
					"TrophiesBase", (float) TrophyBase(battleResult)
				},
				{
					"TrophiesEmblem", (float) CalculateWeightTrophyKoeff(EmblemThrophyKoef(battleResult), def, battleResult)
				},
				{
					"TrophiesRepair", (float) CalculateWeightTrophyKoeff(RepairKoef(battleResult), def, battleResult)
				},
				{
					"TrophiesPerks", (float) CalculateWeightTrophyKoeff(PerkTrophyKoef(), def, battleResult)
				},
				{
					"TrophiesPremium", CalculateTrophies(def, battleResult) - (CalculateTrophies(def, battleResult) / (float)PremTrophyKoef())
				}
			};
		}
	}
}

namespace S {

	/// <summary>
	/// MessagePack argument wrappers for the shared commands. Each holds its method parameter at
	/// key 1.
	/// </summary>
	[MessagePackObject]
	public class BattleResultsModule_RegisterResult 
	{
		[Key(1)]
		public BattleResult battleResult { get; set; }
	}

	[MessagePackObject]
	public class BattleResultsModule_GiveRewards 
	{
		[Key(1)]
		public string matchId { get; set; }
	}

	[MessagePackObject]
	public class BattleResultsModule_MatchEnd 
	{
		[Key(1)]
		public MatchEnd matchEnd { get; set; }
	}

	[MessagePackObject]
	public class BattleResultsModule_ClaimReward 
	{
		[Key(1)]
		public string matchId { get; set; }
	}
}
