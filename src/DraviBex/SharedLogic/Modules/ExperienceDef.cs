/*
 * One level row: cumulative experience threshold, level-up reward id and rank icon.
 */
using System;

namespace DraviBex.SharedLogic.Modules
{
	[Serializable]
	public class ExperienceDef
	{
		public string Id;
		public int Level;
		public int Experience;
		public string LevelUpRewardId;
		public string RankIcon;
	}
}
