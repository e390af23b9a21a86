// The start: does the game's part for the mod (loads it, makes a small world and the HUD), then
// takes typed commands for each of its jobs.
using AllTerrainTreePlanting;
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

// The first argument names the game folder, the current one by default; e.g. "game" gives
// game/Mods/AllTerrainTreePlanting, the folder handed to the mod as its own and where the tests
// put its config.json.
string modDir = Path.Combine(args.Length > 0 ? args[0] : ".", "Mods", "AllTerrainTreePlanting");
var mod = new AllTerrainTreePlantingMod(new ModManifest(modDir));
mod.RegisterPrototypes(new ProtoRegistrator());
// This runs in the same order as the tests' load helper, and before HudController is constructed,
// which is when the mod adds its button to the HUD.
mod.EarlyInit(new DependencyResolver());

// A map of 20 by 20 tiles whose left half, X from 0 to 9, is fertile.
var fertile = new bool[20, 20];
for (int x = 0; x < 10; x++) for (int y = 0; y < 20; y++) fertile[x, y] = true;
// The right half is infertile, yet with the any-terrain setting on, as it is by default, plant 15
// 0 still succeeds.
var trees = new TreesManager(fertile);
var placer = new StaticEntityMassPlacer(trees);

var root = new UiRoot(new AssetsDb(), new AudioDb());
// The calendar holds one Row, so the mod's button lands inside that Row rather than in the
// calendar itself; the hud command therefore searches all descendants.
var calendar = new CalendarControlsHud(new Row(new Px(4)));
// Only the construction matters, so the object is dropped; the settings window then opens as a
// child of root, where the commands look for it.
new HudController(new UiContext(), new NotificationsHud(), new PinnedProductsHudManager(),
    new NewInstanceOf<StatusBarHud>(new StatusBarHud()),
    new NewInstanceOf<CurrentResearchDisplayHud>(new CurrentResearchDisplayHud()),
    new NewInstanceOf<CalendarControlsHud>(calendar));

Console.WriteLine("Commands: plant X Y | drag X1 Y1 X2 Y2 | hud | terrain on|off | custom on|off | spacing N | quit");
string line;
while ((line = Console.ReadLine()) != null) {
    string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    if (w.Length == 0) continue;
    if (w[0] == "quit") break;
    // The key joins the word and the count of arguments, e.g. "drag 1 2 3 4" gives "drag/4"; a
    // wrong count matches no case and reports an unknown command.
    string command = w[0] + "/" + (w.Length - 1);
    // A word that is not a number becomes int.MinValue, e.g. "plant 3 x" gives 3 and int.MinValue.
    int[] n = w.Skip(1).Select(s => int.TryParse(s, out int v) ? v : int.MinValue).ToArray();
    // Only the numeric commands are checked here; "on" and "off" also become int.MinValue, but the
    // terrain and custom case checks them instead.
    if (command is "plant/2" or "drag/4" or "spacing/1" && n.Contains(int.MinValue)) {
        Console.WriteLine("Bad number in: " + line);
        continue;
    }
    Window window = root.AllChildren.OfType<Window>().FirstOrDefault();
    switch (command) {
        case "plant/2":
            Console.WriteLine(trees.TryAddTree(new Tile2i(n[0], n[1]), out string error)
                ? "Planted at " + n[0] + " " + n[1] : "Not planted: " + error);
            break;
        case "drag/4":
            var planted = placer.Drag(new Tile2i(n[0], n[1]), new Tile2i(n[2], n[3]));
            Console.WriteLine("Planted " + planted.Count + ":" + string.Concat(planted.Select(t => " (" + t.X + " " + t.Y + ")")));
            break;
        case "hud/0":
            ButtonIcon button = all(calendar).OfType<ButtonIcon>().FirstOrDefault();
            if (button == null) Console.WriteLine("The HUD has no button of the mod.");
            else {
                button.Click();
                // The button toggles the window, so after a second click show finds no window and
                // says it is closed.
                show(root.AllChildren.OfType<Window>().FirstOrDefault());
            }
            break;
        case "terrain/1" or "custom/1" when w[1] is "on" or "off":
            if (window == null) Console.WriteLine("The settings window is closed.");
            else {
                // The toggles come in the window's order: the any-terrain one first, then custom
                // spacing.
                Toggle toggle = all(window).OfType<Toggle>().ElementAt(w[0] == "terrain" ? 0 : 1);
                if (toggle.IsOn != (w[1] == "on")) toggle.Click();
                show(window);
            }
            break;
        case "spacing/1":
            // The slider stays hidden while custom spacing is off, so custom spacing has to be
            // turned on first.
            var slider = window == null ? null : all(window).OfType<SliderWithIncrements>().First();
            if (slider == null) Console.WriteLine("The settings window is closed.");
            else if (slider.State == DisplayState.Hidden) Console.WriteLine("The spacing slider is hidden.");
            else {
                // Notifying runs the mod's handler as a player's change would; the value is
                // clamped to the slider's range first.
                slider.Value(n[0], true);
                show(window);
            }
            break;
        default:
            Console.WriteLine("Unknown command: " + line);
            break;
    }
}

static IEnumerable<UiComponent> all(UiComponent c) => c.AllChildren.SelectMany(child => all(child).Prepend(child));

static void show(Window window) {
    if (window == null) {
        Console.WriteLine("The settings window is closed.");
        return;
    }
    Console.WriteLine("Settings window open: " + window.Title);
    foreach (Row row in all(window).OfType<Row>()) {
        string caption = row.AllChildren.OfType<Label>().First().Text;
        UiComponent control = row.AllChildren.Last();
        string value = control.State == DisplayState.Hidden ? "hidden"
            : control is Toggle t ? (t.IsOn ? "on" : "off")
            : ((SliderWithIncrements)control).CurrentValue.ToString();
        Console.WriteLine("  " + caption + ": " + value);
    }
}
