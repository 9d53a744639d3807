/*
 * Serializable row: a chance ceiling, and the bonus added below it.
 */
using System;
using DraviBex.Serialization;

namespace DraviBex.SharedLogic.Modules
{
	[Serializable]
	public class UpgradeBlueprintChancesDef
	{
        public float MaxUpgradeValue;
        public float ValueAdd;
	}
}
