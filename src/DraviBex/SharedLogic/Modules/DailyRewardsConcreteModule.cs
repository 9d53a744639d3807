/*
 * Works out which daily reward day the player may claim next and grants that day's chest reward,
 * scaled by the premium factor. GetAvailableReward compares the command time with the last claim
 * time in whole days. It returns 0 when nothing can be claimed. It also rewrites
 * State.RewardStreak when the streak wraps or breaks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DraviBex.Serialization;
using DraviBex.SharedLogicBase;
using UnityDI;

namespace DraviBex.SharedLogic.Modules
{
	public class DailyRewardsConcreteModule : DailyRewardModule
	{
		[Dependency] 
		private PremiumModule _premiumModule;
		
		[Dependency] 
		private SubmarineChestModule _chestModule;

		[Dependency]
		[GooglePageRef("DailyRewards")]
		protected List<DailyRewardsDef> _dailyRewardDefs;

		[Dependency]
		[GooglePageRef("ChestRewards")]
		protected Dictionary<string, ChestsRewardDef> ChestRewardDefsDict;
		
		protected override ChestsRewardDef GiveRewards(DailyRewardsDef reward, int multiplier)
		{
			// The premium factor scales the caller's multiplier, so multiplier 2 with DailyKoef 3
			// gives 6.
			multiplier *= _premiumModule.DailyKoef;
			// The dictionary indexer throws if the reward id has no chest row.
			var rewardDef = ChestRewardDefsDict[reward.RewardId];
			
			rewardDef = _chestModule.SetupReward(rewardDef);
			
			var grantedReward = _chestModule.GiveRewardToPlayer(rewardDef, multiplier);
			return grantedReward;
		}
		
		[SharedCommand("Исключтельно для дебага!!!")]
		internal void SetDay(int day)
		{
			State.RewardStreak = day;
		}
		
		protected override int GetAvailableReward()
		{
			if (!_dailyRewardDefs.Any())
			{
				return 0;
			}
			
			// Первый раз можно сразу взять награду
			if(State.LastRewardTime == 0)
				return 1;
			
			var lastRewardDateTime = new DateTime(State.LastRewardTime);
			var delta = CommandTimestamp - lastRewardDateTime;

			// Whole 24-hour blocks are counted, so 47 hours gives 1. Abs makes a clock that moved
			// backwards count like elapsed time.
			var differenceInDays = (int)(Math.Abs(delta.TotalHours) / 24);
			var allRewards = _dailyRewardDefs.FindAll(a => a.MonthIndex == 1).ToList();
			
			// Взяли награду прошлый день, нельзя брать
			if(differenceInDays == 0)
			{
				return 0;
			}

			if(differenceInDays == 1)
			{
				// Последний день месяца, сейчас первый, а то сломаем всё
				if(State.RewardStreak == _dailyRewardDefs.Count)
				{
					State.RewardStreak = allRewards.Count();
					return allRewards.Count() + 1;
				}
				
				return State.RewardStreak + 1;
			}
			
			if(differenceInDays >= 2)
			{
				// A gap of two or more days breaks the streak and offers day 1 again.
				State.RewardStreak = 0;
				return 1;
			}
			
			return 0;
		}
	}
}
