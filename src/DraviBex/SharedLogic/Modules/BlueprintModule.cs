/*
 * Stores submarine blueprints as individual storage items, one item per blueprint, told apart by
 * blueprint type and tier. Counting, checking and spending all filter the storage module's
 * blueprint-class items through GetSubmarineBlueprints, so an amount is the number of matching
 * items. Adding creates new items with freshly allocated serial ids. Both adding and spending
 * schedule change events that the constructor binds to the module's ScheduledActionCaller.
 */
using System.Linq;
using MessagePack;
using DraviBex.SharedLogicBase;
using S;
using UnityDI;

namespace DraviBex.SharedLogic.Modules
{
	public class BlueprintModule : SharedLogicModule<EmptyState>
	{
		[Dependency]
		private StorageModule _storageModule;

		/// <summary>
		/// OnBlueprintAdded carries the blueprint type and the new total for that tier.
		/// OnBlueprintEarned carries the type, amount added, source and itemId. OnBlueprintSpent
		/// carries the type, requested amount and a "tier_N" label.
		/// </summary>
		public ScheduledAction<SubmarineBlueprintType, int> OnBlueprintAdded;
		public ScheduledAction<SubmarineBlueprintType, int, string, string> OnBlueprintEarned;
		public ScheduledAction<SubmarineBlueprintType, int, string> OnBlueprintSpent;
		public ScheduledAction AmountChanged;

		public BlueprintModule()
		{
			OnBlueprintAdded = new ScheduledAction<SubmarineBlueprintType, int>(ScheduledActionCaller);
			OnBlueprintEarned = new ScheduledAction<SubmarineBlueprintType, int, string, string>(ScheduledActionCaller);
			OnBlueprintSpent = new ScheduledAction<SubmarineBlueprintType, int, string>(ScheduledActionCaller);
			AmountChanged = new ScheduledAction(ScheduledActionCaller);
		}

		internal SubmarineBlueprintItem[] GetSubmarineBlueprints(SubmarineBlueprintType blueprintType, int tier)
		{
			var items = _storageModule.GetItemsByClass(ItemClass.SubmarineBlueprint).OfType<SubmarineBlueprintItem>();
			return items.Where(a => a.Type == blueprintType && a.Tier == tier).ToArray();
		}

		public bool SubmarineEnough(SubmarineBlueprintType blueprintType, int tier, int amount)
		{
			var items = GetSubmarineBlueprints(blueprintType, tier);
			return items.Length >= amount;
		}

		public int GetSubmarineBlueprintsAmount(SubmarineBlueprintType blueprintType, int tier)
		{
			return GetSubmarineBlueprints(blueprintType, tier).Length;
		}
		
		/// <summary>
		/// Removes up to amount matching items. If fewer exist, all of them are removed, and the
		/// spent event still reports the requested amount.
		/// </summary>
		internal void SubmarineSpend(SubmarineBlueprintType blueprintType, int tier, int amount)
		{
			var items = GetSubmarineBlueprints(blueprintType, tier).Take(amount).ToArray();
			for (int i = 0; i < items.Length; i++)
			{
				_storageModule.RemoveItem(items[i].SerialId);
			}

			AmountChanged.Schedule();
			OnBlueprintSpent.Schedule(blueprintType, amount, "tier_" + tier);
		}

		/// <summary>
		/// The four typed commands below only fix the blueprint type and forward to the general
		/// overload.
		/// </summary>
		[SharedCommand]
		internal void AddSubmarineHullBlueprints(int tier, int amount, string source, string itemId)
		{
			AddSubmarineBlueprints(SubmarineBlueprintType.Hull, tier, amount, source, itemId);
		}

		[SharedCommand]
		internal void AddSubmarineEngineBlueprints(int tier, int amount, string source, string itemId)
		{
			AddSubmarineBlueprints(SubmarineBlueprintType.Engine, tier, amount, source, itemId);
		}

		[SharedCommand]
		internal void AddSubmarineMainWeaponBlueprints(int tier, int amount, string source, string itemId)
		{
			AddSubmarineBlueprints(SubmarineBlueprintType.MainWeapon, tier, amount, source, itemId);
		}

		[SharedCommand]
		internal void AddSubmarineSecondWeaponBlueprints(int tier, int amount, string source, string itemId)
		{
			AddSubmarineBlueprints(SubmarineBlueprintType.SecondWeapon, tier, amount, source, itemId);
		}

		/// <summary>
		/// Turns the type name into the enum with Enum.Parse, which is case-sensitive and throws
		/// ArgumentException for an unknown name.
		/// </summary>
		internal void AddSubmarineBlueprints(string blueprintType, int tier, int amount, string source, string itemId)
		{
			var parseBlueprintType = (SubmarineBlueprintType)System.Enum.Parse(typeof(SubmarineBlueprintType), blueprintType);
			AddSubmarineBlueprints(parseBlueprintType, tier, amount, source, itemId);
		}

		[SharedCommand("Добавить блупринтов указанного тира")]
		internal void AddSubmarineBlueprints(SubmarineBlueprintType blueprintType, int tier, int amount, string source, string itemId)
		{
			// A zero or negative amount adds no items, but the events below are still scheduled.
			for (int i = 0; i < amount; i++)
			{
				var item = new SubmarineBlueprintItem
				{
					SerialId = _storageModule.AllocateSerialId(),
					ItemClass = ItemClass.SubmarineBlueprint,
					ItemId = string.Empty,
					Tier = tier,
					Type = blueprintType,
				};

				_storageModule.AddItem(item);
			}

			OnBlueprintEarned.Schedule(blueprintType, amount, source, itemId);
			// The total is counted again after adding: 3 existing plus 2 added reports 5.
			OnBlueprintAdded.Schedule(blueprintType, GetSubmarineBlueprintsAmount(blueprintType, tier));

			AmountChanged.Schedule();
		}
	}
}

namespace S
{
	/// <summary>
	/// MessagePack argument wrappers. Keys start at 1 and follow the method parameter order.
	/// </summary>
	[MessagePackObject]
	public class BlueprintModule_AddSubmarineHullBlueprints 
	{
		[Key(1)]
		public int tier { get; set; }
		[Key(2)]
		public int amount { get; set; }
		[Key(3)]
		public string source { get; set; }
		[Key(4)]
		public string itemId { get; set; }
	}

	[MessagePackObject]
	public class BlueprintModule_AddSubmarineEngineBlueprints 
	{
		[Key(1)]
		public int tier { get; set; }
		[Key(2)]
		public int amount { get; set; }
		[Key(3)]
		public string source { get; set; }
		[Key(4)]
		public string itemId { get; set; }
	}
}

namespace S
{
	[MessagePackObject]
	public class BlueprintModule_AddSubmarineMainWeaponBlueprints
	{
		[Key(1)]
		public int tier { get; set; }
		[Key(2)]
		public int amount { get; set; }
		[Key(3)]
		public string source { get; set; }
		[Key(4)]
		public string itemId { get; set; }
	}

	[MessagePackObject]
	public class BlueprintModule_AddSubmarineSecondWeaponBlueprints
	{
		[Key(1)]
		public int tier { get; set; }
		[Key(2)]
		public int amount { get; set; }
		[Key(3)]
		public string source { get; set; }
		[Key(4)]
		public string itemId { get; set; }
	}

	[MessagePackObject]
	public class BlueprintModule_AddSubmarineBlueprints
	{
		[Key(1)]
		public SubmarineBlueprintType blueprintType { get; set; }
		[Key(2)]
		public int tier { get; set; }
		[Key(3)]
		public int amount { get; set; }
		[Key(4)]
		public string source { get; set; }
		[Key(5)]
		public string itemId { get; set; }
	}
}
