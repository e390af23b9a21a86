/*
 * Replaces TreesManager.HasEnoughSpacingToOtherTrees while custom spacing is on. The prefix skips
 * the original and reports enough spacing only if no tree lies in the square of radius Spacing − 1
 * around the position. When custom spacing is off, the original runs with its own spacing
 * argument.
 */
using HarmonyLib;
using Mafi.Core.Terrain.Trees;

namespace AllTerrainTreePlanting {
    [HarmonyPatch(typeof(TreesManager), "HasEnoughSpacingToOtherTrees")]
    internal static class TreeSpacingPatch {
        [HarmonyPrefix]
        private static bool Prefix(TreesManager __instance, Mafi.Tile2i position, ref int spacing, ref bool __result) {
            if (!ModSettingsAccess.CustomSpacingEnabled) return true;

            __result = !hasTreeWithin(__instance, position, ModSettingsAccess.Spacing - 1);
            return false;
        }

        /// <summary>
        /// Example: radius 2 at (5,5) checks the 5×5 tiles from (3,3) to (7,7), centre included.
        /// Negative coordinates are skipped.
        /// </summary>
        private static bool hasTreeWithin(TreesManager mgr, Mafi.Tile2i center, int radius) {
            if (radius < 0) radius = 0;
            int cx = center.X, cy = center.Y;
            for (int dy = -radius; dy <= radius; dy++) {
                int y = cy + dy;
                if (y < 0) continue;
                for (int dx = -radius; dx <= radius; dx++) {
                    int x = cx + dx;
                    if (x < 0) continue;
                    if (mgr.HasTree(new TreeId(new Mafi.Tile2i(x, y).AsSlim))) return true;
                }
            }
            return false;
        }
    }
}
