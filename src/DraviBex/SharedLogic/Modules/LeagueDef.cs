/*
 * Serializable data rows for survive-mode rewards and waves, leagues and league rewards. They have
 * public fields only and no logic, so their meaning comes entirely from the code that reads them.
 */
using System;

namespace DraviBex.SharedLogic.Modules
{
	[Serializable]
	public class SurviveModeRewardsDef
	{
		public int MinScore;
		public int Silver;
		public int LeaguePoints;
		public int Experience;
	}
	
	[Serializable]
	public class SurviveModeWavesDef
	{
		public int Wave;
		public int BotsCount;
		public int MinMmTier;
		public int MaxMmTier;
	}
	
	[Serializable]
	public class LeagueDef
    {
		public string Id;
	 	public int Level;
		public string Name;
		public float UpCoeff;
		public float DownCoeff;
		public long BotPointsMin;
		public long BotPointsMax;
	}

	[Serializable]
	public class LeagueRewardDef
	{
		public string Id;
		public string LeagueId;
		public int Top;
		public string ChestId;
	}
}
