/*
 * Holds 28 submarine stat values as floats and gives them field-by-field arithmetic, so whole stat
 * sets can be combined in one expression. Every constructor and operator goes through the same
 * list of fields. The default constructor fills each field with 1, which makes it the neutral
 * value for *, while a set of zeros does the same for + and -. The operators never change their
 * operands and always return a fresh instance, built by the default constructor and then
 * overwritten by an object initializer. SubmarineUpgradesDef beside it is a plain record of fields
 * with no behaviour of its own.
 */
using System;
using MessagePack;
using UnityEngine;

namespace DraviBex.SharedLogic.Modules
{
    [Serializable]
    public class SubmarineStats
    {
        /// <summary>
        /// Every field from here down is named one by one in the coeff and copy constructors and in
        /// all three binary operators. A field added here but missed in the copy constructor stays
        /// at the float default 0. One missed in an operator's initializer stays at 1, because the
        /// result starts from the default constructor.
        /// </summary>
        public float Health;
        public float Speed;
        public float VerticalSpeed;
        public float TurnSpeed;
        public float SonarRadius;
        public float SonarDetectionChance;
        public float MainWeapon;
        public float SecondWeapon;
        public float TorpedoReloadSpeed;
        public float SecondaryWeaponReloadSpeed;
        public float RepairBonus;
        public float PointCaptureSpeed;
        public float NoiseLevelReduction;
        public float WeaponNoiseLevelReduction;
        public float CollisionNoiseLevelReduction;
        public float FireResistance;
        public float DepressurizationResistance;
        public float TurbineMalfunctionResistance;
        public float SonarSensitivity;
        public float TorpedoRadiusDamageBonus;
        public float TorpedoSpeedBonus;
        public float FiringSectorBonus;
        public float AimingSpeedScale;
        public float CritChanceBonus;
        public float CritMultiplierBonus;
        public float MoneyBonus;
        public float ExpBonus;
        public float TrophyBonus;

        /// <summary>
        /// Chaining to this(1) sets every field to 1, so a default instance is a neutral
        /// multiplier: a * new SubmarineStats() gives back a's values, since x * 1 = x for each
        /// field.
        /// </summary>
        public SubmarineStats() : this(1)
        {
        }

        /// <summary>
        /// Fills all fields with the same value and checks no range, so zero or negative values
        /// pass straight through. new SubmarineStats(0) leaves values unchanged under + and -,
        /// while new SubmarineStats(1.5f) used with * scales every stat by 1.5.
        /// </summary>
        public SubmarineStats(float coeff)
        {
            Health = coeff;
            Speed = coeff;
            VerticalSpeed = coeff;
            TurnSpeed = coeff;
            SonarRadius = coeff;
            SonarDetectionChance = coeff;
            MainWeapon = coeff;
            SecondWeapon = coeff;
            TorpedoReloadSpeed = coeff;
            SecondaryWeaponReloadSpeed = coeff;
            RepairBonus = coeff;
            PointCaptureSpeed = coeff;
            NoiseLevelReduction = coeff;
            WeaponNoiseLevelReduction = coeff;
            CollisionNoiseLevelReduction = coeff;
            FireResistance = coeff;
            DepressurizationResistance = coeff;
            TurbineMalfunctionResistance = coeff;
            SonarSensitivity = coeff;
            TorpedoRadiusDamageBonus = coeff;
            TorpedoSpeedBonus = coeff;
            FiringSectorBonus = coeff;
            AimingSpeedScale = coeff;
            CritChanceBonus = coeff;
            CritMultiplierBonus = coeff;
            MoneyBonus = coeff;
            ExpBonus = coeff;
            TrophyBonus = coeff;
        }

        /// <summary>
        /// Copies each float field by value into a new, independent instance, so later changes to
        /// either object do not affect the other. Because stats.Health is read first, a null
        /// argument throws NullReferenceException. This constructor does not call this(1), so a
        /// field left out of the list keeps 0.
        /// </summary>
        public SubmarineStats(SubmarineStats stats)
        {
            Health = stats.Health;
            Speed = stats.Speed;
            VerticalSpeed = stats.VerticalSpeed;
            TurnSpeed = stats.TurnSpeed;
            SonarRadius = stats.SonarRadius;
            SonarDetectionChance = stats.SonarDetectionChance;
            MainWeapon = stats.MainWeapon;
            SecondWeapon = stats.SecondWeapon;
            TorpedoReloadSpeed = stats.TorpedoReloadSpeed;
            SecondaryWeaponReloadSpeed = stats.SecondaryWeaponReloadSpeed;
            RepairBonus = stats.RepairBonus;
            PointCaptureSpeed = stats.PointCaptureSpeed;
            NoiseLevelReduction = stats.NoiseLevelReduction;
            WeaponNoiseLevelReduction = stats.WeaponNoiseLevelReduction;
            CollisionNoiseLevelReduction = stats.CollisionNoiseLevelReduction;
            FireResistance = stats.FireResistance;
            DepressurizationResistance = stats.DepressurizationResistance;
            TurbineMalfunctionResistance = stats.TurbineMalfunctionResistance;
            SonarSensitivity = stats.SonarSensitivity;
            TorpedoRadiusDamageBonus = stats.TorpedoRadiusDamageBonus;
            TorpedoSpeedBonus = stats.TorpedoSpeedBonus;
            FiringSectorBonus = stats.FiringSectorBonus;
            AimingSpeedScale = stats.AimingSpeedScale;
            CritChanceBonus = stats.CritChanceBonus;
            CritMultiplierBonus = stats.CritMultiplierBonus;
            MoneyBonus = stats.MoneyBonus;
            ExpBonus = stats.ExpBonus;
            TrophyBonus = stats.TrophyBonus;
        }

        /// <summary>
        /// Multiplies matching fields only, with no cross terms. Example: f.Speed 10 and s.Speed
        /// 1.2 give Speed 12, while f.Health 100 and s.Health 1 leave Health at 100, so a
        /// multiplier set of ones with a few changed fields alters only those fields.
        /// </summary>
        public static SubmarineStats operator *(SubmarineStats f, SubmarineStats s)
        {
            // Neither operand is modified, and a new object is returned each time, so the result
            // can be stored without aliasing f or s.
            return new SubmarineStats()
            {
                Health = f.Health * s.Health,
                Speed = f.Speed * s.Speed,
                VerticalSpeed = f.VerticalSpeed * s.VerticalSpeed,
                TurnSpeed = f.TurnSpeed * s.TurnSpeed,
                SonarRadius = f.SonarRadius * s.SonarRadius,
                SonarDetectionChance = f.SonarDetectionChance * s.SonarDetectionChance,
                MainWeapon = f.MainWeapon * s.MainWeapon,
                SecondWeapon = f.SecondWeapon * s.SecondWeapon,
                TorpedoReloadSpeed = f.TorpedoReloadSpeed * s.TorpedoReloadSpeed,
                SecondaryWeaponReloadSpeed = f.SecondaryWeaponReloadSpeed * s.SecondaryWeaponReloadSpeed,
                RepairBonus = f.RepairBonus * s.RepairBonus,
                PointCaptureSpeed = f.PointCaptureSpeed * s.PointCaptureSpeed,
                NoiseLevelReduction = f.NoiseLevelReduction * s.NoiseLevelReduction,
                WeaponNoiseLevelReduction = f.WeaponNoiseLevelReduction * s.WeaponNoiseLevelReduction,
                CollisionNoiseLevelReduction = f.CollisionNoiseLevelReduction * s.CollisionNoiseLevelReduction,
                FireResistance = f.FireResistance * s.FireResistance,
                DepressurizationResistance = f.DepressurizationResistance * s.DepressurizationResistance,
                TurbineMalfunctionResistance = f.TurbineMalfunctionResistance * s.TurbineMalfunctionResistance,
                SonarSensitivity = f.SonarSensitivity * s.SonarSensitivity,
                TorpedoRadiusDamageBonus = f.TorpedoRadiusDamageBonus * s.TorpedoRadiusDamageBonus,
                TorpedoSpeedBonus = f.TorpedoSpeedBonus * s.TorpedoSpeedBonus,
                FiringSectorBonus = f.FiringSectorBonus * s.FiringSectorBonus,
                AimingSpeedScale = f.AimingSpeedScale * s.AimingSpeedScale,
                CritChanceBonus = f.CritChanceBonus * s.CritChanceBonus,
                CritMultiplierBonus = f.CritMultiplierBonus * s.CritMultiplierBonus,
                MoneyBonus = f.MoneyBonus * s.MoneyBonus,
                ExpBonus = f.ExpBonus * s.ExpBonus,
                TrophyBonus = f.TrophyBonus * s.TrophyBonus,
            };
        }

        /// <summary>
        /// Subtracts s from f field by field with no clamping, so results can go negative. For
        /// example, f.Speed 1.2 minus s.Speed 1 gives about 0.2 after float rounding, and Health 50
        /// minus 80 gives -30.
        /// </summary>
        public static SubmarineStats operator -(SubmarineStats f, SubmarineStats s)
        {
            return new SubmarineStats()
            {
                Health = f.Health - s.Health,
                Speed = f.Speed - s.Speed,
                VerticalSpeed = f.VerticalSpeed - s.VerticalSpeed,
                TurnSpeed = f.TurnSpeed - s.TurnSpeed,
                SonarRadius = f.SonarRadius - s.SonarRadius,
                SonarDetectionChance = f.SonarDetectionChance - s.SonarDetectionChance,
                MainWeapon = f.MainWeapon - s.MainWeapon,
                SecondWeapon = f.SecondWeapon - s.SecondWeapon,
                TorpedoReloadSpeed = f.TorpedoReloadSpeed - s.TorpedoReloadSpeed,
                SecondaryWeaponReloadSpeed = f.SecondaryWeaponReloadSpeed - s.SecondaryWeaponReloadSpeed,
                RepairBonus = f.RepairBonus - s.RepairBonus,
                PointCaptureSpeed = f.PointCaptureSpeed - s.PointCaptureSpeed,
                NoiseLevelReduction = f.NoiseLevelReduction - s.NoiseLevelReduction,
                WeaponNoiseLevelReduction = f.WeaponNoiseLevelReduction - s.WeaponNoiseLevelReduction,
                CollisionNoiseLevelReduction = f.CollisionNoiseLevelReduction - s.CollisionNoiseLevelReduction,
                FireResistance = f.FireResistance - s.FireResistance,
                DepressurizationResistance = f.DepressurizationResistance - s.DepressurizationResistance,
                TurbineMalfunctionResistance = f.TurbineMalfunctionResistance - s.TurbineMalfunctionResistance,
                SonarSensitivity = f.SonarSensitivity - s.SonarSensitivity,
                TorpedoRadiusDamageBonus = f.TorpedoRadiusDamageBonus - s.TorpedoRadiusDamageBonus,
                TorpedoSpeedBonus = f.TorpedoSpeedBonus - s.TorpedoSpeedBonus,
                FiringSectorBonus = f.FiringSectorBonus - s.FiringSectorBonus,
                AimingSpeedScale = f.AimingSpeedScale - s.AimingSpeedScale,
                CritChanceBonus = f.CritChanceBonus - s.CritChanceBonus,
                CritMultiplierBonus = f.CritMultiplierBonus - s.CritMultiplierBonus,
                MoneyBonus = f.MoneyBonus - s.MoneyBonus,
                ExpBonus = f.ExpBonus - s.ExpBonus,
                TrophyBonus = f.TrophyBonus - s.TrophyBonus,
            };
        }

        /// <summary>
        /// Adds matching fields. Speed 0.1 plus 0.2 gives about 0.3, and adding a default instance
        /// afterwards adds 1 to every field, so a set of such sums becomes values like 1.3 that can
        /// then be used with *.
        /// </summary>
        public static SubmarineStats operator +(SubmarineStats f, SubmarineStats s)
        {
            return new SubmarineStats()
            {
                Health = f.Health + s.Health,
                Speed = f.Speed + s.Speed,
                VerticalSpeed = f.VerticalSpeed + s.VerticalSpeed,
                TurnSpeed = f.TurnSpeed + s.TurnSpeed,
                SonarRadius = f.SonarRadius + s.SonarRadius,
                SonarDetectionChance = f.SonarDetectionChance + s.SonarDetectionChance,
                MainWeapon = f.MainWeapon + s.MainWeapon,
                SecondWeapon = f.SecondWeapon + s.SecondWeapon,
                TorpedoReloadSpeed = f.TorpedoReloadSpeed + s.TorpedoReloadSpeed,
                SecondaryWeaponReloadSpeed = f.SecondaryWeaponReloadSpeed + s.SecondaryWeaponReloadSpeed,
                RepairBonus = f.RepairBonus + s.RepairBonus,
                PointCaptureSpeed = f.PointCaptureSpeed + s.PointCaptureSpeed,
                NoiseLevelReduction = f.NoiseLevelReduction + s.NoiseLevelReduction,
                WeaponNoiseLevelReduction = f.WeaponNoiseLevelReduction + s.WeaponNoiseLevelReduction,
                CollisionNoiseLevelReduction = f.CollisionNoiseLevelReduction + s.CollisionNoiseLevelReduction,
                FireResistance = f.FireResistance + s.FireResistance,
                DepressurizationResistance = f.DepressurizationResistance + s.DepressurizationResistance,
                TurbineMalfunctionResistance = f.TurbineMalfunctionResistance + s.TurbineMalfunctionResistance,
                SonarSensitivity = f.SonarSensitivity + s.SonarSensitivity,
                TorpedoRadiusDamageBonus = f.TorpedoRadiusDamageBonus + s.TorpedoRadiusDamageBonus,
                TorpedoSpeedBonus = f.TorpedoSpeedBonus + s.TorpedoSpeedBonus,
                FiringSectorBonus = f.FiringSectorBonus + s.FiringSectorBonus,
                AimingSpeedScale = f.AimingSpeedScale + s.AimingSpeedScale,
                CritChanceBonus = f.CritChanceBonus + s.CritChanceBonus,
                CritMultiplierBonus = f.CritMultiplierBonus + s.CritMultiplierBonus,
                MoneyBonus = f.MoneyBonus + s.MoneyBonus,
                ExpBonus = f.ExpBonus + s.ExpBonus,
                TrophyBonus = f.TrophyBonus + s.TrophyBonus,
            };
        }

        /// <summary>
        /// Subtracts one scalar from every field by expanding coeff into a uniform SubmarineStats
        /// and reusing the stats-minus-stats operator. For example, Speed 1.25 minus 1 gives 0.25,
        /// and every field that was 1 becomes 0. This is the only scalar overload in the class;
        /// there is no scalar + or *.
        /// </summary>
        public static SubmarineStats operator -(SubmarineStats f, float coeff)
        {
            return f - new SubmarineStats(coeff);
        }
    }

    /// <summary>
    /// Has fields only, with no constructor or methods, so a new instance has a null Id and every
    /// number at 0 until a caller or serializer sets them. Level and PriceBlueprints are ints,
    /// while the other numbers are floats.
    /// </summary>
    [Serializable]
    public class SubmarineUpgradesDef
    {
        public string Id;
        public int Level;
        public float Hull;
        public float Engine;
        public float MainWeapon;
        public float SecondWeapon;
        public float PriceSoft;
        public int PriceBlueprints;
        public float SuccessChance;
        public float FailChanceMod;
    }
}
