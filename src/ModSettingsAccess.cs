/*
 * Gives typed access to the mod's three JSON settings, keyed by the string constants below.
 * Getters read through AllTerrainTreePlantingMod.Config and return the given default when no
 * config exists yet. Setters do nothing in that case, and log a warning if the config rejects a
 * value. Spacing is clamped to 1–15 on both read and write, so callers see an in-range value even
 * if the stored one lies outside it.
 */
namespace AllTerrainTreePlanting {
    internal static class ModSettingsAccess {
        public const string KEY_TERRAIN = "plant_on_any_terrain";
        public const string KEY_CUSTOM_SPACING = "custom_tree_spacing";
        public const string KEY_SPACING = "tree_spacing";
        public const int MIN_SPACING = 1;
        public const int MAX_SPACING = 15;
        public const int DEFAULT_SPACING = 3;

        public static bool PlantOnAnyTerrain {
            get { return GetBool(KEY_TERRAIN, true); }
            set { SetValue(KEY_TERRAIN, value); }
        }

        public static bool CustomSpacingEnabled {
            get { return GetBool(KEY_CUSTOM_SPACING, false); }
            set { SetValue(KEY_CUSTOM_SPACING, value); }
        }

        public static int Spacing {
            get { return Clamp(GetInt(KEY_SPACING, DEFAULT_SPACING)); }
            set { SetValue(KEY_SPACING, Clamp(value)); }
        }

        /// <summary>
        /// Example: 0 becomes 1, 20 becomes 15, and 7 stays 7.
        /// </summary>
        public static int Clamp(int v) {
            if (v < MIN_SPACING) return MIN_SPACING;
            if (v > MAX_SPACING) return MAX_SPACING;
            return v;
        }

        private static bool GetBool(string key, bool fallback) {
            var c = AllTerrainTreePlantingMod.Config;
            return c != null ? c.GetBool(key, fallback) : fallback;
        }

        private static int GetInt(string key, int fallback) {
            var c = AllTerrainTreePlantingMod.Config;
            return c != null ? c.GetInt(key, fallback) : fallback;
        }

        private static void SetValue(string key, object value) {
            var c = AllTerrainTreePlantingMod.Config;
            if (c == null) return;
            string err;
            if (!c.TrySetValue(key, value, out err)) {
                Mafi.Log.Warning("AllTerrainTreePlanting: could not set '" + key + "': " + err);
            }
        }
    }
}
