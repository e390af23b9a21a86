/*
 * Overrides the spacing used when trees are placed by dragging. TargetMethod looks up the nested
 * DragPlacementHelper type of StaticEntityMassPlacer, caches its two private spacing fields and
 * targets startDrag. After startDrag runs with custom spacing on, the postfix zeroes the minimum
 * and sets the offset to the chosen spacing minus one.
 */
using System;
using System.Reflection;
using HarmonyLib;
using Mafi;
using Mafi.Unity.Ui.Controllers.LayoutEntityPlacing;

namespace AllTerrainTreePlanting {
    [HarmonyPatch]
    internal static class TreeDragSpacingPatch {
        private const string HELPER_TYPE = "DragPlacementHelper";
        private const string FIELD_MIN = "m_minSpacingOffset";
        private const string FIELD_OFFSET = "m_spacingOffset";

        private static FieldInfo s_fieldMin;
        private static FieldInfo s_fieldOffset;
        private static MethodBase TargetMethod() {
            Type helper = AccessTools.Inner(typeof(StaticEntityMassPlacer), HELPER_TYPE);
            if (helper == null) {
                Log.Warning("AllTerrainTreePlanting: DragPlacementHelper not found, drag spacing will stay at the game default.");
                return null;
            }
            s_fieldMin = AccessTools.Field(helper, FIELD_MIN);
            s_fieldOffset = AccessTools.Field(helper, FIELD_OFFSET);
            return AccessTools.Method(helper, "startDrag");
        }

        [HarmonyPostfix]
        private static void Postfix(object __instance) {
            try {
                // The fields stay null if the helper type was not found or lacks them.
                if (s_fieldMin == null || s_fieldOffset == null) return;
                if (!ModSettingsAccess.CustomSpacingEnabled) return;
                int computedMin = (int)s_fieldMin.GetValue(__instance);
                // Drags whose computed minimum is zero or less are left as the game set them.
                if (computedMin <= 0) return;
                int spacing = ModSettingsAccess.Spacing;
                s_fieldMin.SetValue(__instance, 0);
                // Example: spacing 3 gives offset 2, the same radius TreeSpacingPatch checks for
                // that setting.
                s_fieldOffset.SetValue(__instance, spacing - 1);
            } catch (Exception ex) {
                Log.Error("AllTerrainTreePlanting: drag spacing patch failed: " + ex);
            }
        }
    }
}
