/*
 * Adds a settings button to the in-game HUD through two constructor postfixes. The UiRoot postfix
 * stores the new root in HudButtonState and drops any cached settings window, so a window built
 * for an earlier root is not reused. The HudController postfix reads private container fields by
 * reflection, in the order listed in CONTAINER_FIELDS. It appends an icon button whose click
 * toggles the settings window on the stored root. HudButtonState holds the shared field names,
 * sizes and root.
 */
using System;
using System.Reflection;
using HarmonyLib;
using Mafi;
using Mafi.Unity.UiToolkit;
using Mafi.Unity.UiToolkit.Component;
using Mafi.Unity.UiToolkit.Library;
using Mafi.Unity.Ui;
using Mafi.Unity.Ui.Hud;
using Mafi.Unity.Audio;

namespace AllTerrainTreePlanting {
    /// <summary>
    /// The parameter types must match the constructor's exact signature, or Harmony cannot resolve
    /// the target.
    /// </summary>
    [HarmonyPatch(typeof(UiRoot), MethodType.Constructor,
        new Type[] {
            typeof(Mafi.Unity.AssetsDb),
            typeof(AudioDb),
        })]
    internal static class UiRootCapturePatch {
        [HarmonyPostfix]
        private static void Postfix(UiRoot __instance) {
            HudButtonState.UiRoot = __instance;
            SettingsWindowUi.Forget();
        }
    }

    [HarmonyPatch(typeof(HudController), MethodType.Constructor,
        new Type[] {
            typeof(UiContext),
            typeof(NotificationsHud),
            typeof(PinnedProductsHudManager),
            typeof(NewInstanceOf<StatusBarHud>),
            typeof(NewInstanceOf<CurrentResearchDisplayHud>),
            typeof(NewInstanceOf<CalendarControlsHud>),
        })]
    internal static class HudButtonInsertPatch {
        [HarmonyPostfix]
        private static void Postfix(HudController __instance) {
            // Any failure is logged and swallowed so the HUD constructor itself still completes.
            try {
                UiComponent container = null;
                string containerName = null;
                // The first field that exists and holds a non-null UiComponent wins, and the loop
                // ends there; later names are fallbacks.
                for (int i = 0; i < HudButtonState.CONTAINER_FIELDS.Length; i++) {
                    string candidate = HudButtonState.CONTAINER_FIELDS[i];
                    FieldInfo f = typeof(HudController).GetField(candidate,
                        BindingFlags.Instance | BindingFlags.NonPublic);
                    if (f == null) continue;
                    UiComponent value = f.GetValue(__instance) as UiComponent;
                    if (value == null) continue;

                    container = value;
                    containerName = candidate;
                    // For the calendar controls, the button goes into its first child. If that
                    // component has no children, the field's own component stays the container.
                    if (candidate == HudButtonState.DESCEND_INTO_FIRST_CHILD) {
                        foreach (UiComponent c in value.AllChildren) {
                            container = c;
                            containerName = candidate + " -> first child";
                            break;
                        }
                    }
                    break;
                }

                if (container == null) {
                    Log.Warning("AllTerrainTreePlanting: no usable HUD container found. "
                        + "Button skipped; use the mod settings menu instead.");
                    return;
                }

                var button = new ButtonIcon(
                    HudButtonState.ICON_PATH,
                    () => SettingsWindowUi.Toggle(HudButtonState.UiRoot));
                button.IconSize(new Px(HudButtonState.ICON_SIZE_PX));
                button.Width(new Px(HudButtonState.BUTTON_BOX_PX));
                button.Height(new Px(HudButtonState.BUTTON_BOX_PX));
                button.FlexGrow(0f);
                button.Padding(new Px(0));
                container.Add(button);

                Log.Info("AllTerrainTreePlanting: HUD button added to "
                    + containerName + " (now " + container.ChildrenCount + " children).");
            } catch (Exception ex) {
                Log.Error("AllTerrainTreePlanting: failed to add HUD button: " + ex);
            }
        }
    }

    internal static class HudButtonState {
        public const string ICON_PATH = "Assets/Unity/Generated/Icons/LayoutEntity/BirchTree.png";
        public const int ICON_SIZE_PX = 28;
        public const int BUTTON_BOX_PX = 34;
        public const string DESCEND_INTO_FIRST_CHILD = "m_calendarControls";
        public static readonly string[] CONTAINER_FIELDS = new[] {
            "m_calendarControls",
            "m_topBarContainer",
            "m_notificationsButtons"
        };

        /// <summary>
        /// Set by the UiRoot constructor postfix. While it is null, Toggle logs a warning and opens
        /// nothing.
        /// </summary>
        public static UiRoot UiRoot;
    }
}
