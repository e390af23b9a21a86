/*
 * Checks the mod against the stub game through xUnit facts. The load helper builds the mod on a
 * temporary folder, optionally with a config.json, and runs RegisterPrototypes then EarlyInit; hud
 * constructs a HudController so the mod can add its button. The settings sit in the static
 * ModSettingsAccess, so every fact calls load first, and the defaults test expects a load without
 * config to bring the defaults back. The facts cover the patch count, planting on infertile
 * ground, custom spacing for single trees and for drags, the HUD button and settings window, and
 * the defaults, clamping and persistence of settings.
 */
using AllTerrainTreePlanting;
using HarmonyLib;
using Mafi;
using Mafi.Core.Mods;
using Mafi.Core.Terrain.Trees;
using Mafi.Unity;
using Mafi.Unity.Audio;
using Mafi.Unity.Ui;
using Mafi.Unity.Ui.Controllers.LayoutEntityPlacing;
using Mafi.Unity.Ui.Hud;
using Mafi.Unity.Ui.Library;
using Mafi.Unity.UiToolkit;
using Mafi.Unity.UiToolkit.Component;
using Mafi.Unity.UiToolkit.Library;
using Xunit;

// Harmony's patches and the mod's config belong to the whole process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class ModTests {
    /// <summary>
    /// Loads the mod as the game does, on a mod folder that holds the given config file.
    /// </summary>
    private static AllTerrainTreePlantingMod load(string config = null, string dir = null) {
        // Each call gets a fresh temporary folder unless dir is given; passing the same folder
        // twice lets the second load read what the first one wrote.
        dir ??= Directory.CreateTempSubdirectory().FullName;
        if (config != null) File.WriteAllText(Path.Combine(dir, DataOnlyMod.CONFIG_FILE_NAME), config);
        var mod = new AllTerrainTreePlantingMod(new ModManifest(dir));
        mod.RegisterPrototypes(new ProtoRegistrator());
        mod.EarlyInit(new DependencyResolver());
        return mod;
    }

    /// <summary>
    /// A 20 by 20 map whose left half, X below 10, is fertile.
    /// </summary>
    private static TreesManager world() {
        var fertile = new bool[20, 20];
        for (int x = 0; x < 10; x++) for (int y = 0; y < 20; y++) fertile[x, y] = true;
        return new TreesManager(fertile);
    }

    /// <summary>
    /// The HudController is dropped: the mod adds its button while it is constructed, and the
    /// returned root is where the settings window opens.
    /// </summary>
    private static UiRoot hud(CalendarControlsHud calendar, StatusBarHud statusBar) {
        var root = new UiRoot(new AssetsDb(), new AudioDb());
        new HudController(new UiContext(), new NotificationsHud(), new PinnedProductsHudManager(),
            new NewInstanceOf<StatusBarHud>(statusBar), new NewInstanceOf<CurrentResearchDisplayHud>(),
            new NewInstanceOf<CalendarControlsHud>(calendar));
        return root;
    }

    private static bool plant(TreesManager trees, int x, int y) {
        return trees.TryAddTree(new Tile2i(x, y), out _);
    }

    [Fact]
    public void EarlyInitAppliesEveryPatchOnce() {
        var mod = load();
        // Counts the prefixes and postfixes owned by the mod's Harmony id over every patched
        // method in the process; a second EarlyInit must leave the count at 5.
        int ours() => Harmony.GetAllPatchedMethods().Select(Harmony.GetPatchInfo)
            .Sum(p => p.Prefixes.Concat(p.Postfixes).Count(x => x.owner == AllTerrainTreePlantingMod.HARMONY_ID));
        Assert.Equal(5, ours());
        mod.EarlyInit(new DependencyResolver());
        Assert.Equal(5, ours());
    }

    [Fact]
    public void AnyTerrainSettingDecidesInfertileGround() {
        load();
        var trees = world();
        // The tile (15, 0) is infertile but is accepted, since the any-terrain setting is on by
        // default.
        Assert.True(plant(trees, 15, 0));
        Assert.True(plant(trees, 5, 0));
        ModSettingsAccess.PlantOnAnyTerrain = false;
        // The tiles (15, 10) and (5, 10) lie 10 tiles from every tree, so only fertility decides.
        Assert.False(trees.TryAddTree(new Tile2i(15, 10), out string error));
        Assert.Equal("infertile ground", error);
        Assert.True(plant(trees, 5, 10));
    }

    [Fact]
    public void CustomSpacingHoldsForSingleTrees() {
        load("{\"custom_tree_spacing\": true, \"tree_spacing\": 5}");
        var trees = world();
        Assert.True(plant(trees, 0, 0));
        // Spacing is the larger of the X and Y distances: (4, 0) is 4 from (0, 0), which is under
        // 5, so it is refused. With custom spacing off, the game's 2 applies: (6, 0) is 1 from (5,
        // 0), while (7, 0) is 2 away.
        Assert.False(plant(trees, 4, 0));
        Assert.True(plant(trees, 5, 0));
        ModSettingsAccess.CustomSpacingEnabled = false;
        Assert.False(plant(trees, 6, 0));
        Assert.True(plant(trees, 7, 0));
    }

    [Fact]
    public void CustomSpacingHoldsForDrags() {
        load("{\"custom_tree_spacing\": true, \"tree_spacing\": 5}");
        var placer = new StaticEntityMassPlacer(world());
        // With spacing 5 the drag steps 5 tiles: 0, 5, 10 and 15, since 20 lies past 19; X 10 and
        // 15 are infertile, but any-terrain is on.
        Assert.Equal(new[] { 0, 5, 10, 15 }, placer.Drag(new Tile2i(0, 0), new Tile2i(19, 0)).Select(t => t.X));
        ModSettingsAccess.CustomSpacingEnabled = false;
        // Without custom spacing the step is the game's 2; row 10 is far from row 0, so the
        // earlier trees do not interfere.
        Assert.Equal(new[] { 0, 2, 4, 6 }, placer.Drag(new Tile2i(0, 10), new Tile2i(6, 10)).Select(t => t.X));
    }

    [Fact]
    public void HudButtonOpensAndClosesTheSettingsWindow() {
        load();
        var speedControls = new Row(new Px(4));
        UiRoot root = hud(new CalendarControlsHud(speedControls), new StatusBarHud());
        var button = Assert.IsType<ButtonIcon>(Assert.Single(speedControls.AllChildren));
        button.Click();
        Assert.Equal("Plant Trees on Any Terrain", Assert.IsType<Window>(Assert.Single(root.AllChildren)).Title);
        button.Click();
        Assert.Empty(root.AllChildren);
    }

    [Fact]
    public void HudButtonFallsBackThroughTheContainers() {
        load();
        var statusBar = new StatusBarHud();
        // With no calendar, the button falls back to the status bar; an empty calendar takes it as
        // a direct child.
        hud(null, statusBar);
        Assert.IsType<ButtonIcon>(Assert.Single(statusBar.AllChildren));
        var calendar = new CalendarControlsHud();
        hud(calendar, new StatusBarHud());
        Assert.IsType<ButtonIcon>(Assert.Single(calendar.AllChildren));
    }

    [Fact]
    public void SettingsWindowWritesTheSettings() {
        load();
        var calendar = new CalendarControlsHud();
        UiRoot root = hud(calendar, new StatusBarHud());
        ((ButtonIcon)calendar.AllChildren.Single()).Click();
        var window = (Window)root.AllChildren.Single();
        // The controls are the last child of each Row in the window's body: the any-terrain
        // toggle, the custom spacing toggle, then the spacing slider.
        var rows = window.AllChildren.Single().AllChildren.OfType<Row>().Select(r => r.AllChildren.Last()).ToArray();
        var slider = (SliderWithIncrements)rows[2];
        Assert.Equal(DisplayState.Hidden, slider.State);
        ((Toggle)rows[0]).Click();
        Assert.False(ModSettingsAccess.PlantOnAnyTerrain);
        ((Toggle)rows[1]).Click();
        Assert.True(ModSettingsAccess.CustomSpacingEnabled);
        Assert.Equal(DisplayState.Active, slider.State);
        slider.Value(7, true);
        Assert.Equal(7, ModSettingsAccess.Spacing);
        ((Toggle)rows[1]).Click();
        Assert.Equal(DisplayState.Hidden, slider.State);
    }

    [Fact]
    public void SettingsHaveDefaultsClampAndLastAcrossRestarts() {
        load();
        Assert.True(ModSettingsAccess.PlantOnAnyTerrain);
        Assert.False(ModSettingsAccess.CustomSpacingEnabled);
        Assert.Equal(ModSettingsAccess.DEFAULT_SPACING, ModSettingsAccess.Spacing);
        // Spacing is clamped to 1 through 15: 0 gives 1 and 40 gives 15.
        load("{\"tree_spacing\": 0}");
        Assert.Equal(1, ModSettingsAccess.Spacing);
        load("{\"tree_spacing\": 40}");
        Assert.Equal(15, ModSettingsAccess.Spacing);

        string dir = Directory.CreateTempSubdirectory().FullName;
        // Setting the properties saves them in the folder's config, so the next load on the same
        // folder reads them back.
        load(dir: dir);
        ModSettingsAccess.PlantOnAnyTerrain = false;
        ModSettingsAccess.CustomSpacingEnabled = true;
        ModSettingsAccess.Spacing = 9;
        load(dir: dir);
        Assert.False(ModSettingsAccess.PlantOnAnyTerrain);
        Assert.True(ModSettingsAccess.CustomSpacingEnabled);
        Assert.Equal(9, ModSettingsAccess.Spacing);
    }
}
