/*
 * Keeps each energy type as a stored amount plus the tick time of the last spend, and derives the
 * current amount lazily from elapsed time. The current amount is the stored amount plus the whole
 * points refilled since that time, clamped to the type's maximum. Spend writes a new amount and
 * backdates the timestamp, so partial refill progress carries over. SetFullEnergy and
 * BuyFullEnergy reset a type to its maximum. The S namespace below holds the MessagePack argument
 * and state classes.
 */
using System;
using System.Collections.Generic;
using DraviBex.SharedLogicBase;
using S;
using UnityDI;

namespace DraviBex.SharedLogic.Modules
{
	public class EnergyModule : SharedLogicModule<EnergyModuleState>
	{
		[Dependency] 
		private MoneyModule _moneyModule;
		
		[Dependency] 
		private ExperienceModule _experienceModule;

		[Dependency]
		private Dictionary<string, PriceDef> _pricesDefsDict;

		[Dependency]
		private Dictionary<EnergyType, EnergyDef> _def;

		/// <summary>
		/// Scheduled with the energy type after a purchase has been paid for and applied.
		/// </summary>
		public ScheduledAction<EnergyType> OnBuyEnergy;

		public EnergyModule()
		{
			OnBuyEnergy = new ScheduledAction<EnergyType>(ScheduledActionCaller);
		}

		public override void MakeDefaultState()
		{
			base.MakeDefaultState();
			// Without config no energy states are created, so any later lookup by type throws.
			if(_def == null)
				return;
			
			foreach (var energyDef in _def)
			{
				// Each configured type gets a state, which AddEnergyState fills at timestamp 0.
				AddEnergyState(new EnergyState {StateEnergyType = energyDef.Key});
			}
		}

		public bool Have(EnergyType energyType, int amount, DateTime time)
		{
			return GetCurrentAmount(energyType, time) >= amount;
		}
		
		public int GetCurrentAmount(EnergyType energyType, DateTime time)
		{
			var energyState = GetEnergyState(energyType);
			var amount = energyState.Amount;
			var durationParGive = OnePointRefillDuration(energyType);
			var timeFromLastFill = GetDurationFromLastSpent(energyType, time);
			// With 30 s per point and 95 s elapsed this is 3.17; the fraction is dropped by the
			// int cast below.
			var refillCount = timeFromLastFill.TotalMilliseconds / durationParGive.TotalMilliseconds;
			
			double result;

			try
			{
				result = refillCount + amount;
			}
			catch (Exception e)
			{
				result = MaxEnergy(energyType);
			}

			// The checked cast throws for results outside the int range, and the catch then
			// reports the maximum. Example: stored 2, 3.17 refills and max 10 gives 5.
			try
			{
				// The lower bound of 0 matters when the time given is earlier than the last spend.
				amount = LordaraMathf.Clamp(checked((int)result), 0, MaxEnergy(energyType));
			}
			catch (Exception e)
			{
				amount = MaxEnergy(energyType);
			}
			
			return amount;
		}

		public TimeSpan DurationFromLastFillPublic(EnergyType energyType, DateTime time)
		{
			return DurationFromLastFill(energyType, time);
		}
		
		public TimeSpan OnePointRefillDurationPublic(EnergyType energyType)
		{
			return OnePointRefillDuration(energyType);
		}
		
		public TimeSpan SpanToNextRefill(EnergyType energyType, DateTime time)
		{
			// With 30 s per point and 70 s elapsed, the remainder is 10 s, so 20 s are left.
			return OnePointRefillDuration(energyType) - DurationFromLastFill(energyType, time);
		}
		
		public TimeSpan TimeToFullTank(EnergyType energyType, DateTime time)
		{
			// One missing point is covered by SpanToNextRefill. With max 5 and current 2, this
			// leaves 2 full periods plus the time to the next point.
			var missingEnergy = LordaraMathf.Max(EmptyEnergyAmount(energyType, time) - 1, 0);
			
			var missingTime = missingEnergy * OnePointRefillDuration(energyType).TotalSeconds;

			return SpanToNextRefill(energyType, time) + TimeSpan.FromSeconds(missingTime);
		}

		public TimeSpan GetDurationFromLastSpentPublic(EnergyType energyType, DateTime time)
		{
			return GetDurationFromLastSpent(energyType, time);
		}

		public bool IsFullEnergy(EnergyType energyType, DateTime time)
		{
			return GetCurrentAmount(energyType, time) == MaxEnergy(energyType);
		}

		public bool IsNoAnyEnergy(EnergyType energyType, DateTime time)
		{
			return GetCurrentAmount(energyType, time) == 0;
		}

		public string TimeToRefillText(EnergyType energyType, DateTime time)
		{
			// The text is minutes:seconds only, and any hours part of the span is not shown.
			return $"{SpanToNextRefill(energyType, time).Minutes:D2}:{SpanToNextRefill(energyType, time).Seconds:D2}";
		}

		public int MaxEnergy(EnergyType energyType)
		{
			return _def[energyType].MaximumEnergy;
		}

		public PriceDef GetRestorePriceForType(EnergyType energyType)
		{
			return GetRestorePrice(energyType);
		}

		[SharedCommand]
		internal void AddEnergyState(EnergyState energyState)
		{
			// Dictionary.Add throws if the type already has a state. A new state then starts full,
			// with timestamp 0.
			State.EnergyStates.Add(energyState.StateEnergyType, energyState);
			SetFullEnergy(energyState.StateEnergyType, 0);
		}
		
		[SharedCommand("Получить стейт по типу")]
		internal EnergyState GetEnergyState(EnergyType energyType)
		{
			// Throws if the type has no state, for example when MakeDefaultState saw no config.
			return State.EnergyStates[energyType];
		}
		
		[SharedCommand("Получить деф прайса на восстановление типа энергии")]
		internal PriceDef GetRestorePrice(EnergyType energyType)
		{
			return _pricesDefsDict[_def[energyType].PriceId];
		}

		[SharedCommand("Потратить энергию")]
		internal void Spend(EnergyType energyType, int amount)
		{
			// Abs makes a negative amount spend energy too, instead of adding it.
			amount = LordaraMathf.Abs(amount);
			var currentAmount = GetCurrentAmount(energyType, CommandTimestamp);
			// Below the maximum, the ticks already accrued toward the next point are kept. At the
			// maximum, the refill clock restarts from now.
			var fillProgress = currentAmount < MaxEnergy(energyType) ? DurationFromLastFill(energyType, CommandTimestamp).Ticks : 0;

			currentAmount -= amount;

			if(currentAmount < 0)
			{
				// The throw comes before any write, so a failed spend leaves the state unchanged.
				throw new Exception("Not enough energy");
			}
			
			GetEnergyState(energyType).Amount = currentAmount;
			// The timestamp is backdated by the progress already made. With 30 s per point and 10
			// s of progress, the next point arrives 20 s after this spend.
			GetEnergyState(energyType).LastSpentTimestamp = CommandTimestamp.Ticks - fillProgress;
		}
		
		[SharedCommand("Восстановить энергию")]
		internal void BuyFullEnergy(EnergyType energyType, long time)
		{
			var def = _pricesDefsDict[_def[energyType].PriceId];
			
			// Money is charged first, so if the charge throws, the energy is not restored.
			_moneyModule.Spend(def);
			SetFullEnergy(energyType, time);
			
			OnBuyEnergy.Schedule(energyType);
		}
		
		[SharedCommand("Восстановить энергию полностью")]
		internal void SetFullEnergy(EnergyType energyType, long time)
		{
			GetEnergyState(energyType).Amount = MaxEnergy(energyType);
			// The time is stored in DateTime ticks, the unit that GetDurationFromLastSpent reads
			// back.
			GetEnergyState(energyType).LastSpentTimestamp = time;
		}

		private TimeSpan DurationFromLastFill(EnergyType energyType, DateTime time)
		{
			var timeFromLastSpent = GetDurationFromLastSpent(energyType, time).TotalMilliseconds;
			var onePointRefillDuration = OnePointRefillDuration(energyType).TotalMilliseconds;
			// This is the time elapsed within the current, unfinished point.
			return TimeSpan.FromMilliseconds(timeFromLastSpent % onePointRefillDuration);
		}

		private TimeSpan OnePointRefillDuration(EnergyType energyType)
		{
			return TimeSpan.FromSeconds(_def[energyType].OnePointRefillDurationSeconds);
		}

		private TimeSpan GetDurationFromLastSpent(EnergyType energyType, DateTime time)
		{
			var lastSpentTime = new DateTime(GetEnergyState(energyType).LastSpentTimestamp);
			return time - lastSpentTime;
		}

		private int EmptyEnergyAmount(EnergyType energyType, DateTime time)
		{
			// The number of points missing from a full tank at the given time.
			return MaxEnergy(energyType) - GetCurrentAmount(energyType, time);
		}
	}
}

namespace S
{
		/// <summary>
		/// MessagePack payloads for the shared commands, one class per command, with arguments
		/// keyed from 1.
		/// </summary>
		[MessagePack.MessagePackObject()]
		public class EnergyModule_AddEnergyState
		{
			[MessagePack.Key(1)]
			public EnergyState energyState { get; set; }
		}
		[MessagePack.MessagePackObject()]
		public class EnergyModule_GetEnergyState
		{
			[MessagePack.Key(1)]
			public EnergyType energyType { get; set; }
		}
		[MessagePack.MessagePackObject()]
		public class EnergyModule_GetRestorePrice
		{
			[MessagePack.Key(1)]
			public EnergyType energyType { get; set; }
		}
		[MessagePack.MessagePackObject()]
		public class EnergyModule_Spend
		{
			[MessagePack.Key(1)]
			public EnergyType energyType { get; set; }
			[MessagePack.Key(2)]
			public int amount { get; set; }
		}
		[MessagePack.MessagePackObject()]
		public class EnergyModule_BuyFullEnergy
		{
			[MessagePack.Key(1)]
			public EnergyType energyType { get; set; }
			[MessagePack.Key(2)]
			public long time { get; set; }
		}
		[MessagePack.MessagePackObject()]
		public class EnergyModule_SetFullEnergy
		{
			[MessagePack.Key(1)]
			public EnergyType energyType { get; set; }
			[MessagePack.Key(2)]
			public long time { get; set; }
		}
		/// <summary>
		/// Holds one EnergyState per energy type, keyed by type and starting empty.
		/// </summary>
		[MessagePack.MessagePackObject()]
		public class EnergyModuleState
		{
			[MessagePack.Key(0)]
			public global::System.Collections.Generic.Dictionary<EnergyType, EnergyState> EnergyStates = new System.Collections.Generic.Dictionary<EnergyType, EnergyState>();
		}
		[MessagePack.MessagePackObject()]
		public class EnergyState
		{
			[MessagePack.Key(0)]
			public EnergyType StateEnergyType;
			[MessagePack.Key(1)]
			public int Amount;
			[MessagePack.Key(2)]
			public long LastSpentTimestamp;
		}
}
