/*
 * Routes serialized auto-commands to game modules, and hooks player-name lookup and a one-time
 * state upgrade into the shared-logic base. ProcessAutoCommand compares the command's id against a
 * set of integer ids. On a match it deserializes CommandData into the command type named in the
 * trailing comment, fetches that module through GetModule and calls the method with the payload's
 * fields. Handlers that return a value pass it back through a boxed cast to T, and all other paths
 * return default(T). The PlayerName getter and OnSharedLogicInitialized both go through the
 * PlayerIdentity module, and the latter upgrades state whose Version is still 0 after base
 * initialization.
 */
namespace DraviBex.SharedLogic
{
    /// <summary>
    /// Binds the base to Definitions as its definitions type. The user profile state and
    /// definitions go to the base unchanged, and this class reaches the state through the inherited
    /// _state field and through the modules returned by GetModule.
    /// </summary>
    public class SharedLogicCore : DraviBex.SharedLogicBase.SharedLogicDefault<Definitions>
    {
        /// <summary>
        /// Adds no setup of its own, so modules and _state are ready only as far as the base
        /// constructor makes them. Any field added to this class would need initializing in this
        /// body.
        /// </summary>
        public SharedLogicCore(S.UserProfile state, Definitions defs) : base(state, defs)
        {
        }

        /// <summary>
        /// Each branch is a separate if rather than an else-if, so every comparison runs even after
        /// a match. No two branches here share an id, so at most one handler fires per call. A new
        /// branch needs an id that no other branch uses, or both handlers would run in file order
        /// against the same payload. An id with no branch, say 12345, fails every test and falls
        /// through to the return with default(T) and no error.
        /// </summary>
        protected override T ProcessAutoCommand<T>(S.CommandContainer autoCommand)
        {
            // Stays default(T) unless a value-returning handler runs: null for a reference T, 0
            // for int, false for bool. A caller that sends a void handler such as SetStep
            // therefore gets this default back, whatever T it asks for.
            T result = default(T);
            // Battle-result commands all resolve BattleResultsModule. RegisterResult receives the
            // whole battleResult object, MatchEnd receives a matchEnd payload, and GiveRewards and
            // ClaimReward are keyed by matchId. This dispatcher applies no checks to these fields
            // and passes them straight through.
            if (autoCommand.CommandId == 234276661) { // S.BattleResultsModule_RegisterResult
                // The concrete command type given to Deserialize is what fixes the payload layout
                // for this id. The sender must have serialized that same type, because this method
                // does no further type check on the bytes.
                var cmd = Serializer.Deserialize<S.BattleResultsModule_RegisterResult>(autoCommand.CommandData);
                var module = GetModule<DraviBex.SharedLogic.Modules.BattleResultsModule>();
                module.RegisterResult(cmd.battleResult);
            }
            if (autoCommand.CommandId == 936315446) { // S.BattleResultsModule_GiveRewards
                var cmd = Serializer.Deserialize<S.BattleResultsModule_GiveRewards>(autoCommand.CommandData);
                var module = GetModule<DraviBex.SharedLogic.Modules.BattleResultsModule>();
                module.GiveRewards(cmd.matchId);
            }
            if (autoCommand.CommandId == -504871512) { // S.BattleResultsModule_MatchEnd
                var cmd = Serializer.Deserialize<S.BattleResultsModule_MatchEnd>(autoCommand.CommandData);
                var module = GetModule<DraviBex.SharedLogic.Modules.BattleResultsModule>();
                module.MatchEnd(cmd.matchEnd);
            }
            if (autoCommand.CommandId == -645630259) { // S.BattleResultsModule_ClaimReward
                var cmd = Serializer.Deserialize<S.BattleResultsModule_ClaimReward>(autoCommand.CommandData);
                var module = GetModule<DraviBex.SharedLogic.Modules.BattleResultsModule>();
                module.ClaimReward(cmd.matchId);
            }
            // The four part-specific blueprint commands share the argument order tier, amount,
            // source, itemId. The generic AddSubmarineBlueprints command below takes those same
            // four after a leading blueprintType.
            if (autoCommand.CommandId == 1874612245) { // S.BlueprintModule_AddSubmarineHullBlueprints
                var cmd = Serializer.Deserialize<S.BlueprintModule_AddSubmarineHullBlueprints>(autoCommand.CommandData);
                var module = GetModule<DraviBex.SharedLogic.Modules.BlueprintModule>();
                module.AddSubmarineHullBlueprints(cmd.tier, cmd.amount, cmd.source, cmd.itemId);
            }
            if (autoCommand.CommandId == 2008200910) { // S.BlueprintModule_AddSubmarineEngineBlueprints
                var cmd = Serializer.Deserialize<S.BlueprintModule_AddSubmarineEngineBlueprints>(autoCommand.CommandData);
                var module = GetModule<DraviBex.SharedLogic.Modules.BlueprintModule>();
                module.AddSubmarineEngineBlueprints(cmd.tier, cmd.amount, cmd.source, cmd.itemId);
            }
            if (autoCommand.CommandId == 279266907) { // S.BlueprintModule_AddSubmarineMainWeaponBlueprints
                var cmd = Serializer.Deserialize<S.BlueprintModule_AddSubmarineMainWeaponBlueprints>(autoCommand.CommandData);
                var module = GetModule<DraviBex.SharedLogic.Modules.BlueprintModule>();
                module.AddSubmarineMainWeaponBlueprints(cmd.tier, cmd.amount, cmd.source, cmd.itemId);
            }
            if (autoCommand.CommandId == -475386085) { // S.BlueprintModule_AddSubmarineSecondWeaponBlueprints
                var cmd = Serializer.Deserialize<S.BlueprintModule_AddSubmarineSecondWeaponBlueprints>(autoCommand.CommandData);
                var module = GetModule<DraviBex.SharedLogic.Modules.BlueprintModule>();
                module.AddSubmarineSecondWeaponBlueprints(cmd.tier, cmd.amount, cmd.source, cmd.itemId);
            }
            // Here blueprintType picks the part at run time, whereas the four commands above fix
            // it by their command id. Both routes reach BlueprintModule with tier, amount, source
            // and itemId in the same order.
            if (autoCommand.CommandId == 2077102982) { // S.BlueprintModule_AddSubmarineBlueprints
                var cmd = Serializer.Deserialize<S.BlueprintModule_AddSubmarineBlueprints>(autoCommand.CommandData);
                var module = GetModule<DraviBex.SharedLogic.Modules.BlueprintModule>();
                module.AddSubmarineBlueprints(cmd.blueprintType, cmd.tier, cmd.amount, cmd.source, cmd.itemId);
            }
            // Chest commands return a value. The module's return is boxed to object and cast to T,
            // so the caller must ask for exactly that return type or, for a reference result, a
            // base type or interface of it. Otherwise the cast throws InvalidCastException. The
            // cast happens after GiveChestById has returned, so a mismatched T fails only after
            // the module has already run.
            if (autoCommand.CommandId == 19103018) { // S.ChestModule_GiveChestById
                var cmd = Serializer.Deserialize<S.ChestModule_GiveChestById>(autoCommand.CommandData);
                var module = GetModule<DraviBex.SharedLogic.Modules.ChestModule>();
                // With a value-type T, a null return from the module cannot be unboxed and throws
                // NullReferenceException. With a reference T, a null return simply becomes the
                // result.
                result = (T)(object)module.GiveChestById(cmd.chestId);
            }
            if (autoCommand.CommandId == 2097082761) { // S.ChestModule_GiveChestByRarity
                var cmd = Serializer.Deserialize<S.ChestModule_GiveChestByRarity>(autoCommand.CommandData);
                var module = GetModule<DraviBex.SharedLogic.Modules.ChestModule>();
                // The same cast rule applies as for GiveChestById. Here the payload carries a
                // rarity rather than an id, so the choice of chest is made inside ChestModule.
                result = (T)(object)module.GiveChestByRarity(cmd.chestRarity);
            }
            // ConsumableModule commands identify the submarine by submarineSerialId and the
            // consumable by moduleId, and the slot-based ones also carry slotIndex. Of these
            // commands, only UnequipModule hands a value back to the caller.
            if (autoCommand.CommandId == -1343762884) { // S.ConsumableModule_ConsumeModule
                var cmd = Serializer.Deserialize<S.ConsumableModule_ConsumeModule>(autoCommand.CommandData);
                var module = GetModule<DraviBex.SharedLogic.Modules.ConsumableModule>();
                module.ConsumeModule(cmd.submarineSerialId, cmd.moduleId);
            }
            if (autoCommand.CommandId == -1102591768) { // S.ConsumableModule_EquipModule
                var cmd = Serializer.Deserialize<S.ConsumableModule_EquipModule>(autoCommand.CommandData);
                var module = GetModule<DraviBex.SharedLogic.Modules.ConsumableModule>();
                module.EquipModule(cmd.submarineSerialId, cmd.moduleId, cmd.slotIndex);
            }
            if (autoCommand.CommandId == -946090344) { // S.ConsumableModule_UnequipModule
                var cmd = Serializer.Deserialize<S.ConsumableModule_UnequipModule>(autoCommand.CommandData);
                var module = GetModule<DraviBex.SharedLogic.Modules.ConsumableModule>();
                // UnequipModule's return comes back through the boxed cast. A caller that needs it
                // must request the matching T, and other consumable commands leave result at its
                // default.
                result = (T)(object)module.UnequipModule(cmd.submarineSerialId, cmd.moduleId, cmd.slotIndex);
            }
            if (autoCommand.CommandId == -1574558964) { // S.ConsumableModule_ChangeModule
                var cmd = Serializer.Deserialize<S.ConsumableModule_ChangeModule>(autoCommand.CommandData);
                var module = GetModule<DraviBex.SharedLogic.Modules.ConsumableModule>();
                // A swap arrives as one command: unequipModuleId and equipModuleId reach a single
                // ChangeModule call for one slotIndex, rather than an UnequipModule command
                // followed by an EquipModule command.
                module.ChangeModule(cmd.submarineSerialId, cmd.unequipModuleId, cmd.equipModuleId, cmd.slotIndex);
            }
            if (autoCommand.CommandId == -27226921) { // S.ConsumableModule_SpendEmblems
                var cmd = Serializer.Deserialize<S.ConsumableModule_SpendEmblems>(autoCommand.CommandData);
                var module = GetModule<DraviBex.SharedLogic.Modules.ConsumableModule>();
                // Argument-free handlers like this one are chosen purely by the command id.
                // Nothing from the payload reaches the module call.
                module.SpendEmblems();
            }
            if (autoCommand.CommandId == -310221824) { // S.ConsumableModule_Refill
                var cmd = Serializer.Deserialize<S.ConsumableModule_Refill>(autoCommand.CommandData);
                var module = GetModule<DraviBex.SharedLogic.Modules.ConsumableModule>();
                module.Refill(cmd.submarineSerialId);
            }
            if (autoCommand.CommandId == -1589013967) { // S.ConsumableModule_AddModule
                var cmd = Serializer.Deserialize<S.ConsumableModule_AddModule>(autoCommand.CommandData);
                var module = GetModule<DraviBex.SharedLogic.Modules.ConsumableModule>();
                module.AddModule(cmd.moduleId, cmd.amount);
            }
            // DailyRewardModule serves reset, claim and refresh. ClaimRewards and Refresh return
            // values through the boxed cast to T, while ResetRewards leaves result at default.
            if (autoCommand.CommandId == 1112322586) { // S.DailyRewardModule_ResetRewards
                var cmd = Serializer.Deserialize<S.DailyRewardModule_ResetRewards>(autoCommand.CommandData);
                var module = GetModule<DraviBex.SharedLogic.Modules.DailyRewardModule>();
                module.ResetRewards();
            }
            if (autoCommand.CommandId == 532971043) { // S.DailyRewardModule_ClaimRewards
                var cmd = Serializer.Deserialize<S.DailyRewardModule_ClaimRewards>(autoCommand.CommandData);
                var module = GetModule<DraviBex.SharedLogic.Modules.DailyRewardModule>();
                // withBonus is a flag taken from the payload unchanged, so one command id covers
                // both the plain claim and the bonus claim.
                result = (T)(object)module.ClaimRewards(cmd.withBonus);
            }
            if (autoCommand.CommandId == -1904384798) { // S.DailyRewardModule_Refresh
                var cmd = Serializer.Deserialize<S.DailyRewardModule_Refresh>(autoCommand.CommandData);
                var module = GetModule<DraviBex.SharedLogic.Modules.DailyRewardModule>();
                result = (T)(object)module.Refresh();
            }
            // SetDay resolves DailyRewardsConcreteModule, a different module type from
            // DailyRewardModule. GetModule is asked for a separate type here even though the
            // commands look related.
            if (autoCommand.CommandId == -53064912) { // S.DailyRewardsConcreteModule_SetDay
                var cmd = Serializer.Deserialize<S.DailyRewardsConcreteModule_SetDay>(autoCommand.CommandData);
                var module = GetModule<DraviBex.SharedLogic.Modules.DailyRewardsConcreteModule>();
                module.SetDay(cmd.day);
            }
            // Energy commands are keyed by energyType. GetEnergyState and GetRestorePrice are the
            // ones whose answers come back as result, while AddEnergyState, Spend, BuyFullEnergy
            // and SetFullEnergy return nothing through this method.
            if (autoCommand.CommandId == -1425680106) { // S.EnergyModule_AddEnergyState
                var cmd = Serializer.Deserialize<S.EnergyModule_AddEnergyState>(autoCommand.CommandData);
                var module = GetModule<DraviBex.SharedLogic.Modules.EnergyModule>();
                module.AddEnergyState(cmd.energyState);
            }
            if (autoCommand.CommandId == 919539442) { // S.EnergyModule_GetEnergyState
                var cmd = Serializer.Deserialize<S.EnergyModule_GetEnergyState>(autoCommand.CommandData);
                var module = GetModule<DraviBex.SharedLogic.Modules.EnergyModule>();
                // The energy state comes back through the boxed cast. If T does not match
                // GetEnergyState's return type, the cast throws after the lookup has already run.
                result = (T)(object)module.GetEnergyState(cmd.energyType);
            }
            if (autoCommand.CommandId == -718360536) { // S.EnergyModule_GetRestorePrice
                var cmd = Serializer.Deserialize<S.EnergyModule_GetRestorePrice>(autoCommand.CommandData);
                var module = GetModule<DraviBex.SharedLogic.Modules.EnergyModule>();
                result = (T)(object)module.GetRestorePrice(cmd.energyType);
            }
            if (autoCommand.CommandId == 1437238906) { // S.EnergyModule_Spend
                var cmd = Serializer.Deserialize<S.EnergyModule_Spend>(autoCommand.CommandData);
                var module = GetModule<DraviBex.SharedLogic.Modules.EnergyModule>();
                module.Spend(cmd.energyType, cmd.amount);
            }
            // BuyFullEnergy and SetFullEnergy both take time from the payload instead of reading a
            // clock here. The module acts on the time value carried in the command.
            if (autoCommand.CommandId == 1433501956) { // S.EnergyModule_BuyFullEnergy
                var cmd = Serializer.Deserialize<S.EnergyModule_BuyFullEnergy>(autoCommand.CommandData);
                var module = GetModule<DraviBex.SharedLogic.Modules.EnergyModule>();
                module.BuyFullEnergy(cmd.energyType, cmd.time);
            }
            if (autoCommand.CommandId == -1784688106) { // S.EnergyModule_SetFullEnergy
                var cmd = Serializer.Deserialize<S.EnergyModule_SetFullEnergy>(autoCommand.CommandData);
                var module = GetModule<DraviBex.SharedLogic.Modules.EnergyModule>();
                module.SetFullEnergy(cmd.energyType, cmd.time);
            }
            // AddExperience is given a delta, while SetLevel and LevelClaimed are given an
            // absolute level number. A payload value of 5 means five more experience for the
            // first, but level 5 for the other two.
            if (autoCommand.CommandId == 434545421) { // S.ExperienceModule_AddExperience
                var cmd = Serializer.Deserialize<S.ExperienceModule_AddExperience>(autoCommand.CommandData);
                var module = GetModule<DraviBex.SharedLogic.Modules.ExperienceModule>();
                module.AddExperience(cmd.delta);
            }
            if (autoCommand.CommandId == 1979726792) { // S.ExperienceModule_SetLevel
                var cmd = Serializer.Deserialize<S.ExperienceModule_SetLevel>(autoCommand.CommandData);
                var module = GetModule<DraviBex.SharedLogic.Modules.ExperienceModule>();
                module.SetLevel(cmd.level);
            }
            if (autoCommand.CommandId == 261905961) { // S.ExperienceModule_LevelClaimed
                var cmd = Serializer.Deserialize<S.ExperienceModule_LevelClaimed>(autoCommand.CommandData);
                var module = GetModule<DraviBex.SharedLogic.Modules.ExperienceModule>();
                module.LevelClaimed(cmd.level);
            }
            // This ClaimRewards is LeaguesModule's method, not DailyRewardModule's, despite the
            // shared name. The id picks the branch, and the result comes from the call made with
            // seasonEndInfo.
            if (autoCommand.CommandId == -795950117) { // S.LeaguesModule_ClaimRewards
                var cmd = Serializer.Deserialize<S.LeaguesModule_ClaimRewards>(autoCommand.CommandData);
                var module = GetModule<DraviBex.SharedLogic.Modules.LeaguesModule>();
                result = (T)(object)module.ClaimRewards(cmd.seasonEndInfo);
            }
            if (autoCommand.CommandId == -1034901669) { // S.LeaguesModule_ScoreSL
                var cmd = Serializer.Deserialize<S.LeaguesModule_ScoreSL>(autoCommand.CommandData);
                var module = GetModule<DraviBex.SharedLogic.Modules.LeaguesModule>();
                module.ScoreSL(cmd.score);
            }
            // The three LockerModule commands carry three different keys: premiumId, submarineId
            // and lockerGroupId. Each is read by field name from its own command type and passed
            // positionally to the module method.
            if (autoCommand.CommandId == 794694597) { // S.LockerModule_UnlockByPremium
                var cmd = Serializer.Deserialize<S.LockerModule_UnlockByPremium>(autoCommand.CommandData);
                var module = GetModule<DraviBex.SharedLogic.Modules.LockerModule>();
                module.UnlockByPremium(cmd.premiumId);
            }
            if (autoCommand.CommandId == 2086701554) { // S.LockerModule_OnSubmarineShown
                var cmd = Serializer.Deserialize<S.LockerModule_OnSubmarineShown>(autoCommand.CommandData);
                var module = GetModule<DraviBex.SharedLogic.Modules.LockerModule>();
                module.OnSubmarineShown(cmd.submarineId);
            }
            if (autoCommand.CommandId == -2047417023) { // S.LockerModule_Unlock
                var cmd = Serializer.Deserialize<S.LockerModule_Unlock>(autoCommand.CommandData);
                var module = GetModule<DraviBex.SharedLogic.Modules.LockerModule>();
                module.Unlock(cmd.lockerGroupId);
            }
            // Calls the migration module's login hook with no arguments, so what it changes
            // depends entirely on MigrationModule's own code and state.
            if (autoCommand.CommandId == 123786076) { // S.MigrationModule_OnUserLogin
                var cmd = Serializer.Deserialize<S.MigrationModule_OnUserLogin>(autoCommand.CommandData);
                var module = GetModule<DraviBex.SharedLogic.Modules.MigrationModule>();
                module.OnUserLogin();
            }
            // Nothing is returned through result, so the caller of this dispatcher sees the
            // purchase only through the state the module changes.
            if (autoCommand.CommandId == -1320644514) { // S.MoneyModule_BuyMoneyPacket
                var cmd = Serializer.Deserialize<S.MoneyModule_BuyMoneyPacket>(autoCommand.CommandData);
                var module = GetModule<DraviBex.SharedLogic.Modules.MoneyModule>();
                module.BuyMoneyPacket(cmd.packetId);
            }
            // The MyTestModuleLogic commands go through the same id check as every other module.
            // They run whenever a command with one of these ids arrives.
            if (autoCommand.CommandId == 1555876551) { // S.MyTestModuleLogic_IncrementMoney
                var cmd = Serializer.Deserialize<S.MyTestModuleLogic_IncrementMoney>(autoCommand.CommandData);
                var module = GetModule<DraviBex.SharedLogic.Modules.MyTestModuleLogic>();
                module.IncrementMoney();
            }
            if (autoCommand.CommandId == -1644153916) { // S.MyTestModuleLogic_AnotherTestCommand
                var cmd = Serializer.Deserialize<S.MyTestModuleLogic_AnotherTestCommand>(autoCommand.CommandData);
                var module = GetModule<DraviBex.SharedLogic.Modules.MyTestModuleLogic>();
                module.AnotherTestCommand();
            }
            if (autoCommand.CommandId == -1424647763) { // S.MyTestModuleLogic_AddByDefinition
                var cmd = Serializer.Deserialize<S.MyTestModuleLogic_AddByDefinition>(autoCommand.CommandData);
                var module = GetModule<DraviBex.SharedLogic.Modules.MyTestModuleLogic>();
                module.AddByDefinition(cmd.id);
            }
            // ChoosePerk is keyed by serialId plus perk, and LevelUp by item plus level. Neither
            // returns a value here, so result stays default(T) for both.
            if (autoCommand.CommandId == -1972793771) { // S.PerksModule_ChoosePerk
                var cmd = Serializer.Deserialize<S.PerksModule_ChoosePerk>(autoCommand.CommandData);
                var module = GetModule<DraviBex.SharedLogic.Modules.PerksModule>();
                module.ChoosePerk(cmd.serialId, cmd.perk);
            }
            if (autoCommand.CommandId == 366367279) { // S.PerksModule_LevelUp
                var cmd = Serializer.Deserialize<S.PerksModule_LevelUp>(autoCommand.CommandData);
                var module = GetModule<DraviBex.SharedLogic.Modules.PerksModule>();
                module.LevelUp(cmd.item, cmd.level);
            }
            // This is the only handler whose module type comes from the S namespace and not from
            // DraviBex.SharedLogic.Modules, so GetModule must resolve S.PlanetCommanderStateLogic
            // as a module.
            if (autoCommand.CommandId == 2111064589) { // S.PlanetCommanderStateLogic_SetState
                var cmd = Serializer.Deserialize<S.PlanetCommanderStateLogic_SetState>(autoCommand.CommandData);
                var module = GetModule<S.PlanetCommanderStateLogic>();
                module.SetState(cmd.newState);
            }
            // All PlayerIdentity commands resolve the same module type. GenerateSecret and
            // SetFirstLoginTime take nothing from the payload, so only the id distinguishes them.
            if (autoCommand.CommandId == 836257653) { // S.PlayerIdentity_GenerateSecret
                var cmd = Serializer.Deserialize<S.PlayerIdentity_GenerateSecret>(autoCommand.CommandData);
                var module = GetModule<DraviBex.SharedLogic.Modules.PlayerIdentity>();
                module.GenerateSecret();
            }
            if (autoCommand.CommandId == 150055430) { // S.PlayerIdentity_SetFirstLoginTime
                var cmd = Serializer.Deserialize<S.PlayerIdentity_SetFirstLoginTime>(autoCommand.CommandData);
                var module = GetModule<DraviBex.SharedLogic.Modules.PlayerIdentity>();
                module.SetFirstLoginTime();
            }
            if (autoCommand.CommandId == 1312145027) { // S.PlayerIdentity_SetTimeZone
                var cmd = Serializer.Deserialize<S.PlayerIdentity_SetTimeZone>(autoCommand.CommandData);
                var module = GetModule<DraviBex.SharedLogic.Modules.PlayerIdentity>();
                module.SetTimeZone(cmd.timezone);
            }
            if (autoCommand.CommandId == 1686338708) { // S.PlayerIdentity_SetPlayerName
                var cmd = Serializer.Deserialize<S.PlayerIdentity_SetPlayerName>(autoCommand.CommandData);
                var module = GetModule<DraviBex.SharedLogic.Modules.PlayerIdentity>();
                module.SetPlayerName(cmd.name);
            }
            if (autoCommand.CommandId == -2132020053) { // S.PlayerIdentity_SetSocialNetworkNameSL
                var cmd = Serializer.Deserialize<S.PlayerIdentity_SetSocialNetworkNameSL>(autoCommand.CommandData);
                var module = GetModule<DraviBex.SharedLogic.Modules.PlayerIdentity>();
                module.SetSocialNetworkNameSL(cmd.name);
            }
            // This is the same module call OnSharedLogicInitialized makes during the version-0
            // upgrade. There it gets the module's current PlayerName, and here it gets whatever
            // name the payload carries.
            if (autoCommand.CommandId == 157505951) { // S.PlayerIdentity_ResetUserSocialName
                var cmd = Serializer.Deserialize<S.PlayerIdentity_ResetUserSocialName>(autoCommand.CommandData);
                var module = GetModule<DraviBex.SharedLogic.Modules.PlayerIdentity>();
                module.ResetUserSocialName(cmd.name);
            }
            // SetDeveloperPayload and ClaimItem are separate commands. ClaimItem receives skuId
            // and receipt together from one payload.
            if (autoCommand.CommandId == 1906261939) { // S.PremiumShopModule_SetDeveloperPayload
                var cmd = Serializer.Deserialize<S.PremiumShopModule_SetDeveloperPayload>(autoCommand.CommandData);
                var module = GetModule<DraviBex.SharedLogic.Modules.PremiumShopModule>();
                module.SetDeveloperPayload(cmd.developerPayload);
            }
            if (autoCommand.CommandId == 1201249400) { // S.PremiumShopModule_ClaimItem
                var cmd = Serializer.Deserialize<S.PremiumShopModule_ClaimItem>(autoCommand.CommandData);
                var module = GetModule<DraviBex.SharedLogic.Modules.PremiumShopModule>();
                module.ClaimItem(cmd.skuId, cmd.receipt);
            }
            // promocode, function and parameter are forwarded in that order. The dispatcher does
            // not interpret any of them.
            if (autoCommand.CommandId == -1040763236) { // S.PromoModule_UsePromo
                var cmd = Serializer.Deserialize<S.PromoModule_UsePromo>(autoCommand.CommandData);
                var module = GetModule<DraviBex.SharedLogic.Modules.PromoModule>();
                module.UsePromo(cmd.promocode, cmd.function, cmd.parameter);
            }
            if (autoCommand.CommandId == -628731018) { // S.QuestEventsModule_UpdateEvent
                var cmd = Serializer.Deserialize<S.QuestEventsModule_UpdateEvent>(autoCommand.CommandData);
                var module = GetModule<DraviBex.SharedLogic.Modules.QuestEventsModule>();
                module.UpdateEvent();
            }
            // Quests can be advanced by type through IncrementQuestByTypeSL with an increment, or
            // by id through IncrementQuestById with a delta. Both values pass through unchanged.
            if (autoCommand.CommandId == -1393022317) { // S.QuestModule_IncrementQuestByTypeSL
                var cmd = Serializer.Deserialize<S.QuestModule_IncrementQuestByTypeSL>(autoCommand.CommandData);
                var module = GetModule<DraviBex.SharedLogic.Modules.QuestModule>();
                module.IncrementQuestByTypeSL(cmd.questType, cmd.increment);
            }
            if (autoCommand.CommandId == -804880763) { // S.QuestModule_IncrementQuestById
                var cmd = Serializer.Deserialize<S.QuestModule_IncrementQuestById>(autoCommand.CommandData);
                var module = GetModule<DraviBex.SharedLogic.Modules.QuestModule>();
                module.IncrementQuestById(cmd.questId, cmd.delta);
            }
            if (autoCommand.CommandId == 1035387044) { // S.QuestModule_GiveQuestRevenue
                var cmd = Serializer.Deserialize<S.QuestModule_GiveQuestRevenue>(autoCommand.CommandData);
                var module = GetModule<DraviBex.SharedLogic.Modules.QuestModule>();
                module.GiveQuestRevenue(cmd.questId, cmd.doubleRevenue);
            }
            // No time value is passed, so the timestamp this sets is not carried by the command,
            // unlike BuyFullEnergy and SetFullEnergy.
            if (autoCommand.CommandId == -1190079949) { // S.QuestModule_SetAdsRevenueX2TimeStamp
                var cmd = Serializer.Deserialize<S.QuestModule_SetAdsRevenueX2TimeStamp>(autoCommand.CommandData);
                var module = GetModule<DraviBex.SharedLogic.Modules.QuestModule>();
                module.SetAdsRevenueX2TimeStamp();
            }
            if (autoCommand.CommandId == 1294315259) { // S.QuestModule_RerollQuest
                var cmd = Serializer.Deserialize<S.QuestModule_RerollQuest>(autoCommand.CommandData);
                var module = GetModule<DraviBex.SharedLogic.Modules.QuestModule>();
                module.RerollQuest(cmd.questId);
            }
            if (autoCommand.CommandId == 1540732612) { // S.QuestModule_QuestWatchAds
                var cmd = Serializer.Deserialize<S.QuestModule_QuestWatchAds>(autoCommand.CommandData);
                var module = GetModule<DraviBex.SharedLogic.Modules.QuestModule>();
                module.QuestWatchAds(cmd.id);
            }
            // RateGameLater receives totalMatches from the payload, whereas NeverRateGame below
            // takes nothing.
            if (autoCommand.CommandId == 1345014553) { // S.RateGameModule_RateGameLater
                var cmd = Serializer.Deserialize<S.RateGameModule_RateGameLater>(autoCommand.CommandData);
                var module = GetModule<DraviBex.SharedLogic.Modules.RateGameModule>();
                module.RateGameLater(cmd.totalMatches);
            }
            if (autoCommand.CommandId == 795395110) { // S.RateGameModule_NeverRateGame
                var cmd = Serializer.Deserialize<S.RateGameModule_NeverRateGame>(autoCommand.CommandData);
                var module = GetModule<DraviBex.SharedLogic.Modules.RateGameModule>();
                module.NeverRateGame();
            }
            // RouletteEventsModule commands take no payload fields. Each is selected only by its
            // id.
            if (autoCommand.CommandId == 805482122) { // S.RouletteEventsModule_SetAdsTimeStamp
                var cmd = Serializer.Deserialize<S.RouletteEventsModule_SetAdsTimeStamp>(autoCommand.CommandData);
                var module = GetModule<DraviBex.SharedLogic.Modules.RouletteEventsModule>();
                module.SetAdsTimeStamp();
            }
            if (autoCommand.CommandId == 2057004258) { // S.RouletteEventsModule_StartSeason
                var cmd = Serializer.Deserialize<S.RouletteEventsModule_StartSeason>(autoCommand.CommandData);
                var module = GetModule<DraviBex.SharedLogic.Modules.RouletteEventsModule>();
                module.StartSeason();
            }
            // All three RouletteModule commands return values through the boxed cast. Callers of
            // AddKeys, WithdrawKeys and OpenBox must ask for T matching each method's return type,
            // and a mismatch throws only after the keys or box have been processed.
            if (autoCommand.CommandId == -111497634) { // S.RouletteModule_AddKeys
                var cmd = Serializer.Deserialize<S.RouletteModule_AddKeys>(autoCommand.CommandData);
                var module = GetModule<DraviBex.SharedLogic.Modules.RouletteModule>();
                result = (T)(object)module.AddKeys(cmd.amount, cmd.source, cmd.itemId);
            }
            if (autoCommand.CommandId == 480700322) { // S.RouletteModule_WithdrawKeys
                var cmd = Serializer.Deserialize<S.RouletteModule_WithdrawKeys>(autoCommand.CommandData);
                var module = GetModule<DraviBex.SharedLogic.Modules.RouletteModule>();
                result = (T)(object)module.WithdrawKeys(cmd.keys, cmd.target);
            }
            if (autoCommand.CommandId == -274411945) { // S.RouletteModule_OpenBox
                var cmd = Serializer.Deserialize<S.RouletteModule_OpenBox>(autoCommand.CommandData);
                var module = GetModule<DraviBex.SharedLogic.Modules.RouletteModule>();
                // free is a payload flag handed to OpenBox as is, so one command id serves both
                // free and non-free opening.
                result = (T)(object)module.OpenBox(cmd.boxId, cmd.free);
            }
            // UnlockOfferType takes a type from the payload, while AddLagueOffer and UpdateOffers
            // take nothing and are told apart only by id.
            if (autoCommand.CommandId == -1644847343) { // S.SubmarineSpecialOffersModule_UnlockOfferType
                var cmd = Serializer.Deserialize<S.SubmarineSpecialOffersModule_UnlockOfferType>(autoCommand.CommandData);
                var module = GetModule<DraviBex.SharedLogic.Modules.SubmarineSpecialOffersModule>();
                module.UnlockOfferType(cmd.type);
            }
            if (autoCommand.CommandId == 1330889007) { // S.SubmarineSpecialOffersModule_AddLagueOffer
                var cmd = Serializer.Deserialize<S.SubmarineSpecialOffersModule_AddLagueOffer>(autoCommand.CommandData);
                var module = GetModule<DraviBex.SharedLogic.Modules.SubmarineSpecialOffersModule>();
                module.AddLagueOffer();
            }
            if (autoCommand.CommandId == 54739252) { // S.SubmarineSpecialOffersModule_UpdateOffers
                var cmd = Serializer.Deserialize<S.SubmarineSpecialOffersModule_UpdateOffers>(autoCommand.CommandData);
                var module = GetModule<DraviBex.SharedLogic.Modules.SubmarineSpecialOffersModule>();
                module.UpdateOffers();
            }
            // RemoveItem is the only StorageModule command handled in this method. Its return
            // comes back as result through the boxed cast, keyed by serialId.
            if (autoCommand.CommandId == -1888177245) { // S.StorageModule_RemoveItem
                var cmd = Serializer.Deserialize<S.StorageModule_RemoveItem>(autoCommand.CommandData);
                var module = GetModule<DraviBex.SharedLogic.Modules.StorageModule>();
                result = (T)(object)module.RemoveItem(cmd.serialId);
            }
            // Nothing is returned through result, so the outcome of BuyPremiumItemForHard is not
            // visible in this method's return value.
            if (autoCommand.CommandId == 1409959148) { // S.SubmarinePremiumShopModule_BuyPremiumItemForHard
                var cmd = Serializer.Deserialize<S.SubmarinePremiumShopModule_BuyPremiumItemForHard>(autoCommand.CommandData);
                var module = GetModule<DraviBex.SharedLogic.Modules.SubmarinePremiumShopModule>();
                module.BuyPremiumItemForHard(cmd.premiumItemId);
            }
            if (autoCommand.CommandId == 1629129121) { // S.SubmarineQuestEvents_EventRewardClaimed
                var cmd = Serializer.Deserialize<S.SubmarineQuestEvents_EventRewardClaimed>(autoCommand.CommandData);
                var module = GetModule<DraviBex.SharedLogic.Modules.SubmarineQuestEvents>();
                module.EventRewardClaimed();
            }
            // TryUpgrade picks the part with submarineUpgradeType, while the four part-specific
            // variants below fix it by command id. All of them pass slotIndex and blueprintsCount
            // in that order.
            if (autoCommand.CommandId == 1315011981) { // S.SubmarineUpgradesModule_TryUpgrade
                var cmd = Serializer.Deserialize<S.SubmarineUpgradesModule_TryUpgrade>(autoCommand.CommandData);
                var module = GetModule<DraviBex.SharedLogic.Modules.SubmarineUpgradesModule>();
                module.TryUpgrade(cmd.submarineUpgradeType, cmd.slotIndex, cmd.blueprintsCount);
            }
            if (autoCommand.CommandId == 501738852) { // S.SubmarineUpgradesModule_TryUpgradeHull
                var cmd = Serializer.Deserialize<S.SubmarineUpgradesModule_TryUpgradeHull>(autoCommand.CommandData);
                var module = GetModule<DraviBex.SharedLogic.Modules.SubmarineUpgradesModule>();
                module.TryUpgradeHull(cmd.slotIndex, cmd.blueprintsCount);
            }
            if (autoCommand.CommandId == -919200625) { // S.SubmarineUpgradesModule_TryUpgradeEngine
                var cmd = Serializer.Deserialize<S.SubmarineUpgradesModule_TryUpgradeEngine>(autoCommand.CommandData);
                var module = GetModule<DraviBex.SharedLogic.Modules.SubmarineUpgradesModule>();
                module.TryUpgradeEngine(cmd.slotIndex, cmd.blueprintsCount);
            }
            if (autoCommand.CommandId == 1364393475) { // S.SubmarineUpgradesModule_TryUpgradeMainWeapon
                var cmd = Serializer.Deserialize<S.SubmarineUpgradesModule_TryUpgradeMainWeapon>(autoCommand.CommandData);
                var module = GetModule<DraviBex.SharedLogic.Modules.SubmarineUpgradesModule>();
                module.TryUpgradeMainWeapon(cmd.slotIndex, cmd.blueprintsCount);
            }
            if (autoCommand.CommandId == -563787978) { // S.SubmarineUpgradesModule_TryUpgradeSecondWeapon
                var cmd = Serializer.Deserialize<S.SubmarineUpgradesModule_TryUpgradeSecondWeapon>(autoCommand.CommandData);
                var module = GetModule<DraviBex.SharedLogic.Modules.SubmarineUpgradesModule>();
                module.TryUpgradeSecondWeapon(cmd.slotIndex, cmd.blueprintsCount);
            }
            // Five payload fields are forwarded positionally: costType, costAmount, bpType,
            // submarineTier, blueprintsAmount. They are read by name, so reordering fields in the
            // command type does not change this call, but reordering the method's parameters
            // would.
            if (autoCommand.CommandId == -1516114807) { // S.SubmarineUpgradesModule_TryRefundBlueprints
                var cmd = Serializer.Deserialize<S.SubmarineUpgradesModule_TryRefundBlueprints>(autoCommand.CommandData);
                var module = GetModule<DraviBex.SharedLogic.Modules.SubmarineUpgradesModule>();
                module.TryRefundBlueprints(cmd.costType, cmd.costAmount, cmd.bpType, cmd.submarineTier, cmd.blueprintsAmount);
            }
            // ClaimSubmarineDailyBonus and BuySubmarine are the SubmarinesModule calls that return
            // a value here. Every other SubmarinesModule branch leaves result at default(T).
            if (autoCommand.CommandId == -754503661) { // S.SubmarinesModule_ClaimSubmarineDailyBonus
                var cmd = Serializer.Deserialize<S.SubmarinesModule_ClaimSubmarineDailyBonus>(autoCommand.CommandData);
                var module = GetModule<DraviBex.SharedLogic.Modules.SubmarinesModule>();
                result = (T)(object)module.ClaimSubmarineDailyBonus(cmd.serialId);
            }
            if (autoCommand.CommandId == -334264961) { // S.SubmarinesModule_BuySubmarine
                var cmd = Serializer.Deserialize<S.SubmarinesModule_BuySubmarine>(autoCommand.CommandData);
                var module = GetModule<DraviBex.SharedLogic.Modules.SubmarinesModule>();
                result = (T)(object)module.BuySubmarine(cmd.submarineDefId);
            }
            if (autoCommand.CommandId == -1295096198) { // S.SubmarinesModule_EquipSubmarine
                var cmd = Serializer.Deserialize<S.SubmarinesModule_EquipSubmarine>(autoCommand.CommandData);
                var module = GetModule<DraviBex.SharedLogic.Modules.SubmarinesModule>();
                module.EquipSubmarine(cmd.serialId, cmd.slotIndex);
            }
            // Buying and equipping arrive as one command with submarineDefId and slotIndex,
            // handled by one module call. Unlike BuySubmarine, this branch returns nothing to the
            // caller.
            if (autoCommand.CommandId == 1513177752) { // S.SubmarinesModule_BuyAndEquipSubmarine
                var cmd = Serializer.Deserialize<S.SubmarinesModule_BuyAndEquipSubmarine>(autoCommand.CommandData);
                var module = GetModule<DraviBex.SharedLogic.Modules.SubmarinesModule>();
                module.BuyAndEquipSubmarine(cmd.submarineDefId, cmd.slotIndex);
            }
            if (autoCommand.CommandId == 477725297) { // S.SubmarinesModule_SetActiveSubmarine
                var cmd = Serializer.Deserialize<S.SubmarinesModule_SetActiveSubmarine>(autoCommand.CommandData);
                var module = GetModule<DraviBex.SharedLogic.Modules.SubmarinesModule>();
                module.SetActiveSubmarine(cmd.serialId);
            }
            if (autoCommand.CommandId == -1756024983) { // S.SubmarinesModule_SaleSubmarine
                var cmd = Serializer.Deserialize<S.SubmarinesModule_SaleSubmarine>(autoCommand.CommandData);
                var module = GetModule<DraviBex.SharedLogic.Modules.SubmarinesModule>();
                module.SaleSubmarine(cmd.serialId);
            }
            if (autoCommand.CommandId == -1485352457) { // S.SubmarinesModule_BuyNextSlot
                var cmd = Serializer.Deserialize<S.SubmarinesModule_BuyNextSlot>(autoCommand.CommandData);
                var module = GetModule<DraviBex.SharedLogic.Modules.SubmarinesModule>();
                module.BuyNextSlot();
            }
            // RecalcFatigue and ResetFatigue target a slotIndex, and AddFatigue takes none.
            // ResetFatigue also passes isFree from the payload.
            if (autoCommand.CommandId == 932421631) { // S.SubmarinesModule_RecalcFatigue
                var cmd = Serializer.Deserialize<S.SubmarinesModule_RecalcFatigue>(autoCommand.CommandData);
                var module = GetModule<DraviBex.SharedLogic.Modules.SubmarinesModule>();
                module.RecalcFatigue(cmd.slotIndex);
            }
            if (autoCommand.CommandId == -856534164) { // S.SubmarinesModule_AddFatigue
                var cmd = Serializer.Deserialize<S.SubmarinesModule_AddFatigue>(autoCommand.CommandData);
                var module = GetModule<DraviBex.SharedLogic.Modules.SubmarinesModule>();
                module.AddFatigue();
            }
            if (autoCommand.CommandId == 854439292) { // S.SubmarinesModule_ResetFatigue
                var cmd = Serializer.Deserialize<S.SubmarinesModule_ResetFatigue>(autoCommand.CommandData);
                var module = GetModule<DraviBex.SharedLogic.Modules.SubmarinesModule>();
                module.ResetFatigue(cmd.slotIndex, cmd.isFree);
            }
            // This SetAdsTimeStamp belongs to SubmarinesModule and has its own id, distinct from
            // RouletteEventsModule's method of the same name. The id, not the method name, decides
            // which module is reached.
            if (autoCommand.CommandId == 1202190948) { // S.SubmarinesModule_SetAdsTimeStamp
                var cmd = Serializer.Deserialize<S.SubmarinesModule_SetAdsTimeStamp>(autoCommand.CommandData);
                var module = GetModule<DraviBex.SharedLogic.Modules.SubmarinesModule>();
                module.SetAdsTimeStamp();
            }
            // NextSubmarine and PrevSubmarine take no arguments. The direction is carried only by
            // which of the two ids is sent.
            if (autoCommand.CommandId == -1135165799) { // S.SubmarinesModule_NextSubmarine
                var cmd = Serializer.Deserialize<S.SubmarinesModule_NextSubmarine>(autoCommand.CommandData);
                var module = GetModule<DraviBex.SharedLogic.Modules.SubmarinesModule>();
                module.NextSubmarine();
            }
            if (autoCommand.CommandId == -1552699221) { // S.SubmarinesModule_PrevSubmarine
                var cmd = Serializer.Deserialize<S.SubmarinesModule_PrevSubmarine>(autoCommand.CommandData);
                var module = GetModule<DraviBex.SharedLogic.Modules.SubmarinesModule>();
                module.PrevSubmarine();
            }
            // Tutorial commands differ in what they carry: SetStep and SetChapter take ids,
            // SetIsFirstAfterBattleTutorial takes a value, and SetFirstBattleFinished takes
            // nothing.
            if (autoCommand.CommandId == 1106822301) { // S.TutorialModule_SetStep
                var cmd = Serializer.Deserialize<S.TutorialModule_SetStep>(autoCommand.CommandData);
                var module = GetModule<DraviBex.SharedLogic.Modules.TutorialModule>();
                module.SetStep(cmd.stepId);
            }
            if (autoCommand.CommandId == -651404189) { // S.TutorialModule_SetChapter
                var cmd = Serializer.Deserialize<S.TutorialModule_SetChapter>(autoCommand.CommandData);
                var module = GetModule<DraviBex.SharedLogic.Modules.TutorialModule>();
                module.SetChapter(cmd.chapterId);
            }
            if (autoCommand.CommandId == 733511990) { // S.TutorialModule_SetFirstBattleFinished
                var cmd = Serializer.Deserialize<S.TutorialModule_SetFirstBattleFinished>(autoCommand.CommandData);
                var module = GetModule<DraviBex.SharedLogic.Modules.TutorialModule>();
                module.SetFirstBattleFinished();
            }
            if (autoCommand.CommandId == 609014634) { // S.TutorialModule_SetIsFirstAfterBattleTutorial
                var cmd = Serializer.Deserialize<S.TutorialModule_SetIsFirstAfterBattleTutorial>(autoCommand.CommandData);
                var module = GetModule<DraviBex.SharedLogic.Modules.TutorialModule>();
                module.SetIsFirstAfterBattleTutorial(cmd.value);
            }
            // CompleteTutorialByIdSL and ResetTutorialByIdSL both take a tutorialType and differ
            // only in the TutorialModule method they call.
            if (autoCommand.CommandId == -1516507999) { // S.TutorialModule_CompleteTutorialByIdSL
                var cmd = Serializer.Deserialize<S.TutorialModule_CompleteTutorialByIdSL>(autoCommand.CommandData);
                var module = GetModule<DraviBex.SharedLogic.Modules.TutorialModule>();
                module.CompleteTutorialByIdSL(cmd.tutorialType);
            }
            if (autoCommand.CommandId == -1545793833) { // S.TutorialModule_ResetTutorialByIdSL
                var cmd = Serializer.Deserialize<S.TutorialModule_ResetTutorialByIdSL>(autoCommand.CommandData);
                var module = GetModule<DraviBex.SharedLogic.Modules.TutorialModule>();
                module.ResetTutorialByIdSL(cmd.tutorialType);
            }
            // Reached whenever no handler throws, matched or not. Only a value-returning handler
            // can leave anything other than default(T) here.
            return result;
        }

        /// <summary>
        /// Prefers the name held by PlayerIdentity. If GetModule yields null for that module, the
        /// base implementation's name is returned instead, so this getter never reads through a
        /// null module.
        /// </summary>
        public override string PlayerName
        {
            get
            {
                var identity = GetModule<DraviBex.SharedLogic.Modules.PlayerIdentity>();
                return identity != null ? identity.PlayerName : base.PlayerName;
            }
        }

        /// <summary>
        /// Base initialization runs first, so whatever the base sets up is in place before the
        /// version check and the PlayerIdentity lookup below.
        /// </summary>
        protected override void OnSharedLogicInitialized()
        {
            base.OnSharedLogicInitialized();

            // Only a Version of exactly 0 triggers the upgrade. A state at 0 is processed once and
            // stamped 1, and any later initialization of that state, or of a state already at 1 or
            // higher, skips this block.
            if (_state.Version == 0)
            {
                var identity = GetModule<DraviBex.SharedLogic.Modules.PlayerIdentity>();
                // Passes the module's own current PlayerName, read directly rather than through
                // the overridden property, so the reset uses the name stored in PlayerIdentity.
                identity.ResetUserSocialName(identity.PlayerName);
                // Set only after ResetUserSocialName returns. If that call throws, Version stays 0
                // and the upgrade is attempted again on the next initialization.
                _state.Version = 1;
            }
        }
    }
}
