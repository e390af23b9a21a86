/*
 * Builds and toggles a small movable window holding the mod's settings. Toggle closes the cached
 * window if it is open. Otherwise it builds a fresh one and opens it on the given root, so each
 * opening shows the current config values. Every control writes straight back to ModSettingsAccess
 * on change, and the spacing slider is visible only while custom spacing is enabled. Forget,
 * called when a new UiRoot is constructed, drops the cached window.
 */
using System;
using Mafi;
using Mafi.Localization;
using Mafi.Unity.UiToolkit;
using Mafi.Unity.UiToolkit.Component;
using Mafi.Unity.UiToolkit.Library;
using Mafi.Unity.Ui.Library;

namespace AllTerrainTreePlanting {
    internal static class SettingsWindowUi {
        /// <summary>
        /// Holds the last built window; a new one replaces it on every open, so a closed window is
        /// never reopened.
        /// </summary>
        private static Window s_window;

        public static void Toggle(UiRoot root) {
            if (root == null) {
                Log.Warning("AllTerrainTreePlanting: no UiRoot, cannot open settings window.");
                return;
            }
            if (s_window != null && s_window.IsOpen) {
                s_window.Close();
                return;
            }
            s_window = build();
            s_window.Open(root);
        }

        public static void Forget() {
            s_window = null;
        }

        private static Window build() {
            var window = new Window("Plant Trees on Any Terrain".AsLoc(), false);
            window.WindowSize(new Px(460), new Px(260));
            window.MakeMovable();

            var terrainToggle = new Toggle(true);
            terrainToggle.Value(ModSettingsAccess.PlantOnAnyTerrain);
            terrainToggle.OnValueChanged(v => ModSettingsAccess.PlantOnAnyTerrain = v);

            var spacingToggle = new Toggle(true);
            spacingToggle.Value(ModSettingsAccess.CustomSpacingEnabled);

            var spacingSlider = new SliderWithIncrements();
            spacingSlider.Width(new Px(200));
            spacingSlider.Range(ModSettingsAccess.MIN_SPACING, ModSettingsAccess.MAX_SPACING, false);
            spacingSlider.Value(ModSettingsAccess.Spacing, false);
            // Writes go through the Spacing setter, which clamps the value again.
            spacingSlider.OnValueChanged(v => ModSettingsAccess.Spacing = v);
            // The initial visibility must match the stored flag, because the toggle's handler
            // below runs only on later changes.
            spacingSlider.SetState(ModSettingsAccess.CustomSpacingEnabled ? DisplayState.Active : DisplayState.Hidden);

            // Registered after the slider is created so the closure can show or hide it.
            spacingToggle.OnValueChanged(v => {
                ModSettingsAccess.CustomSpacingEnabled = v;
                spacingSlider.SetState(v ? DisplayState.Active : DisplayState.Hidden);
            });

            var column = new Column(new Px(10));
            column.Add(row("Plant trees on any terrain", terrainToggle));
            column.Add(row("Use custom tree spacing", spacingToggle));
            column.Add(row("Minimum spacing (1-15 tiles)", spacingSlider));
            column.Add(new Label("Buildings always block tree placement, regardless of these settings.".AsLoc()));

            window.AddBodySingle(column);
            return window;
        }

        private static Row row(string caption, UiComponent control) {
            var r = new Row(new Px(12));
            r.Add(new Label(caption.AsLoc()));
            r.Add(control);
            return r;
        }
    }
}
