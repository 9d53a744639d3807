/*
 * Tracks total experience and derives levels from a threshold table. Beyond the last row, levels
 * are extrapolated using the gap between the last two rows. AddExperience compares this unbounded
 * level before and after the change, and for each level crossed it grants the row's reward, fires
 * events and queues the level in LevelsToClaim. LevelClaimed later removes a level from that
 * queue. A chest reward modifier is cached per level and refreshed on level changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DraviBex.Serialization;
using DraviBex.SharedLogicBase;
using UnityDI;

namespace DraviBex.SharedLogic.Modules
{
	public class ExperienceModule : SharedLogicModule<ExperienceModuleState>
	{
		[Dependency, GooglePageRef("Lockers")]
		private List<LockerDef> _lockerDefs;
		
		[Dependency, GooglePageRef("Experience")]
		private List<ExperienceDef> _experienceDefs;
		
		[Dependency, GooglePageRef("RewardsModifiersByLevel")]
		private List<ChestRewardModifierDef> _chestRewardModifierDefs;
		
		[Dependency, GooglePageRef("PirateBoxChests")]
		private List<PirateBoxChestDef> _pirateBoxChestDefs;
		
		[Dependency] 
		private MoneyModule _moneyModule;
		
		[Dependency]
		private LockerModule _lockerModule;
		
		[Dependency] 
		private RewardsModule _rewardsModule;

		[Dependency] 
		private SubmarineQuests _questModule;
		
		[Dependency]
		private SubmarinesModule _submarinesModule;

		public ScheduledAction OnExperienceChanged;
		public ScheduledAction<DateTime, int> OnLevelUp;

		/// <summary>
		/// Starts with an empty handler, so invoking it works with no subscribers.
		/// </summary>
		internal event Action<int> OnLevelUpInternal = i =>{};

		/// <summary>
		/// Set by UpdateModifierDef on level changes, or on the first read of
		/// GetChestRewardModifierDef.
		/// </summary>
		ChestRewardModifierDef _cashedModifierDef;

		public ExperienceModule()
		{
			OnExperienceChanged = new ScheduledAction(ScheduledActionCaller);
			OnLevelUp = new ScheduledAction<DateTime, int>(ScheduledActionCaller);;
		}

		public int Exp => State.Experience;

		public int[] GetLevelsToClaim 
		{ 
  			get 
			{
				// A state that has never queued a level reads as an empty list.
				if(State.LevelsToClaim == null)
				{
					return new int[0];
				}
				
				return State.LevelsToClaim;
			}
		}

		[SharedCommand]
		internal void AddExperience(int delta)
		{
			// The unbounded level is used, so levels past the table still trigger rewards.
			var prevInfiniteLvl = InfiniteLevel;
			
			State.Experience = Exp + delta;
			_questModule.IncrementQuestByTypeSL("earn_exp", delta);
			OnExperienceChanged.Schedule();
			
			var newInfiniteLvl = InfiniteLevel;
			
			if(prevInfiniteLvl < newInfiniteLvl)
			{
				// Each crossed level is handled in order; going from level 3 to 5 processes 4 and
				// then 5.
				for(int i = prevInfiniteLvl + 1; i <= newInfiniteLvl; ++i)
				{
					var levelDef = GetDefByLevel(i);
					_rewardsModule.GiveReward(levelDef.LevelUpRewardId);
				
					OnLevelUpInternal?.Invoke( i );
					OnLevelUp.Schedule(CommandTimestamp, i);
				
					UpdateModifierDef(i);
					AddLevelToClaim(i);
				}
			}
			
			// On a drop, only the new level gets events, a refreshed modifier and a claim entry,
			// and no reward is given.
			if(prevInfiniteLvl > newInfiniteLvl)
			{
				OnLevelUpInternal?.Invoke( newInfiniteLvl );
				OnLevelUp.Schedule(CommandTimestamp, newInfiniteLvl);
				
				UpdateModifierDef(newInfiniteLvl);
				AddLevelToClaim(newInfiniteLvl);
			}
		}
		
		[SharedCommand("Выставить уровень и опыт - используется только для дебага, удалить потом! Исключтельно для дебага!!!")]
		internal void SetLevel(int level)
		{
			var lvlDef = GetDefByLevel(level);
			// The delta is the target threshold minus the current experience, and it may be
			// negative.
			AddExperience(lvlDef.Experience - Exp);
		}

		[SharedCommand("Отметить что забрали награду за уровень")]
		internal void LevelClaimed(int level)
		{
			var result = new List<int>(State.LevelsToClaim);
			// Remove drops only the first matching entry, and the array is rewritten only when a
			// match exists.
			if(result.Remove(level))
			{
				State.LevelsToClaim = result.ToArray();
			}
		}
		
		private void AddLevelToClaim(int level)
		{
			if(State.LevelsToClaim == null)
			{
				State.LevelsToClaim = new int[0];
			}
			
			var newCollection = new List<int>(State.LevelsToClaim);
			newCollection.Add(level);
			State.LevelsToClaim = newCollection.ToArray();
		}

		public int Level => GetLevelByExp(Exp);

		private int InfiniteLevel => GetLevelByExp(Exp, true);

		/// <summary>
		/// With the current threshold at 100, the next at 200 and 150 experience, the progress is
		/// 0.5.
		/// </summary>
		public float LevelUpProgress => (float) (Exp - CurrentLevelExp) / (NextLevelExp - CurrentLevelExp);

		public float LevelUpProgressWithPrize(int prizeExpAmount) => (float) (Exp + prizeExpAmount - CurrentLevelExp) /
		                                                             (NextLevelExp - CurrentLevelExp);

		public override string ToString()
		{
			return $"Exp: {Exp} Level: {Level} LevelUpProgress: {LevelUpProgress}";
		}

		private int CurrentLevelExp => GetExpByLevel(InfiniteLevel);

		public int NextLevelExp => GetExpByLevel(InfiniteLevel + 1);

		private int GetExpByLevel(int level)
		{
			var lvlDef = GetDefByLevel(level);
			return lvlDef.Experience;
		}

		public int GetLevelByExp(int exp, bool infiniteLevel = false)
		{
			// Returns the index of the first row whose threshold exceeds exp. With thresholds 0,
			// 100 and 250, exp 120 gives 2.
			for(int i = 0; i < _experienceDefs.Count; ++i)
			{
				if(exp < _experienceDefs[i].Experience)
				{
					return i;
				}
			}

			if(!infiniteLevel)
			{
				return _experienceDefs.Count - 1;
			}

			var last = _experienceDefs.Last();
			var prevLast = _experienceDefs[_experienceDefs.Count - 2];

			var diff = last.Experience - prevLast.Experience;
			// Integer extrapolation: with rows at 900 and 1000 (level 10) and exp 1250, the step
			// is 100, lvlDiff is 3 and the level is 12. This needs at least two rows.
			var lvlDiff = (exp - prevLast.Experience) / diff;

			return last.Level + lvlDiff - 1;
		}

		private ExperienceDef GetDefByLevel(int lvl)
		{
			var levelDef = _experienceDefs.FirstOrDefault(a => a.Level == lvl);
			
			if(levelDef != null)
			{
				return levelDef;
			}
		
			var last = _experienceDefs.Last();
			var prevLast = _experienceDefs[_experienceDefs.Count - 2];

			var diff = last.Experience - prevLast.Experience;
			// A level not in the table gets a threshold of last.Experience plus the level distance
			// times the last step. Level 12 gives 1000 + 2×100 = 1200, and the last row's reward
			// and icon are reused.
			var lvlDiff = lvl - last.Level;
			var expDiff = lvlDiff * diff;

			return new ExperienceDef
					{Id = lvl.ToString(), Experience = last.Experience + expDiff, Level = lvl, LevelUpRewardId = last.LevelUpRewardId, RankIcon = last.RankIcon};
		}

		public bool IsMaxLevel(int level)
		{
			// Compared against the table size, not against extrapolated levels.
			return level >= _experienceDefs.Count - 1;
		}

		public PirateBoxChestDef GetLevelUpBoxId(int level)
		{
			// Levels divisible by ten get the rarity 1 box and the rest get rarity 0. The result
			// is null when no box has that rarity.
			return level % 10 == 0
					? _pirateBoxChestDefs.FirstOrDefault(x => x.Rarity == 1) 
					: _pirateBoxChestDefs.FirstOrDefault(x => x.Rarity == 0);
		}

		void UpdateModifierDef(int level)
		{
			// Uses an exact match on player level, falling back to the last row.
			_cashedModifierDef = _chestRewardModifierDefs.FirstOrDefault(x => x.playerLevel == level);
				
			if(_cashedModifierDef == null)
			{
				_cashedModifierDef = _chestRewardModifierDefs.Last();
			}
		}

		public ChestRewardModifierDef GetChestRewardModifierDef
		{
			get
			{
				if(_cashedModifierDef == null)
				{
					UpdateModifierDef(InfiniteLevel);
				}
				return _cashedModifierDef;
			}
		}
	}
}

namespace S
{
		[MessagePack.MessagePackObject()]
		public class ExperienceModule_AddExperience
		{
			[MessagePack.Key(1)]
			public int delta { get; set; }
		}
		[MessagePack.MessagePackObject()]
		public class ExperienceModule_SetLevel
		{
			[MessagePack.Key(1)]
			public int level { get; set; }
		}
		[MessagePack.MessagePackObject()]
		public class ExperienceModule_LevelClaimed
		{
			[MessagePack.Key(1)]
			public int level { get; set; }
		}
}
