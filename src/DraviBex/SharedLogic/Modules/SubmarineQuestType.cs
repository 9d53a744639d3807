/*
 * Names the quest types as string constants, which quest definitions carry in QuestType and quest
 * modules pass when counting progress. Most are fixed names. Four are format patterns whose {0} is
 * filled at run time, and SubmarineQuests fills BOAT_TIER with a tier number. The values, not the
 * constant names, are what must match the data.
 */
namespace DraviBex.SharedLogic.Modules
{
    public class SubmarineQuestType : QuestType
    {
        public const string WIN_BATTLE_WEST = "win_battle_west";
        public const string WIN_BATTLE_EAST = "win_battle_east";
        public const string WIN_BATTLE_LIGHT = "win_battle_light";
        public const string WIN_BATTLE_HEAVY = "win_battle_heavy";
        public const string CAPTURE_POINTS_ANY = "capture_points_any";
        public const string CAPTURE_POINTS_WEST = "capture_points_west";
        public const string CAPTURE_POINTS_EAST = "capture_points_east";
        public const string CAPTURE_POINTS_LIGHT = "capture_points_light";
        public const string CAPTURE_POINTS_HEAVY = "capture_points_heavy";
        public const string KILL_ENEMIES_ANY = "kill_enemies_any";
        public const string KILL_ENEMIES_WEST = "kill_enemies_west";
        public const string KILL_ENEMIES_EAST = "kill_enemies_east";
        public const string KILL_ENEMIES_LIGHT = "kill_enemies_light";
        public const string KILL_ENEMIES_HEAVY = "kill_enemies_heavy";
        public const string SET_ON_FIRE = "set_on_fire";
        public const string IMMOBILIZE = "immobilize";
        public const string DECOMPRESS = "decompress";
        public const string REPAIR_BOAT_HP = "repair_boat_hp";
        public const string REPAIR_BOAT_ENGINE = "repair_boat_engine";
        public const string REPAIR_BOAT_FIRE = "repair_boat_fire";
        public const string REPAIR_BOAT_DECOMP = "repair_boat_decomp";
        public const string KILL_MAIN_TORP = "kill_main_torp";
        public const string KILL_SEC_TORP = "kill_sec_torp";
        public const string KILL_BOATS_EAST = "kill_boats_east";
        public const string KILL_BOATS_WEST = "kill_boats_west";
        public const string KILL_BOATS_LIGHT = "kill_boats_light";
        public const string KILL_BOATS_HEAVY = "kill_boats_heavy";
        /// <summary>
        /// SubmarineQuests counts this against a submarine's summed upgrade level, not once per
        /// upgrade.
        /// </summary>
        public const string UPGRADE_BOAT = "upgrade_boat";
        
        /// <summary>
        /// Filled with a tier number: buying a tier 3 boat formats it as boat_tier_1, boat_tier_2
        /// and boat_tier_3 in turn, counting each once.
        /// </summary>
        public const string BOAT_TIER = "boat_tier_{0}";
        public const string KILL_BOATS = "kill_boats_{0}";
        public const string KILL_ENEMIES = "kill_enemies_{0}";
        public const string CAPTURE_POINTS = "capture_points_{0}";
        
        /// <summary>
        /// The earn_badges_ group and the match_badges_ group below use different prefixes, so a
        /// definition's type names one kind or the other.
        /// </summary>
        public const string BADGES_POINT_CAPTURE = "earn_badges_point_capture";
        public const string BADGES_KILL_ENEMY_IN_CP = "earn_badges_kill_enemy_in_cp";
        public const string BADGES_KILL_ENEMY = "earn_badges_kill_enemy";
        public const string BADGES_MAIN_HIT = "earn_badges_main_hit";
        public const string BADGES_AUX_HIT = "earn_badges_aux_hit";
        public const string BADGES_AUX_HIT_EXPLOSIVE = "earn_badges_aux_hit_explosive";
        public const string BADGES_AUX_HIT_HEAD = "earn_badges_aux_hit_head";
        public const string BADGES_SURVIVE = "earn_badges_survive";
        public const string BADGES_MATCH_MAIN_HIT = "match_badges_main_hit";
        public const string BADGES_MATCH_AUX_HIT = "match_badges_aux_hit";
        /// <summary>
        /// The value reads match_badges_head_hit, not aux_hit_head, so data must use that exact
        /// string.
        /// </summary>
        public const string BADGES_MATCH_AUX_HIT_HEAD = "match_badges_head_hit";
        public const string BADGES_MATCH_SURVIVE = "match_badges_survive";
    }
}
