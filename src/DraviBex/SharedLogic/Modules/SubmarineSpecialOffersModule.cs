/*
 * Keeps a player's special offers in State: a list of offer entries, each holding an offer id, the
 * tick it was added, Used, IsView and IsRegular flags, plus the list of offer types that are
 * unlocked. Entries are added through AddOffer, either by UpdateOffers, which walks each unlocked
 * type, or by the level-up, failed-upgrade and submarine-purchase handlers that OnInjected hooks
 * up, which call AddOfferId. UpdateOffers first removes duplicate types, then sets IsView on
 * timed-out entries, then tries a boat offer, then fills each unlocked type. ClaimOffer maps a
 * store SKU back to its offer, marks it used, may unlock more types, and reruns UpdateOffers. The
 * query methods read the same list to decide what to show.
 */
using UnityDI;
using DraviBex.Serialization;
using DraviBex.SharedLogicBase;
using System.Collections.Generic;
using System.Linq;
using S;
using System;

namespace DraviBex.SharedLogic.Modules
{
	public class SubmarineSpecialOffersModule : SharedLogicModule<SpecialOffersModuleState>, IDependent
	{
		/// <summary>
		/// Offer definitions as a list, whose order sets the order UpdateOfferType and AddBoatOffer
		/// walk them in, and as a lookup by offer id used by the queries.
		/// </summary>
		[GooglePageRef("Offers")]
		[Dependency]
		private List<OfferDef> _offerDefs;
		[Dependency]
		private Dictionary<string, OfferDef> _offerDefsDict;
		[Dependency]
		private Dictionary<string, ChestsRewardDef> _rewardsDict;

		/// <summary>
		/// Premium items as a list, searched by SkuId in ClaimOffer and IsOfferPack, and as a
		/// lookup by item id in GetPriceSkuId.
		/// </summary>
		[GooglePageRef("PremiumShopItems")]
		[Dependency]
		private List<PremiumShopItemDef> _premiumPackItemDefs;
		[Dependency]
		private Dictionary<string, PremiumShopItemDef> _premiumShopItemDefsDict;

		/// <summary>
		/// Submarine definitions as a list, filtered to owned ids when a submarine is bought, and
		/// as a lookup by item id that supplies the tier on a failed upgrade.
		/// </summary>
		[GooglePageRef("Submarines")]
		[Dependency]
		private List<SubmarineDef> _submarinesDefs;
		[Dependency]
		private Dictionary<string, SubmarineDef> _submarinesDefsDict;

		[Dependency]
		private LockerModule _lockerModule;
		[Dependency]
		private MoneyModule _moneyModule;
		[Dependency]
		private SubmarineChestModule _chestModule;
		[Dependency]
		private ExperienceModule _experienceModule;
		[Dependency]
		private SubmarinesModule _submarinesModule;
		[Dependency]
		private SubmarineUpgradesModule _submarineUpgradesModule;
		[Dependency]
		private StorageModule _storageModule;
		[Dependency]
		private RandomModule _randomModule;
		[Dependency]
		private LeaguesModule _leaguesModule;
		[Dependency]
		private SubmarinePremiumShopModule _premiumShop;

		/// <summary>
		/// Kept outside State and set only by ClaimOffer when a Regular offer is bought;
		/// HasAnyOffer reads it.
		/// </summary>
		private bool isBuyRegularInSession = false; 
		/// <summary>
		/// Scheduled through ScheduledActionCaller by AddOffer, ClaimOffer and UnlockOffer.
		/// </summary>
		public ScheduledAction<OfferDef> OnAddedOffer;
		public ScheduledAction<OfferDef> OnBuyOffer;
		public ScheduledAction OnUnlockOffer;

		public SubmarineSpecialOffersModule()
		{
			OnAddedOffer = new ScheduledAction<OfferDef>(ScheduledActionCaller);
			OnBuyOffer = new ScheduledAction<OfferDef>(ScheduledActionCaller);
			OnUnlockOffer = new ScheduledAction(ScheduledActionCaller);
		}
		
		/// <summary>
		/// Returns the State list itself, so any change a caller makes goes into state.
		/// </summary>
		public List<SpecialOfferState> GetCurrentOffers
		{
			get
			{
				return State.Offers;
			}
		}

		public List<OfferType> GetUnlockOffersType
		{
			get
			{ 
				return State.UnlockOffersType;
			}
		}

		/// <summary>
		/// If the definitions are not injected yet, this returns and UnlockOffersType stays as the
		/// base default left it; otherwise Starter and Regular start unlocked.
		/// </summary>
		public override void MakeDefaultState()
		{
			base.MakeDefaultState();

			if (_offerDefs == null)
				return;

			State.UnlockOffersType = new List<OfferType>();
			State.UnlockOffersType.Add(OfferType.Starter);
			State.UnlockOffersType.Add(OfferType.Regular);
		}

		/// <summary>
		/// Subscribes the three handlers that add offers in response to level-ups, failed upgrades
		/// and submarine purchases.
		/// </summary>
		public void OnInjected()
		{
			_experienceModule.OnLevelUpInternal += OnLevelUpOffer;
			_submarineUpgradesModule.OnUpgradeFailInternal += OnUpgradeOffer;
			_submarinesModule.OnBuySubmarineInternal += OnBuySubmarineTierOffer;
		}

		/// <summary>
		/// Shared command that takes the type as text; GetTypeFromString resolves it.
		/// </summary>
		[SharedCommand]
		internal void UnlockOfferType(string type)
		{
			var offerType = GetTypeFromString(type);
			UnlockOffer(offerType);

		}

		/// <summary>
		/// The type is recorded before UpdateOffers runs, so the newly unlocked type gets its
		/// offers in the same call.
		/// </summary>
		public void UnlockOffer(OfferType type)
		{
			AddUnlockerOfferType(type);
			OnUnlockOffer.Schedule();
			UpdateOffers();
		}

		/// <summary>
		/// Adds the type only if it is not already there; a dedup pass runs first.
		/// </summary>
		internal void AddUnlockerOfferType(OfferType type)
		{
			CleanDoubleUnlockOffers();
			if (!State.UnlockOffersType.Contains(type))
			{
				State.UnlockOffersType.Add(type);
			}
		}

		/// <summary>
		/// Buying a tier 3 submarine unlocks Advanced and a tier 4 one unlocks Ultimate; then, if
		/// fewer than two owned submarine definitions share the bought tier, the Blueprint offer
		/// whose UnlockTier equals that tier is added.
		/// </summary>
		internal void OnBuySubmarineTierOffer(string submarineDefId)
		{
			var submarineDef = _submarinesModule.GetSubmarineDef(submarineDefId);
			var tier = submarineDef.Tier;
			if (tier == 3)
			{
				UnlockOffer(OfferType.Advanced);
			}

			if (tier == 4)
			{
				UnlockOffer(OfferType.Ultimate);
			}

			var allSubmarines = _submarinesModule.GetAllSubmarines().Select(x => x.ItemId).ToList();
			var allSubmarinesDef = _submarinesDefs.Where(a => allSubmarines.Contains(a.Id)).ToList();
			var allSubmarinesDefbyTier = allSubmarinesDef.FindAll(a => a.Tier == tier);

			if (allSubmarinesDefbyTier.Count < 2)
			{
				var blueprintOffers = _offerDefs.FindAll(a => a.OfferType == OfferType.Blueprint);

				var blueprintOffer = blueprintOffers.FirstOrDefault(a => a.UnlockTier == tier);

				AddOfferId(blueprintOffer.Id);
			}
		}

		/// <summary>
		/// Adds every Experience offer whose UnlockLevel equals the new level.
		/// </summary>
		internal void OnLevelUpOffer(int level)
		{
			var levelOffers = _offerDefs.FindAll(a => a.OfferType == OfferType.Experience);
			foreach (var offer in levelOffers)
			{
				if (offer.UnlockLevel == level)
				{
					AddOfferId(offer.Id);
				}
			}

		}

		/// <summary>
		/// UpgradeChanceAdd is rounded to two places and compared with 0.04f, which as a double is
		/// just under 0.04, so a rounded 0.04 passes. For example, 0.046 rounds to 0.05 and adds
		/// the Roulette offer for the submarine's tier, while 0.034 rounds to 0.03 and adds
		/// nothing.
		/// </summary>
		internal void OnUpgradeOffer(SubmarineItem submarineItem)
		{
			double roundedChanceAdd = System.Math.Round(submarineItem.UpgradeChanceAdd, 2);
			double chanceThreshold = 0.04f;
			var submarineDef = _submarinesDefsDict[submarineItem.ItemId];
			var tier = submarineDef.Tier;
			if (roundedChanceAdd >= chanceThreshold)
			{
				var rouletteOffers = _offerDefs.FindAll(x => x.OfferType == OfferType.Roulette);

				var rouletteOffer = rouletteOffers.FirstOrDefault(x => x.UnlockTier == tier);

				AddOfferId(rouletteOffer.Id);
			}
		}

		/// <summary>
		/// True while some Trophy entry is neither used nor viewed.
		/// </summary>
		public bool HasLeagueOffer()
		{
			return HasOffer(OfferType.Trophy);
		}

		/// <summary>
		/// Shared command that adds a Trophy offer picked through the shared random module.
		/// </summary>
		[SharedCommand]
		internal void AddLagueOffer()
		{
			var offersLegue = _offerDefs.FindAll(a => a.OfferType == OfferType.Trophy);
			var randomInd = _randomModule.RandomInt(0, offersLegue.Count);
			AddOfferId(offersLegue[randomInd].Id);
		}

		/// <summary>
		/// Returns at once while any boat entry is pending, meaning neither used nor viewed.
		/// Otherwise it walks the boat definitions in list order and skips any whose reward holds
		/// no submarine or a submarine the player already owns. It adds the first boat that has
		/// never been offered. A boat that was offered before is added again only if it is
		/// multi-use, its first entry is used or viewed, and it is the least-offered boat id. At
		/// most one offer is added per call.
		/// </summary>
		internal void AddBoatOffer()
		{
			var boatOffers = _offerDefs.FindAll(a => a.OfferType == OfferType.Boat);
			var boatOffersState = State.Offers.Where(a => boatOffers.Select(x => x.Id).Contains(a.OfferId));

			foreach (var boat in boatOffersState)
			{
				if (boat.IsView == false && boat.Used == false)
				{
					return;
				}
			}

			var allSubmarines = _submarinesModule.GetAllSubmarines().Select(x => x.ItemId).ToList();
			for (int i = 0; i < boatOffers.Count; i++)
			{
				var boatId = GetBoatNameOnOffer(boatOffers[i].Id);
				if (string.IsNullOrEmpty(boatId))
				{
					continue;
				}
				if (allSubmarines.Contains(boatId))
				{
					continue;
				}

				// Takes the first entry for this id, while AddOfferId looks at the last; a missing
				// entry shows up as an empty OfferId on the default result.
				var offerState = State.Offers.FirstOrDefault(o => o.OfferId == boatOffers[i].Id);
				if (string.IsNullOrEmpty(offerState.OfferId) == false)
				{
					if (boatOffers[i].IsMultyUse)
					{
						if (offerState.Used || offerState.IsView)
						{
							var offerIdMin = GetMinCountBoatOfferInState();
							if (offerIdMin == boatOffers[i].Id)
							{
								AddOffer(boatOffers[i]);
								break;
							}
						}
					}
				}
				else
				{
					AddOffer(boatOffers[i]);
					break;
				}
			}
		}

		/// <summary>
		/// Returns the boat offer id with the fewest copies in state. Example: A twice and B once
		/// gives B. The running minimum starts above the total count and only a strictly smaller
		/// group replaces it, so a single distinct id is returned, and on ties the first group wins.
		/// </summary>
		private string GetMinCountBoatOfferInState()
		{
			string offerReturn = string.Empty;
			var boatOffersIds = _offerDefs.FindAll(a => a.OfferType == OfferType.Boat).Select(x => x.Id);
			var foundBoatInState = State.Offers.Where(a => boatOffersIds.Contains(a.OfferId));
			int minCountBought = foundBoatInState.Count() + 1;
			foreach (var offers in foundBoatInState.GroupBy(a => a.OfferId))
			{
				if (offers.Count() < minCountBought)
				{
					minCountBought = offers.Count();
					offerReturn = offers.Key;
				}
			}
			return offerReturn;
		}

		/// <summary>
		/// Removes duplicates only when the list is longer than the enum, since with N values any
		/// list of N+1 entries must repeat one. It keeps first occurrences in order and refills the
		/// same list instance.
		/// </summary>
		internal void CleanDoubleUnlockOffers()
		{
			if (State.UnlockOffersType.Count > Enum.GetValues(typeof(OfferType)).Length)
			{
				var unlockOffersType = new List<OfferType>();
				foreach (var offerType in State.UnlockOffersType)
				{
					if (unlockOffersType.Contains(offerType) == false)
					{
						unlockOffersType.Add(offerType);
					}
				}

				State.UnlockOffersType.Clear();
				State.UnlockOffersType.AddRange(unlockOffersType);
			}
		}

		/// <summary>
		/// Matches by substring over all enum values. The last match in enum order wins, and text
		/// that matches no value gives Starter. For example, "RegularOffer" gives Regular.
		/// </summary>
		private OfferType GetTypeFromString(string type)
		{
			OfferType offerType = OfferType.Starter;
			foreach (OfferType item in Enum.GetValues(typeof(OfferType)))
			{
				if (type.Contains(item.ToString()))
				{
					offerType = item;
				}
			}
			return offerType;
		}

		/// <summary>
		/// True if any unlocked type has something new to show.
		/// </summary>
		public bool HasNewOffers()
		{
			var types = GetUnlockOffersType;
			foreach (var type in types)
			{
				if (HasNewOffers(type))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// A type counts as new when state holds no entry of that type, or when its last entry is
		/// used and there are fewer entries of that type than definitions. For example, with 3
		/// Experience definitions and 2 entries, the last of them used, this returns true.
		/// </summary>
		private bool HasNewOffers(OfferType type)
		{
			if (State.Offers.Any(o => _offerDefsDict[o.OfferId].OfferType == type) == false ||
				(State.Offers.Last(o => _offerDefsDict[o.OfferId].OfferType == type).Used && State.Offers.Count(o => _offerDefsDict[o.OfferId].OfferType == type) < _offerDefs.Count(d => d.OfferType == type)))
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Pending means neither Used nor IsView.
		/// </summary>
		public bool HasOffer(OfferType offerType)
		{
			for (int i = 0; i < State.Offers.Count; ++i)
			{
				if (_offerDefsDict[State.Offers[i].OfferId].OfferType == offerType)
				{
					if (State.Offers[i].Used == false)
					{
						if (State.Offers[i].IsView == false)
						{
							return true;
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// True for any pending entry, or for any regular entry, even a used or viewed one, until a
		/// regular offer is bought in this session.
		/// </summary>
		public bool HasAnyOffer()
		{
			for (int i = 0; i < State.Offers.Count; ++i)
			{
				if (State.Offers[i].Used == false)
				{
					if (State.Offers[i].IsView == false)
					{
						return true;
					}
				}
				if (State.Offers[i].IsRegular && (isBuyRegularInSession == false))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Returns the first pending entry of the type; when there is none it returns a fresh
		/// state, which callers can recognise by its empty OfferId.
		/// </summary>
		public SpecialOfferState GetCurrentOffer(OfferType offerType)
		{
			for (int i = 0; i < State.Offers.Count; ++i)
			{
				if (_offerDefsDict[State.Offers[i].OfferId].OfferType == offerType)
				{
					if (State.Offers[i].Used == false)
					{
						if (State.Offers[i].IsView == false)
						{
							return State.Offers[i];
						}
					}
				}
			}
			return new SpecialOfferState();
		}

		/// <summary>
		/// Picks in priority order: a random starter entry, then a random roulette entry from the
		/// available list, then a random available entry. Starter entries are matched by id against
		/// all of State.Offers. A new System.Random is made on every call.
		/// </summary>
		public SpecialOfferState GetAvailableOffer()
		{
			var avalEblOffers = GetAvailableOffers();
			System.Random rnd= new System.Random();
			if (avalEblOffers.Count > 0)
			{
				var offerId = avalEblOffers.Select(a => a.OfferId);
				var starterOffers = _offerDefs.FindAll(a => a.OfferType == OfferType.Starter && offerId.Contains(a.Id)).Select(a=>a.Id).ToList();
				var starterOfferState=State.Offers.Where(o => starterOffers.Contains(o.OfferId)).ToList();
				if (starterOfferState.Count > 0)
				{
					var offerIndex = rnd.Next(starterOfferState.Count);
					return starterOfferState[offerIndex];
				}
				else
				{
					var rouletteOffers = _offerDefs.FindAll(a => a.OfferType == OfferType.Roulette && offerId.Contains(a.Id)).Select(a => a.Id).ToList();
					var rouletteOfferState = avalEblOffers.Where(o => rouletteOffers.Contains(o.OfferId)).ToList();
					if (rouletteOfferState.Count > 0)
					{
						var offerIndex =rnd.Next( rouletteOfferState.Count);
						return rouletteOfferState[offerIndex];
					}
				}
				var offerIndexElse = rnd.Next(avalEblOffers.Count);
				return avalEblOffers[offerIndexElse];
			}
			return new SpecialOfferState();
		}

		/// <summary>
		/// Collects pending non-regular entries; only when there are none does it fall back to
		/// every regular entry, whatever its flags.
		/// </summary>
		public List<SpecialOfferState> GetAvailableOffers()
		{
			List<SpecialOfferState> ret = new List<SpecialOfferState>();
			for (int i = 0; i < State.Offers.Count; ++i)
			{
				if (State.Offers[i].Used == false)
				{
					if (State.Offers[i].IsView == false)
					{
						if ((State.Offers[i].IsRegular == false))
						{
							ret.Add(State.Offers[i]);
						}
					}
				}
			}
			if (ret.Count == 0)
			{
				for (int i = 0; i < State.Offers.Count; ++i)
				{
					if (State.Offers[i].IsRegular)
					{
						ret.Add(State.Offers[i]);
					}
				}
			}
			return ret;
		}

		/// <summary>
		/// AddTimestamp is in ticks. The result is the add time plus DurationSeconds, minus now,
		/// and it goes negative once that time has passed. For example, an entry added at T with
		/// 3600 seconds gives minus one hour at T plus two hours.
		/// </summary>
		public TimeSpan RemainTime(SpecialOfferState offerState, DateTime now)
		{
			var offerDef = _offerDefsDict[offerState.OfferId];
			TimeSpan duration = TimeSpan.FromSeconds(offerDef.DurationSeconds);
			DateTime dateTimeAdd = new DateTime(offerState.AddTimestamp);
			DateTime endDate = dateTimeAdd + duration;
			return endDate - now;
		}

		/// <summary>
		/// The order matters: duplicate types are removed, then expiry runs at the command time and
		/// may unlock West, then a boat offer is tried, and only then is each unlocked type filled.
		/// </summary>
		[SharedCommand]
		internal void UpdateOffers()
		{
			CleanDoubleUnlockOffers();
			CheckLifeTimeOffers(new DateTime(CommandTimestamp.Ticks));
			AddBoatOffer();

			foreach (var offerType in GetUnlockOffersType)
			{
				UpdateOfferType(offerType);
			}
		}

		/// <summary>
		/// Walks this type's definitions in list order. An existing entry that is not used, even an
		/// expired one, ends the walk. A used entry moves on to the next definition. Each
		/// definition with no entry is added and the walk continues, so with A used and B and C
		/// absent, both B and C are added.
		/// </summary>
		internal void UpdateOfferType(OfferType type)
		{
			for (int o = 0; o < _offerDefs.Count; ++o)
			{
				OfferDef def = _offerDefs[o];
				if (def.OfferType != type)
				{
					continue;
				}


				var offerState = State.Offers.FirstOrDefault(opf => opf.OfferId == def.Id);
				if (string.IsNullOrEmpty(offerState.OfferId) == false)
				{
					if (offerState.Used == false)
					{
						break;
					}
					if (offerState.Used == true)
					{
						continue;
					}
				}
				AddOffer(def);
			}
		}

		/// <summary>
		/// The add time is the command timestamp, and only Regular offers are flagged IsRegular.
		/// </summary>
		internal void AddOffer(OfferDef def)
		{
			State.Offers.Add(new SpecialOfferState()
			{
				OfferId = def.Id,
				AddTimestamp = CommandTimestamp.Ticks,
				Used = false,
				IsView = false,
				IsRegular = def.OfferType == OfferType.Regular
			});

			OnAddedOffer.Schedule(def);
		}

		/// <summary>
		/// A single-use offer is never added twice. A multi-use offer is added again only once its
		/// latest state in the list is used or expired.
		/// </summary>
		internal void AddOfferId(string offerId)
		{
			var def = _offerDefsDict[offerId];
			var offerState = State.Offers.LastOrDefault(opf => opf.OfferId == def.Id);
			if (string.IsNullOrEmpty(offerState.OfferId) == false)
			{
				if (def.IsMultyUse)
				{
					if (offerState.Used || offerState.IsView)
					{
						AddOffer(def);
					}
				}
			}
			else
			{
				AddOffer(def);
			}
		}

		/// <summary>
		/// Regular entries never time out. A timed-out entry gets IsView set and is stored back at
		/// its index, and a timed-out Starter unlocks West. Entries that already expired are
		/// checked again on later calls, but the type is not added twice.
		/// </summary>
		internal void CheckLifeTimeOffers(DateTime now)
		{
			for (int i = 0; i < State.Offers.Count; ++i)
			{
				if (RemainTime(State.Offers[i], now).Ticks <= 0)
				{
					if (State.Offers[i].IsRegular == false)
					{
						var state = State.Offers[i];
						state.IsView = true;
						State.Offers[i] = state;

						OfferDef def = _offerDefsDict[state.OfferId];
						if (def.OfferType == OfferType.Starter)
						{
							AddUnlockerOfferType(OfferType.West);
						}
					}
				}
			}
		}

		/// <summary>
		/// Resolves SKU to premium item to offer definition and throws if either step finds
		/// nothing. Buying West unlocks East, and buying Regular sets the session flag. OnBuyOffer
		/// is scheduled only after UpdateOffers has refreshed the list.
		/// </summary>
		internal void ClaimOffer(string skuId)
		{
			var premiumShopItem = _premiumPackItemDefs.Find(x => x.SkuId == skuId);
			if (premiumShopItem == null)
			{
				throw new Exception("Can't find premium item Def with bank id = " + skuId);
			}
			var offerDef = _offerDefs.FirstOrDefault(x => x.PremiumItemId == premiumShopItem.Id);
			if (offerDef == null)
			{
				throw new Exception("Can't find offerDef with bank id = " + premiumShopItem.Id);
			}
			MarkUsed(offerDef.Id);

			if (offerDef.OfferType == OfferType.West)
			{
				AddUnlockerOfferType(OfferType.East);
			}

			if (offerDef.OfferType == OfferType.Regular)
			{
				isBuyRegularInSession = true;
			}

			UpdateOffers();

			OnBuyOffer.Schedule(offerDef);
		}

		/// <summary>
		/// Marks every pending entry with this id as used; viewed entries stay unused.
		/// </summary>
		internal void MarkUsed(string offerId)
		{
			for (int i = 0; i < State.Offers.Count; ++i)
			{
				if (State.Offers[i].OfferId == offerId)
				{
					if (State.Offers[i].Used == false)
					{
						if (State.Offers[i].IsView == false)
						{
							var state = State.Offers[i];
							state.Used = true;
							State.Offers[i] = state;
						}
					}
				}
			}
		}

		/// <summary>
		/// Follows offer to premium item to SKU, the reverse of the lookup in ClaimOffer.
		/// </summary>
		public string GetPriceSkuId(SpecialOfferState offer)
		{
			OfferDef offerDef = _offerDefsDict[offer.OfferId];
			PremiumShopItemDef premiumShopItem = _premiumShopItemDefsDict[offerDef.PremiumItemId];
			return premiumShopItem.SkuId;
		}

		/// <summary>
		/// Same lookup as ClaimOffer, but it returns false where ClaimOffer would throw.
		/// </summary>
		public bool IsOfferPack(string skuId)
		{
			var premiumShopItem = _premiumPackItemDefs.Find(x => x.SkuId == skuId);
			if (premiumShopItem == null)
			{
				return false;
			}
			var offerDef = _offerDefs.Find(x => x.PremiumItemId == premiumShopItem.Id);
			if (offerDef == null)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Groups the rewards by item type and returns the tier of the first "bp" reward, or 1 when
		/// there is none.
		/// </summary>
		public int GetBlueprintsTierOnOffer(SpecialOfferState offer)
		{
			int ret = 1;
			OfferDef offerDef = _offerDefsDict[offer.OfferId];
			List<ChestsRewardDef> rewards = _premiumShop.GetRewards(offerDef.PremiumItemId);
			var typeRewards = rewards.GroupBy(a => a.ItemType).Select(x => new { Item = x.Key, Count = x.Sum(y => y.Amount), Tier = x.FirstOrDefault(g => g.ItemType == x.Key).Tier });
			foreach (var reward in typeRewards)
			{
				if (reward.Item == "bp")
				{
					ret = reward.Tier;
				}
			}
			return ret;
		}

		/// <summary>
		/// Returns the summed Amount of rewards of the given type, or 1 when there are none. For
		/// example, two such rewards of 100 and 50 give 150.
		/// </summary>
		public int GetCountItemOnOffer(SpecialOfferState offer, string itemType)
		{
			int ret = 1;
			OfferDef offerDef = _offerDefsDict[offer.OfferId];
			List<ChestsRewardDef> rewards = _premiumShop.GetRewards(offerDef.PremiumItemId);
			var typeRewards = rewards.GroupBy(a => a.ItemType).Select(x => new { Item = x.Key, Count = x.Sum(y => y.Amount), Tier = x.FirstOrDefault(g => g.ItemType == x.Key).Tier });
			foreach (var reward in typeRewards)
			{
				if (reward.Item == itemType)
				{
					ret = reward.Count;
				}
			}
			return ret;
		}

		/// <summary>
		/// Returns the ItemId of the first "submarine" reward, or an empty string, which
		/// AddBoatOffer treats as "not a boat".
		/// </summary>
		public string  GetBoatNameOnOffer(string offerId)
		{
			string ret = string.Empty;
			OfferDef offerDef = _offerDefsDict[offerId];
			List<ChestsRewardDef> rewards = _premiumShop.GetRewards(offerDef.PremiumItemId);
			var typeRewards = rewards.GroupBy(a => a.ItemType).Select(x => new { Item = x.Key, Count = x.Sum(y => y.Amount), Tier = x.FirstOrDefault(g => g.ItemType == x.Key).Tier });
			foreach (var reward in typeRewards)
			{
				if (reward.Item == "submarine")
				{
					var submarineItem = rewards.FirstOrDefault(a => a.ItemType == reward.Item);
					ret = submarineItem.ItemId;
				}

			}
			return ret;
		}
	}
}

namespace S
{
	/// <summary>
	/// MessagePack object holding one string at key 1, matching the parameter of the
	/// UnlockOfferType command.
	/// </summary>
	[MessagePack.MessagePackObject(false)]
	public class SubmarineSpecialOffersModule_UnlockOfferType
	{
		[MessagePack.Key(1)]
		public string type { get; set; }
	}

	/// <summary>
	/// MessagePack object with no members.
	/// </summary>
	[MessagePack.MessagePackObject(false)]
	public class SubmarineSpecialOffersModule_AddLagueOffer
	{
	}

	/// <summary>
	/// MessagePack object with no members.
	/// </summary>
	[MessagePack.MessagePackObject(false)]
	public class SubmarineSpecialOffersModule_UpdateOffers
	{
	}
}
