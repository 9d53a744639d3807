/*
 * Defines the MessagePack contracts exchanged between game clients and a Photon server plugin for
 * a team match with capture points, bots, lives and kill scores. PhotonServerMessage and
 * PhotonClientMessage are envelopes with one member per message kind, and members left unset stay
 * null. With integer Key attributes MessagePack writes each object as an array indexed by key.
 * Keys here start at 1, so slot 0 is always nil. Both sides must keep the same key numbers for a
 * field to land in the right slot.
 */
using MessagePack;
using System.Collections.Generic;

namespace PlanetCommanderPlugin.DataTypes
{
    /// <summary>
    /// Server-to-client envelope. Each member is a different message kind. SequenceNo has the
    /// highest key, so new kinds need keys inserted below it.
    /// </summary>
    [MessagePackObject]
    public class PhotonServerMessage
    {
        [Key(1)]
        public SetMatchmakingRemainTime SetMatchmakingRemainTime;

        [Key(2)]
        public LoadLevel LoadLevel;

        [Key(3)]
        public LoadLevelStatus LoadLevelStatus;

        [Key(4)]
        public BeginMatch BeginMatch;

        [Key(5)]
        public StartMatch StartMatch;

        [Key(6)]
        public UpdateMatchTimer UpdateMatchTimer;

        [Key(7)]
        public SuddenDeath SuddenDeath;

        [Key(8)]
        public FinishMatch FinishMatch;

        [Key(9)]
        public CapturePointPlayersChange CapturePointPlayersChange;

        [Key(10)]
        public CapturePointProgressUpdate CapturePointProgressUpdate;

        [Key(11)]
        public CapturePointParameters CapturePointParameters;

        [Key(12)]
        public PlayerInfo PlayerInfo;

        [Key(13)]
        public BotsWaveEliminated BotsWaveEliminated;

        [Key(14)]
        public ReportNeedBotMmTier ReportNeedBotMmTier;

        // KEEP LAST!!!!
        [Key(15)] public int SequenceNo;
    }

    /// <summary>
    /// BattleEndType is sent as a free string, not an enum, so both sides must agree on its text.
    /// </summary>
    [MessagePackObject]
    public class FinishMatch
    {
        [Key(1)]
        public int Team0Score;

        [Key(2)]
        public int Team1Score;

        [Key(3)]
        public string BattleEndType;
    }

    /// <summary>
    /// Has no fields, so a non-null SuddenDeath in the envelope is itself the signal.
    /// </summary>
    [MessagePackObject]
    public class SuddenDeath
    {
       
    }

    [MessagePackObject]
    public class BotsWaveEliminated
    {
        [Key(1)]
        public int Wave;
    }

    [MessagePackObject]
    public class ReportNeedBotMmTier
    {
        [Key(1)]
        public int MmTier;
    }

    /// <summary>
    /// PointsPerKill and RoundDuration have the same shapes as the fields of the client's
    /// LevelLoaded message.
    /// </summary>
    [MessagePackObject]
    public class BeginMatch
    {
        [Key(1)]
        public List<int> PointsPerKill;

        [Key(2)]
        public int RoundDuration;
    }

    /// <summary>
    /// Empty like SuddenDeath, so only its presence in the envelope carries meaning.
    /// </summary>
    [MessagePackObject]
    public class StartMatch
    {

    }

    /// <summary>
    /// Sent from clients, under key 12 of PhotonClientMessage.
    /// </summary>
    [MessagePackObject]
    public class WaveSpawned
    {
        [Key(1)]
        public int Count;
    }

    /// <summary>
    /// Client-sent, under key 13. It pairs a team number with a score count.
    /// </summary>
    [MessagePackObject]
    public class ReportSubmarineKillScores
    {
        [Key(1)]
        public int Team;
        [Key(2)]
        public int Scores;
    }

    /// <summary>
    /// Carries both scores with the time, and carries sudden death as a flag apart from the
    /// SuddenDeath message.
    /// </summary>
    [MessagePackObject]
    public class UpdateMatchTimer
    {
        [Key(1)]
        public int Time;
        
        [Key(2)]
        public int Team0Score;
        
        [Key(3)]
        public int Team1Score;

        [Key(4)]
        public bool SuddenDeath;
    }

    /// <summary>
    /// Pairs a team with a spawn point index.
    /// </summary>
    [MessagePackObject]
    public class BotSetup
    {
        [Key(1)]
        public int Team;

        [Key(2)]
        public int SpawnpointIndex;
    }

    /// <summary>
    /// Gives progress as a count of loaded players out of the total.
    /// </summary>
    [MessagePackObject]
    public class LoadLevelStatus
    {
        [Key(1)]
        public int LoadedPlayers;

        [Key(2)]
        public int TotalPlayers;
    }

    /// <summary>
    /// Server-side view listing every player id on a point. Clients instead send a
    /// CapturePointPlayerEvent for each player.
    /// </summary>
    [MessagePackObject]
    public class CapturePointPlayersChange
    {
        [Key(1)]
        public int CapturePointId;

        [Key(2)]
        public int[] PlayerIds;
    }

    /// <summary>
    /// One player entering (DidEnter true) or leaving (false) a capture point.
    /// </summary>
    [MessagePackObject]
    public class CapturePointPlayerEvent
    {
        [Key(1)]
        public int CapturePointId;

        [Key(2)]
        public int PlayerId;

        [Key(3)]
        public bool DidEnter;
    }

    /// <summary>
    /// CaptureProgress is a float whose scale is set by whatever code fills it.
    /// </summary>
    [MessagePackObject]
    public class CapturePointProgressUpdate
    {
        [Key(1)]
        public int CapturePointId;

        [Key(2)]
        public int OwnerTeamId;

        [Key(3)]
        public int CapturingTeamId;

        [Key(4)]
        public float CaptureProgress;
    }

    /// <summary>
    /// Used in both envelopes: server key 11 and client key 8.
    /// </summary>
    [MessagePackObject]
    public class CapturePointParameters
    {
        [Key(1)]
        public float CaptureSpeed;

        [Key(2)]
        public float RecaptureSpeed;

        [Key(3)]
        public float ReleaseSpeed;

        [Key(4)]
        public float CapturePoints;
    }

    /// <summary>
    /// Also used in both envelopes, under server key 12 and client key 6.
    /// </summary>
    [MessagePackObject]
    public class PlayerInfo
    {
        [Key(1)]
        public int Id;

        [Key(2)]
        public int Team;

        [Key(3)]
        public float PointCaptureSpeed;
    }














    /// <summary>
    /// Client-to-server envelope. Unlike the server envelope it has no sequence number, and
    /// Reconnected holds the highest key.
    /// </summary>
    [MessagePackObject]
    public class PhotonClientMessage
    {
        [Key(1)]
        public LevelLoaded LevelLoaded;

        [Key(2)]
        public ReportShipSlots ReportShipSlots;

        [Key(3)]
        public ReportDeath ReportDeath;

        [Key(4)]
        public RequestBots RequestBots;

        [Key(5)]
        public CapturePointPlayerEvent CapturePointPlayerEvent;

        [Key(6)]
        public PlayerInfo PlayerInfo;

        [Key(7)]
        public ReportLivesCount ReportLivesCount;

        [Key(8)]
        public CapturePointParameters CapturePointParameters;

        [Key(9)]
        public ReportKill ReportKill;

        [Key(10)]
        public ReportAssist ReportAssist;

        [Key(11)]
        public ReportDamage ReportDamage;

        [Key(12)]
        public WaveSpawned WaveSpawned;

        [Key(13)]
        public ReportSubmarineKillScores ReportSubmarineKillScores;


        // KEEP LAST
        [Key(14)] 
        public Reconnected Reconnected;
    }

    /// <summary>
    /// Holds a single counter, LastSeenCommandNo, as the client envelope's last member.
    /// </summary>
    [MessagePackObject]
    public class Reconnected
    {
        [Key(1)]
        public int LastSeenCommandNo;
    }

    /// <summary>
    /// The list starts empty so a new request can be filled without a null check. A payload with
    /// nil in that slot can still deserialize it as null.
    /// </summary>
    [MessagePackObject]
    public class RequestBots
    {
        [Key(1)]
        public List<BotClientData> BotDatas = new List<BotClientData>();
    }

    /// <summary>
    /// Describes one bot to create: display name, level, preset, ship id, ship level and tier.
    /// </summary>
    [MessagePackObject]
    public class BotClientData
    {
        [Key(1)]
        public string Name;
        [Key(2)]
        public int Level;
        [Key(3)]
        public string Preset;
        [Key(4)]
        public string ShipId;
        [Key(5)]
        public int ShipLevel;
        [Key(6)]
        public int ShipTier;
    }

    /// <summary>
    /// PlayerGuid travels as raw bytes, not a string.
    /// </summary>
    [MessagePackObject]
    public class ReportShipSlots
    {
        [Key(1)]
        public int PhotonViewId;

        [Key(2)]
        public int Slots;

        [Key(3)]
        public int Team;

        [Key(4)]
        public int ActorNr;

        [Key(5)]
        public byte[] PlayerGuid;
    }

    /// <summary>
    /// Identifies the dead object by its PhotonViewId and its team.
    /// </summary>
    [MessagePackObject]
    public class ReportDeath
    {
        [Key(1)]
        public int PhotonViewId;

        [Key(2)]
        public int Team;
    }

    /// <summary>
    /// Identifies the kill only by a PhotonViewId.
    /// </summary>
    [MessagePackObject]
    public class ReportKill
    {
        [Key(1)]
        public int PhotonViewId;
    }

    [MessagePackObject]
    public class ReportAssist
    {
        [Key(1)]
        public int PhotonViewId;
    }

    /// <summary>
    /// Damage is a float amount tied to one PhotonViewId.
    /// </summary>
    [MessagePackObject]
    public class ReportDamage
    {
        [Key(1)]
        public int PhotonViewId;

        [Key(2)]
        public float Damage;
    }
    /// <summary>
    /// Reports the remaining lives of one object, identified by PhotonViewId and team.
    /// </summary>
    [MessagePackObject]
    public class ReportLivesCount
    {
        [Key(1)]
        public int PhotonViewId;

        [Key(2)]
        public int Team;

        [Key(3)]
        public int Lives;
    }

    /// <summary>
    /// Sent after a level loads, carrying match time and points per kill.
    /// </summary>
    [MessagePackObject]
    public class LevelLoaded
    {
        [Key(1)]
        public int MatchTime;

        [Key(2)]
        public List<int> PointsPerKill;
    }

    /// <summary>
    /// Names the level to load as a string.
    /// </summary>
    [MessagePackObject]
    public class LoadLevel
    {
        [Key(1)]
        public string LevelName;
    }

    /// <summary>
    /// Carries the remaining matchmaking time as an int.
    /// </summary>
    [MessagePackObject]
    public class SetMatchmakingRemainTime
    {
        [Key(1)]
        public int Time;
    }
}
