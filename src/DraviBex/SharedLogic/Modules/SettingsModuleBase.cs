using System;
using System.Collections.Generic;
using System.Globalization;
using DraviBex.SharedLogic.Defs;
using DraviBex.SharedLogicBase;
using UnityDI;

namespace DraviBex.SharedLogic.Modules
{
    /// <summary>
    /// Reads the Settings page by key.
    /// </summary>
    public class SettingsModuleBase : SharedLogicModule<EmptyState>
    {
        [Dependency]
        private Dictionary<string, SettingDef> _settingDefsDict;

        /// <summary>
        /// The setting's value converted to T; a missing key throws when final, else gives the
        /// default.
        /// </summary>
        public T GetValue<T>(string key, T defaultValue, bool final)
        {
            SettingDef def;
            if (!_settingDefsDict.TryGetValue(key, out def))
            {
                if (final)
                {
                    throw new Exception("Setting " + key + " is missing");
                }

                return defaultValue;
            }

            if (typeof(T) == typeof(TimeSpan))
            {
                return (T)(object)TimeSpan.Parse(def.Value, CultureInfo.InvariantCulture);
            }

            return (T)Convert.ChangeType(def.Value, typeof(T), CultureInfo.InvariantCulture);
        }

        public T GetValue<T>(string key, T defaultValue)
        {
            return GetValue(key, defaultValue, false);
        }
    }
}
