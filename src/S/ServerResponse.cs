/*
 * Defines serializable data contracts exchanged as MessagePack: obscured int and string holders
 * and key pairs of them, a request carrying a vanity-stats query, vanity top lists, battle results
 * with per-player scores and mini achievements, Elo player data and a battle result message. None
 * of the classes holds logic. Their integer Key attributes identify fields in the serialized form,
 * so renumbering or reusing a key breaks reading data written with the old layout.
 */
using System;
using System.Collections.Generic;
using MessagePack;
using DraviBex.SharedLogic.Modules;

namespace S
{
    [Serializable]
    [MessagePackObject]
    public class ObscuredIntData
    {
        /// <summary>
        /// This class does no conversion among these four values.
        /// </summary>
        [Key(1)] public int CurrentCryptoKey;
        [Key(2)] public int HiddenValue;
        [Key(3)] public int FakeValue;
        [Key(4)] public bool Inited;
    }

    [Serializable]
    [MessagePackObject]
    public class ObscuredStringData
    {
        [Key(1)] public string CurrentCryptoKey;
        /// <summary>
        /// Unlike ObscuredIntData, the hidden value here is a byte array and the key is a string.
        /// </summary>
        [Key(2)] public byte[] HiddenValue;
        [Key(3)] public string FakeValue;
        [Key(4)] public bool Inited;
    }

    [Serializable]
    [MessagePackObject]
    public class StringKeyPair
    {
        [Key(1)] public string Key;
        [Key(2)] public ObscuredStringData Value;
    }

    [Serializable]
    [MessagePackObject]
    public class IntKeyPair
    {
        /// <summary>
        /// Key is a string even though the value holds integer data.
        /// </summary>
        [Key(1)] public string Key;
        [Key(2)] public ObscuredIntData Value;
    }

    [Serializable]
    [MessagePackObject]
    public class GameSpecificRequest
    {
        /// <summary>
        /// Defaults to null; GetVanityStats has no fields, so only whether this field is set
        /// carries information.
        /// </summary>
        [Key(1)] public GetVanityStats GetVanityStats;
    }

    [Serializable]
    [MessagePackObject]
    public class GetVanityStats
    {
    }

    [Serializable]
    [MessagePackObject]
    public class VanityStatsResponse
    {
        /// <summary>
        /// Starts as an empty list, whereas the list fields of BattleResult default to null.
        /// </summary>
        [Key(1)] public List<VanityTopMessage> Messages = new List<VanityTopMessage>();
        [Key(2)] public long EndTimestamp;
        [Key(3)] public int CurrentSeasonIndex;
    }

    [Serializable]
    [MessagePackObject]
    public class BattleResult 
    {
        [Key(1)] public string MatchId;
        [Key(2)] public int Kills;
        [Key(3)] public int Assists;
        [Key(4)] public int FinalBlow;
        [Key(5)] public bool FirstBlood;
        [Key(6)] public bool MVP;
        [Key(7)] public bool Win;
        [Key(8)] public int Money;
        [Key(9)] public bool Finished;
        [Key(10)] public int HonorPoints;
        [Key(11)] public long EndTimestamp;
        [Key(12)] public bool Claimed;
        [Key(13)] public int Experience;
        [Key(14)] public int Level;
        [Key(15)] public bool RoomClosed;
        [Key(16)] public int Damage;
        /// <summary>
        /// Stored as a long, unlike the float CpCapturedCount at key 27.
        /// </summary>
        [Key(17)] public long CapturePoints;
        [Key(18)] public int UsedModules;
        [Key(19)] public int UsedTorpedoes;
        [Key(20)] public int LeaguePoints;
        /// <summary>
        /// PlayerStats and MiniAchievementsGained have no initializer, so readers must handle null.
        /// </summary>
        [Key(21)] public List<PlayerScores> PlayerStats;
        [Key(22)] public string submarineId;
        [Key(23)] public ChestsRewardDef DailyReward;
        [Key(24)] public float XpMultiplier;
        [Key(25)] public float MoneyMultiplier;
        [Key(26)] public float TrophyMultiplier;
        [Key(27)] public float CpCapturedCount;
        [Key(28)] public string MapNameString;
        /// <summary>
        /// A decimal, while the other multipliers are floats.
        /// </summary>
        [Key(29)] public decimal FatigueMultiplier;
        [Key(30)] public int MyTeamScore;
        [Key(31)] public int EnemyTeamScore;
        [Key(32)] public List<MiniAchievement> MiniAchievementsGained;
        [Key(33)] public int GameMode;
    }

    [Serializable]
    [MessagePackObject]
    public class MiniAchievement
    {
        /// <summary>
        /// Keys start at 2 here, unlike the other classes, which start at 1.
        /// </summary>
        [Key(2)] public int Count;
        [Key(3)] public int enumId;
    }

    [Serializable]
    [MessagePackObject]
    public class PlayerScores
    {
        /// <summary>
        /// Field names here are lowercase, unlike those of BattleResult, but only the key numbers
        /// matter to MessagePack.
        /// </summary>
        [Key(1)] public string name;
        [Key(2)] public int kills;
        [Key(3)] public int deaths;
        [Key(4)] public int assists;
        [Key(5)] public int team;
        [Key(6)] public int rank;
        [Key(7)] public bool isLocalPlayer;
        [Key(8)] public int id;
        [Key(9)] public string submarineId;
        [Key(10)] public bool leftGame;
        [Key(11)] public int submarineLevel;
        [Key(12)] public int damageDealt;
        [Key(13)] public int damageTaken;
        [Key(14)] public long timeOnPoint;
        [Key(15)] public int accuracy;
        [Key(16)] public int modulesUsed;
        [Key(17)] public int consumableMissilesUsed;
        [Key(18)] public int cpCapturedCount;
        [Key(19)] public int scores;

    }
    
    [Serializable]
    [MessagePackObject]
    public class EloPlayer
    {
        [Key(1)] public int Rating;
        
        [Key(2)] public int PlayedGames;
    }
    
    [Serializable]
    [MessagePackObject]
    public class VanityTopMessage
    {
        [Key(1)] public float TopPercent;
        [Key(2)] public int Value;
        [Key(3)] public int Position;
        [Key(4)] public string Key;
    }

    [Serializable]
    [MessagePackObject]
    public class BattleResultMessage
    {
        [Key(1)] public string MatchId;
        /// <summary>
        /// Pairs a match id with its Elo game result.
        /// </summary>
        [Key(2)] public EloRatingGameResult Result;
    }
}
