/*
 * Per-energy-type config: seconds per refilled point, cap and restore price id.
 */
using System;

namespace DraviBex.SharedLogic.Modules
{
	[Serializable]
	public class EnergyDef
	{
		public S.EnergyType EnergyType;
		public int OnePointRefillDurationSeconds;
		public int MaximumEnergy;
		public string PriceId;
	}
}
