/*
 * Holds the game's definition tables, each as a serializable list and, for most of them, a
 * dictionary for keyed lookup. The lists carry GooglePageRef attributes that name a page.
 * OnAfterDeserialize turns the filled lists into the dictionaries by clearing each one and
 * refilling it from its list, so it has to run after the lists are loaded and again after any list
 * changes. Most tables are keyed by Id and throw on a duplicate key, while six keyed by other
 * fields keep the first row for each key. PerkDefDict is built differently, by reflection from the
 * short perk rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DraviBex.Serialization;
using DraviBex.SharedLogic.Defs;
using DraviBex.SharedLogic.Modules;
using SharedLogicBase.Sources;
using UnityEngine;

using LegacyChestsRewardPoolDef = DraviBex.SharedLogic.Modules.ChestsRewardPoolDef;

namespace DraviBex.SharedLogic
{
	/// <summary>
	/// Marked Serializable so a serializer that honours the attribute can write the public fields.
	/// The dictionary fields are cleared and refilled by OnAfterDeserialize whatever they held
	/// before.
	/// </summary>
	[Serializable]
	public class Definitions : IGameDefinitions
	{
		/// <summary>
		/// Has no page of its own and is filled in OnAfterDeserialize from PerkDefShorts. Each
		/// PerkDef there gets Id, PoolTag and at most two stat fields, and the rest stay at
		/// PerkDef's defaults.
		/// </summary>
		public Dictionary<string, PerkDef> PerkDefDict = new Dictionary<string, PerkDef>();

		/// <summary>
		/// Keyed by the item's lowercase id field. When two rows share an id, the first in the list
		/// wins and the later one is dropped without error.
		/// </summary>
		[GooglePageRef("Bots_new")] public List<BotPresetDef>                   BotPresetDefsList   = new List<BotPresetDef>();
		public                             Dictionary<string, BotPresetDef>     BotPresetDefsDict   = new Dictionary<string, BotPresetDef>();

		[GooglePageRef("EnergySettings")] public List<EnergyDef>                EnergyDefsList      = new List<EnergyDef>();
		/// <summary>
		/// Keyed by EnergyType with one entry per type, and a repeated type keeps the earliest row.
		/// </summary>
		public                            Dictionary<S.EnergyType, EnergyDef>   EnergyDefsDict      = new Dictionary<S.EnergyType, EnergyDef>();

		[GooglePageRef("SurvivalModeSettings")]	public List<SurviveModeWavesDef> SurviveModeWavesDefsList = new List<SurviveModeWavesDef>();
		/// <summary>
		/// Keyed by wave number, and rows after the first for a given wave are ignored.
		/// </summary>
		public                                 Dictionary<int, SurviveModeWavesDef> SurviveModeWavesDefsDict = new Dictionary<int, SurviveModeWavesDef>();

		[GooglePageRef("SurviveModeRewards")]	public List<SurviveModeRewardsDef> SurviveModeRewardsDefsList = new List<SurviveModeRewardsDef>();
		/// <summary>
		/// Keyed by MinScore, so two reward rows with the same minimum score collapse to the first
		/// one listed.
		/// </summary>
		public                                 Dictionary<int, SurviveModeRewardsDef> SurviveModeRewardsDefsDict = new Dictionary<int, SurviveModeRewardsDef>();

		[GooglePageRef("PushNotifications")] public List<PushNotificationDef>   PushNotificationDefsList = new List<PushNotificationDef>();
		/// <summary>
		/// Keyed by Id with the first row winning on duplicates, unlike the Id-keyed tables further
		/// down, which throw.
		/// </summary>
		public                                  Dictionary<string, PushNotificationDef> PushNotificationDefsDict = new Dictionary<string, PushNotificationDef>();
		
		[GooglePageRef("QuestsRequiriements")] public List<QuestRequiriementDef>  QuestRequiriementDefsList = new List<QuestRequiriementDef>();
		/// <summary>
		/// Keyed by QuestType rather than by Id, so each quest type has at most one requirement
		/// row, the earliest in the list.
		/// </summary>
		public                                 Dictionary<string, QuestRequiriementDef> QuestRequiriementDefDict = new Dictionary<string, QuestRequiriementDef>();

		[GooglePageRef("BattleRewards")] public List<BattleRewardDef> BattleRewardDefs = new List<BattleRewardDef>();
		/// <summary>
		/// From here down, a list and its dictionary share one page attribute. OnAfterDeserialize
		/// still clears the dictionary and rebuilds it from the list with Add, so a repeated or
		/// null Id makes the rebuild throw.
		/// </summary>
		[GooglePageRef("BattleRewards")] public Dictionary<string, BattleRewardDef> BattleRewardDefDict = new Dictionary<string, BattleRewardDef>();
		[GooglePageRef("Modules")] public List<ConsumableModuleDef> ConsumableModuleDefs = new List<ConsumableModuleDef>();
		[GooglePageRef("Modules")] public Dictionary<string, ConsumableModuleDef> ConsumableModuleDefDict = new Dictionary<string, ConsumableModuleDef>();
		/// <summary>
		/// Has no matching dictionary, and OnAfterDeserialize leaves it as loaded.
		/// </summary>
		[GooglePageRef("ModuleBuffs")] public List<ConsumableModuleBuffDef> ConsumableModuleBuffDefs = new List<ConsumableModuleBuffDef>();
		[GooglePageRef("ChestRewards")] public List<ChestsRewardDef> ChestsRewardDefs = new List<ChestsRewardDef>();
		[GooglePageRef("ChestRewards")] public Dictionary<string, ChestsRewardDef> ChestsRewardDefDict = new Dictionary<string, ChestsRewardDef>();
		/// <summary>
		/// Uses the LegacyChestsRewardPoolDef alias for the Modules ChestsRewardPoolDef type. Like
		/// ChestsRewardPoolListDefs, it has no dictionary and is left as loaded.
		/// </summary>
		[GooglePageRef("ChestRewardsPool")] public List<LegacyChestsRewardPoolDef> ChestsRewardPoolDefs = new List<LegacyChestsRewardPoolDef>();
		[GooglePageRef("Chests")] public List<ChestDef> ChestDefs = new List<ChestDef>();
		[GooglePageRef("Chests")] public Dictionary<string, ChestDef> ChestDefDict = new Dictionary<string, ChestDef>();
		[GooglePageRef("ChestRewardsPoolList")] public List<ChestsRewardPoolListDef> ChestsRewardPoolListDefs = new List<ChestsRewardPoolListDef>();
		[GooglePageRef("DailyRewards")] public List<DailyRewardsDef> DailyRewardsDefs = new List<DailyRewardsDef>();
		[GooglePageRef("DailyRewards")] public Dictionary<string, DailyRewardsDef> DailyRewardsDefDict = new Dictionary<string, DailyRewardsDef>();
		[GooglePageRef("Lockers")] public List<LockerDef> LockerDefs = new List<LockerDef>();
		[GooglePageRef("Experience")] public List<ExperienceDef> ExperienceDefs = new List<ExperienceDef>();
		[GooglePageRef("Experience")] public Dictionary<string, ExperienceDef> ExperienceDefDict = new Dictionary<string, ExperienceDef>();
		[GooglePageRef("RewardsModifiersByLevel")] public List<ChestRewardModifierDef> ChestRewardModifierDefs = new List<ChestRewardModifierDef>();
		[GooglePageRef("PirateBoxChests")] public List<PirateBoxChestDef> PirateBoxChestDefs = new List<PirateBoxChestDef>();
		[GooglePageRef("PirateBoxChests")] public Dictionary<string, PirateBoxChestDef> PirateBoxChestDefDict = new Dictionary<string, PirateBoxChestDef>();
		[GooglePageRef("Leagues")] public List<LeagueDef> LeagueDefs = new List<LeagueDef>();
		[GooglePageRef("Leagues")] public Dictionary<string, LeagueDef> LeagueDefDict = new Dictionary<string, LeagueDef>();
		[GooglePageRef("LeagueRewards")] public List<LeagueRewardDef> LeagueRewardDefs = new List<LeagueRewardDef>();
		[GooglePageRef("LeagueRewards")] public Dictionary<string, LeagueRewardDef> LeagueRewardDefDict = new Dictionary<string, LeagueRewardDef>();
		[GooglePageRef("BankCardsDefs")] public List<BankCardsDef> BankCardsDefs = new List<BankCardsDef>();
		[GooglePageRef("BankCardsDefs")] public Dictionary<string, BankCardsDef> BankCardsDefDict = new Dictionary<string, BankCardsDef>();
		[GooglePageRef("Prices")] public List<PriceDef> PriceDefs = new List<PriceDef>();
		[GooglePageRef("Prices")] public Dictionary<string, PriceDef> PriceDefDict = new Dictionary<string, PriceDef>();
		[GooglePageRef("MyTestModuleDef")] public List<MyTestModuleDef> MyTestModuleDefs = new List<MyTestModuleDef>();
		[GooglePageRef("MyTestModuleDef")] public Dictionary<string, MyTestModuleDef> MyTestModuleDefDict = new Dictionary<string, MyTestModuleDef>();
		[GooglePageRef("PerkTriggers")] public List<PerkTriggerDef> PerkTriggerDefs = new List<PerkTriggerDef>();
		[GooglePageRef("PerkTriggers")] public Dictionary<string, PerkTriggerDef> PerkTriggerDefDict = new Dictionary<string, PerkTriggerDef>();
		/// <summary>
		/// The same rows feed two dictionaries: PerkDefShortDict holds them as they are, and
		/// PerkDefDict holds the PerkDef objects expanded from them.
		/// </summary>
		[GooglePageRef("Perks")] public List<PerkDefShort> PerkDefShorts = new List<PerkDefShort>();
		[GooglePageRef("Perks")] public Dictionary<string, PerkDefShort> PerkDefShortDict = new Dictionary<string, PerkDefShort>();
		[GooglePageRef("Premium")] public List<PremiumPackDef> PremiumPackDefs = new List<PremiumPackDef>();
		[GooglePageRef("Premium")] public Dictionary<string, PremiumPackDef> PremiumPackDefDict = new Dictionary<string, PremiumPackDef>();
		[GooglePageRef("PremiumShopItems")] public List<PremiumShopItemDef> PremiumShopItemDefs = new List<PremiumShopItemDef>();
		[GooglePageRef("PremiumShopItems")] public Dictionary<string, PremiumShopItemDef> PremiumShopItemDefDict = new Dictionary<string, PremiumShopItemDef>();
		[GooglePageRef("PremiumShopClaims")] public List<PremiumShopClaimDef> PremiumShopClaimDefs = new List<PremiumShopClaimDef>();
		[GooglePageRef("Quests")] public List<QuestDef> QuestDefs = new List<QuestDef>();
		[GooglePageRef("Quests")] public Dictionary<string, QuestDef> QuestDefDict = new Dictionary<string, QuestDef>();
		[GooglePageRef("Rewards")] public List<RewardDef> RewardDefs = new List<RewardDef>();
		[GooglePageRef("Rewards")] public Dictionary<string, RewardDef> RewardDefDict = new Dictionary<string, RewardDef>();
		[GooglePageRef("PirateBoxes")] public List<PirateBoxDef> PirateBoxDefs = new List<PirateBoxDef>();
		[GooglePageRef("PirateBoxes")] public Dictionary<string, PirateBoxDef> PirateBoxDefDict = new Dictionary<string, PirateBoxDef>();
		[GooglePageRef("Settings")] public List<SettingDef> SettingDefs = new List<SettingDef>();
		[GooglePageRef("Settings")] public Dictionary<string, SettingDef> SettingDefDict = new Dictionary<string, SettingDef>();
		[GooglePageRef("Offers")] public List<OfferDef> OfferDefs = new List<OfferDef>();
		[GooglePageRef("Offers")] public Dictionary<string, OfferDef> OfferDefDict = new Dictionary<string, OfferDef>();
		[GooglePageRef("Submarines")] public List<SubmarineDef> SubmarineDefs = new List<SubmarineDef>();
		[GooglePageRef("Submarines")] public Dictionary<string, SubmarineDef> SubmarineDefDict = new Dictionary<string, SubmarineDef>();
		[GooglePageRef("PremiumPacks")] public List<SubmarinePremiumPackDef> SubmarinePremiumPackDefs = new List<SubmarinePremiumPackDef>();
		[GooglePageRef("QuestEvents")] public List<QuestEventDef> QuestEventDefs = new List<QuestEventDef>();
		[GooglePageRef("QuestEvents")] public Dictionary<string, QuestEventDef> QuestEventDefDict = new Dictionary<string, QuestEventDef>();
		[GooglePageRef("SubmarineUpgrades")] public List<SubmarineUpgradesDef> SubmarineUpgradesDefs = new List<SubmarineUpgradesDef>();
		[GooglePageRef("SubmarineUpgrades")] public Dictionary<string, SubmarineUpgradesDef> SubmarineUpgradesDefDict = new Dictionary<string, SubmarineUpgradesDef>();
		/// <summary>
		/// These two tables, like SubmarinePremiumPackDefs, have no dictionary and are not touched
		/// by OnAfterDeserialize.
		/// </summary>
		[GooglePageRef("UpgradeBlueprintChances")] public List<UpgradeBlueprintChancesDef> UpgradeBlueprintChancesDefs = new List<UpgradeBlueprintChancesDef>();
		[GooglePageRef("SubmarinesFatigue")] public List<SubmarinesFatigueDef> SubmarinesFatigueDefs = new List<SubmarinesFatigueDef>();
		[GooglePageRef("SubmarinesSlots")] public List<SubmarineSlotDef> SubmarineSlotDefs = new List<SubmarineSlotDef>();
		[GooglePageRef("SubmarinesSlots")] public Dictionary<string, SubmarineSlotDef> SubmarineSlotDefDict = new Dictionary<string, SubmarineSlotDef>();
		
		
		/// <summary>
		/// Rebuilds every dictionary field from its list. Each block clears first, so calling this
		/// again after the lists are reloaded replaces the old entries instead of adding to them.
		/// The Id-keyed blocks use Add and stop the whole rebuild with an exception at the first
		/// duplicate or null Id. Dictionaries whose blocks come after that point keep their
		/// previous contents.
		/// </summary>
		public void OnAfterDeserialize()
		{
			// Example: rows with Ids a, b, a add a and b, then Add throws ArgumentException on the
			// second a, and no later block runs.
			BattleRewardDefDict.Clear();
			for (var i = 0; i < BattleRewardDefs.Count; i++)
			{
				var item = BattleRewardDefs[i];
				BattleRewardDefDict.Add(item.Id, item);
			}

			ConsumableModuleDefDict.Clear();
			for (var i = 0; i < ConsumableModuleDefs.Count; i++)
			{
				var item = ConsumableModuleDefs[i];
				ConsumableModuleDefDict.Add(item.Id, item);
			}

			ChestsRewardDefDict.Clear();
			for (var i = 0; i < ChestsRewardDefs.Count; i++)
			{
				var item = ChestsRewardDefs[i];
				ChestsRewardDefDict.Add(item.Id, item);
			}

			ChestDefDict.Clear();
			for (var i = 0; i < ChestDefs.Count; i++)
			{
				var item = ChestDefs[i];
				ChestDefDict.Add(item.Id, item);
			}

			DailyRewardsDefDict.Clear();
			for (var i = 0; i < DailyRewardsDefs.Count; i++)
			{
				var item = DailyRewardsDefs[i];
				DailyRewardsDefDict.Add(item.Id, item);
			}

			ExperienceDefDict.Clear();
			for (var i = 0; i < ExperienceDefs.Count; i++)
			{
				var item = ExperienceDefs[i];
				ExperienceDefDict.Add(item.Id, item);
			}

			PirateBoxChestDefDict.Clear();
			for (var i = 0; i < PirateBoxChestDefs.Count; i++)
			{
				var item = PirateBoxChestDefs[i];
				PirateBoxChestDefDict.Add(item.Id, item);
			}

			LeagueDefDict.Clear();
			for (var i = 0; i < LeagueDefs.Count; i++)
			{
				var item = LeagueDefs[i];
				LeagueDefDict.Add(item.Id, item);
			}

			LeagueRewardDefDict.Clear();
			for (var i = 0; i < LeagueRewardDefs.Count; i++)
			{
				var item = LeagueRewardDefs[i];
				LeagueRewardDefDict.Add(item.Id, item);
			}

			BankCardsDefDict.Clear();
			for (var i = 0; i < BankCardsDefs.Count; i++)
			{
				var item = BankCardsDefs[i];
				BankCardsDefDict.Add(item.Id, item);
			}

			PriceDefDict.Clear();
			for (var i = 0; i < PriceDefs.Count; i++)
			{
				var item = PriceDefs[i];
				PriceDefDict.Add(item.Id, item);
			}

			MyTestModuleDefDict.Clear();
			for (var i = 0; i < MyTestModuleDefs.Count; i++)
			{
				var item = MyTestModuleDefs[i];
				MyTestModuleDefDict.Add(item.Id, item);
			}

			PerkTriggerDefDict.Clear();
			for (var i = 0; i < PerkTriggerDefs.Count; i++)
			{
				var item = PerkTriggerDefs[i];
				PerkTriggerDefDict.Add(item.Id, item);
			}

			PerkDefShortDict.Clear();
			for (var i = 0; i < PerkDefShorts.Count; i++)
			{
				var item = PerkDefShorts[i];
				PerkDefShortDict.Add(item.Id, item);
			}

			PremiumPackDefDict.Clear();
			for (var i = 0; i < PremiumPackDefs.Count; i++)
			{
				var item = PremiumPackDefs[i];
				PremiumPackDefDict.Add(item.Id, item);
			}

			PremiumShopItemDefDict.Clear();
			for (var i = 0; i < PremiumShopItemDefs.Count; i++)
			{
				var item = PremiumShopItemDefs[i];
				PremiumShopItemDefDict.Add(item.Id, item);
			}

			QuestDefDict.Clear();
			for (var i = 0; i < QuestDefs.Count; i++)
			{
				var item = QuestDefs[i];
				QuestDefDict.Add(item.Id, item);
			}

			RewardDefDict.Clear();
			for (var i = 0; i < RewardDefs.Count; i++)
			{
				var item = RewardDefs[i];
				RewardDefDict.Add(item.Id, item);
			}

			PirateBoxDefDict.Clear();
			for (var i = 0; i < PirateBoxDefs.Count; i++)
			{
				var item = PirateBoxDefs[i];
				PirateBoxDefDict.Add(item.Id, item);
			}

			// Settings follow the same strict rule, so a repeated setting Id stops the rebuild
			// here rather than being skipped.
			SettingDefDict.Clear();
			for (var i = 0; i < SettingDefs.Count; i++)
			{
				var item = SettingDefs[i];
				SettingDefDict.Add(item.Id, item);
			}

			OfferDefDict.Clear();
			for (var i = 0; i < OfferDefs.Count; i++)
			{
				var item = OfferDefs[i];
				OfferDefDict.Add(item.Id, item);
			}

			SubmarineDefDict.Clear();
			for (var i = 0; i < SubmarineDefs.Count; i++)
			{
				var item = SubmarineDefs[i];
				SubmarineDefDict.Add(item.Id, item);
			}

			QuestEventDefDict.Clear();
			for (var i = 0; i < QuestEventDefs.Count; i++)
			{
				var item = QuestEventDefs[i];
				QuestEventDefDict.Add(item.Id, item);
			}

			SubmarineUpgradesDefDict.Clear();
			for (var i = 0; i < SubmarineUpgradesDefs.Count; i++)
			{
				var item = SubmarineUpgradesDefs[i];
				SubmarineUpgradesDefDict.Add(item.Id, item);
			}

			// This is the last Id-keyed block that uses Add. The perk expansion below reads the
			// lists directly, so it does not depend on any dictionary built above.
			SubmarineSlotDefDict.Clear();
			for (var i = 0; i < SubmarineSlotDefs.Count; i++)
			{
				var item = SubmarineSlotDefs[i];
				SubmarineSlotDefDict.Add(item.Id, item);
			}
			
			// Builds full PerkDef objects from the short rows by reading PerkDefShorts directly,
			// not PerkDefShortDict.
			PerkDefDict.Clear();
			// GetFields with no flags returns the public fields of PerkDef. Properties and
			// non-public fields are not candidates, so a stat name that matches only a property is
			// ignored.
			FieldInfo[] fields = typeof(PerkDef).GetFields();
			for (var i = 0; i < PerkDefShorts.Count; i++)
			{
				var defShort = PerkDefShorts[i];
				var perkDef = new PerkDef();
				perkDef.Id = defShort.Id;
				perkDef.PoolTag = defShort.PoolTag;
				
				// Field names are matched exactly and case-sensitively. Example: if Stat1 names a
				// public PerkDef field F and Value1 is 5, F becomes 5; a name with no match,
				// including null, leaves the perk unchanged. SetValue throws if Value1's type
				// cannot be assigned to the field.
				var field = fields.FirstOrDefault(x => x.Name == defShort.Stat1);
				if (field != null)
				{
					field.SetValue(perkDef, defShort.Value1);
				}
				
				// Runs the same lookup for the second stat. If Stat1 and Stat2 name the same
				// field, Value2 overwrites Value1.
				field = fields.FirstOrDefault(x => x.Name == defShort.Stat2);
				if (field != null)
				{
					field.SetValue(perkDef, defShort.Value2);
				}
				
				// Add would throw on a repeated Id, but PerkDefShortDict was built from the same
				// list with Add a few blocks earlier, so such a duplicate has already thrown
				// there.
				PerkDefDict.Add(perkDef.Id, perkDef);
			}

			// The remaining tables tolerate duplicates. Each keeps the first row for a key and
			// silently skips the rest, so the order of rows in the list decides which one is used.
			QuestRequiriementDefDict.Clear();
			for (var i = 0; i < QuestRequiriementDefsList.Count; i++)
			{
				var item = QuestRequiriementDefsList[i];
				// ContainsKey throws ArgumentNullException for a null string key, so only
				// duplicates are skipped here, not null QuestType values.
				if (!QuestRequiriementDefDict.ContainsKey(item.QuestType))
				{
					QuestRequiriementDefDict.Add(item.QuestType, item);
				}
			}
			
			// Same first-row-wins rule, keyed by the lowercase id field rather than Id.
			BotPresetDefsDict.Clear();
			for (var i = 0; i < BotPresetDefsList.Count; i++)
			{
				var item = BotPresetDefsList[i];
				if (!BotPresetDefsDict.ContainsKey(item.id))
				{
					BotPresetDefsDict.Add(item.id, item);
				}
			}
			
			PushNotificationDefsDict.Clear();
			for (var i = 0; i < PushNotificationDefsList.Count; i++)
			{
				var item = PushNotificationDefsList[i];
				if (!PushNotificationDefsDict.ContainsKey(item.Id))
				{
					PushNotificationDefsDict.Add(item.Id, item);
				}
			}
			
			EnergyDefsDict.Clear();
			for (var i = 0; i < EnergyDefsList.Count; i++)
			{
				var item = EnergyDefsList[i];
				if (!EnergyDefsDict.ContainsKey(item.EnergyType))
				{
					EnergyDefsDict.Add(item.EnergyType, item);
				}
			}
			
			// Wave is an int key, so there is no null case. Example: rows for waves 1, 2, 2 give
			// two entries, with the first wave-2 row kept.
			SurviveModeWavesDefsDict.Clear();
			for (var i = 0; i < SurviveModeWavesDefsList.Count; i++)
			{
				var item = SurviveModeWavesDefsList[i];
				if (!SurviveModeWavesDefsDict.ContainsKey(item.Wave))
				{
					SurviveModeWavesDefsDict.Add(item.Wave, item);
				}
			}
			
			// Example: rows with MinScore 0, 100, 100 leave two entries, 0 and the first 100 row.
			// Choosing a reward for a given score is left to whoever reads the dictionary.
			SurviveModeRewardsDefsDict.Clear();
			for (var i = 0; i < SurviveModeRewardsDefsList.Count; i++)
			{
				var item = SurviveModeRewardsDefsList[i];
				if (!SurviveModeRewardsDefsDict.ContainsKey(item.MinScore))
				{
					SurviveModeRewardsDefsDict.Add(item.MinScore, item);
				}
			}
		}
	}
}
