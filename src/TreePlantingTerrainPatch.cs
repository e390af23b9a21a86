/*
 * While PlantOnAnyTerrain is on, turns a false fertility result into true; a true result is never
 * changed.
 */
using HarmonyLib;
using Mafi.Core.Terrain.Trees;

namespace AllTerrainTreePlanting {
    [HarmonyPatch(typeof(TreesManager), "IsGroundFertileAtPosition")]
    internal static class TreePlantingTerrainPatch {
        [HarmonyPostfix]
        private static void Postfix(ref bool __result) {
            if (__result) return;
            if (!ModSettingsAccess.PlantOnAnyTerrain) return;

            __result = true;
        }
    }
}
