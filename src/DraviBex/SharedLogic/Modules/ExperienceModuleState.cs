/*
 * Persisted experience total and the levels whose rewards are not yet claimed.
 */
using System;
using MessagePack;

namespace DraviBex.SharedLogic.Modules
{
	[Serializable, MessagePackObject]
	public class ExperienceModuleState
	{
		[Key(0)]
		public int Experience;
		[Key(1)]
		public int[] LevelsToClaim;
	}
}
