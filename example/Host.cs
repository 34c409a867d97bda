// The host's part: Unity's player. It loads scene 0, runs frames of 0.05 s and plays the game
// from typed commands, printing what the screen shows after each.
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class Host
{
    /// <summary>
    /// Length of one simulated frame in seconds; every command that changes the game runs at least
    /// one frame, so its effects show in the returned screen.
    /// </summary>
    public const float Frame = 0.05f;
    public const string Help = "commands: wait S | hover N | hover off | select N | click X Y | destroy | market | buy R | sell R | camera MX MY V H | restart | quit";

    public Host(int? seed)
    {
        // Reset clears the objects, time and input left from any earlier Host, so the scene is
        // registered and loaded only after it.
        Engine.Reset();
        Engine.AddScene(0, Scene0.Build);
        // Seeding comes before LoadScene so that random calls made while the scene is built and
        // woken already use the seed.
        if (seed.HasValue) UnityEngine.Random.InitState(seed.Value);
        Engine.LoadScene(0);
        // One second is 20 frames, so Start and the first Updates have run before the first screen
        // is printed.
        Run(1);
    }

    public static void Main(string[] args)
    {
        // An optional first argument is the random seed; one that is not an integer makes
        // int.Parse throw before the game starts.
        var host = new Host(args.Length > 0 ? int.Parse(args[0]) : (int?)null);
        Console.WriteLine(host.Screen());
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            string screen = host.Do(line);
            if (screen == null) break;
            Console.WriteLine(screen);
        }
    }

    public void Run(float seconds)
    {
        // Seconds become whole frames, at least one: 1 s gives 20, 0.07 s gives 1.4, rounded to 1,
        // and 0 or a negative time still runs 1.
        int frames = Math.Max(1, (int)Math.Round(seconds / Frame));
        for (int i = 0; i < frames; i++) Engine.RunFrame(Frame);
    }

    /// <summary>
    /// With no UI in the scene the index throws IndexOutOfRangeException, which Do turns into the
    /// help text.
    /// </summary>
    static UI Ui => UnityEngine.Object.FindObjectsOfType<UI>()[0];

    /// <summary>Runs one command and returns the screen after it, or null for quit.</summary>
    public string Do(string line)
    {
        // A blank line gives an empty array, so FirstOrDefault is null and the screen is shown
        // unchanged.
        var w = line.Trim().ToLowerInvariant().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // A missing word throws IndexOutOfRangeException and a non-number FormatException; both
        // end in the help text below.
        float F(int i) => float.Parse(w[i], CultureInfo.InvariantCulture);
        int I(int i) => int.Parse(w[i], CultureInfo.InvariantCulture);
        try
        {
            switch (w.FirstOrDefault())
            {
                case null: return Screen();
                case "quit": return null;
                case "wait": Run(F(1)); break;
                case "hover" when w[1] == "off": Ui.ToggleBuildingInfoOff(); Run(Frame); break;
                case "hover": Ui.ToggleBuildingInfoOn(I(1)); Run(Frame); break;
                case "select": Game.game.SelectBuilding(I(1)); Run(Frame); break;
                case "click": Click(Game.game.map[I(1), I(2)]); break;
                case "destroy": Game.game.StartDestroying(); Run(Frame); break;
                case "market": Ui.ToggleMarket(); Run(Frame); break;
                case "buy":
                // Only the first three stock names are searched, so gold or an unknown name gives
                // -1, which Trade rejects.
                case "sell": Trade(w[0], Array.IndexOf(Scene0.Stock, w[1], 0, 3)); break;
                case "camera": Camera(F(1), F(2), F(3), F(4)); break;
                case "restart": Game.game.Restart(); Run(1); break;
                default: return Help;
            }
        }
        catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException)
        {
            return Help;
        }
        return Screen();
    }

    /// <summary>The left button over the tile's top, down for one frame, then a frame with it up.</summary>
    void Click(MapTile tile)
    {
        var box = tile.GetComponent<BoxCollider>();
        // For a plain tile the box centre is 3 up and half its height is 3, so the pointer aims at
        // the top face 6 above the tile.
        Input.mousePosition = UnityEngine.Camera.main.WorldToScreenPoint(tile.transform.position + box.center + Vector3.up * box.size.y / 2);
        // SetButton marks the button held from the next frame, so the first frame sees it pressed
        // and the second sees it released.
        Input.SetButton("Fire1", true);
        Run(Frame);
        Input.SetButton("Fire1", false);
        Run(Frame);
    }

    /// <summary>A market button: one that is not interactable does nothing.</summary>
    void Trade(string deal, int resource)
    {
        if (resource < 0) throw new ArgumentException(deal);
        // Rebuilds the button name Scene0 gives, e.g. sell iron becomes Sell iron; First throws if
        // no button has that name.
        string name = char.ToUpper(deal[0]) + deal.Substring(1) + " " + Scene0.Stock[resource];
        if (UnityEngine.Object.FindObjectsOfType<Button>().First(b => b.name == name).interactable)
        {
            if (deal == "buy") Game.game.BuyResource(resource);
            else Game.game.SellResource(resource);
        }
        Run(Frame);
    }

    /// <summary>The right button held for a second with these axes.</summary>
    void Camera(float mouseX, float mouseY, float vertical, float horizontal)
    {
        // Axes are set before the right button goes down and zeroed after it is released, so later
        // frames read zero from them.
        Input.SetAxis("Mouse X", mouseX);
        Input.SetAxis("Mouse Y", mouseY);
        Input.SetAxis("Vertical", vertical);
        Input.SetAxis("Horizontal", horizontal);
        Input.SetButton("Fire2", true);
        Run(1);
        Input.SetButton("Fire2", false);
        foreach (var axis in new[] { "Mouse X", "Mouse Y", "Vertical", "Horizontal" }) Input.SetAxis(axis, 0);
    }

    /// <summary>The visible texts, the map (north first: tile type, then what stands on it) and the camera.</summary>
    public string Screen()
    {
        var s = new StringBuilder();
        foreach (var t in UnityEngine.Object.FindObjectsOfType<Text>())
            if (t.text != "" && Visible(t.transform)) s.AppendLine(t.name + ": " + t.text);
        var game = Game.game;
        if (game.map != null)
        {
            var on = new string[game.mapSize, game.mapSize];
            // Sources give a lower-case letter and buildings, written after them, an upper-case
            // one that wins on a shared tile: a Wood source shows w, a Woodcutter W.
            foreach (var r in UnityEngine.Object.FindObjectsOfType<Source>()) on[r.parentTileCoord.x, r.parentTileCoord.y] = r.name.Substring(0, 1).ToLowerInvariant();
            foreach (var b in UnityEngine.Object.FindObjectsOfType<Building>()) on[b.parentTileCoords.x, b.parentTileCoords.y] = b.name.Substring(0, 1);
            // Rows run from the highest y down; each cell is the tile type's capital initial plus
            // its occupant or a dot, e.g. an empty sea tile is S.
            for (int y = game.mapSize - 1; y >= 0; y--)
                s.AppendLine(string.Join(" ", Enumerable.Range(0, game.mapSize).Select(x => char.ToUpper(game.map[x, y].tileType.ToString()[0]) + (on[x, y] ?? "."))));
        }
        var eye = UnityEngine.Camera.main.transform;
        s.Append("Camera at " + eye.position + " facing " + eye.forward);
        return s.ToString();
    }

    static bool Visible(Transform t)
    {
        for (; t != null; t = t.parent)
        {
            var group = t.GetComponent<CanvasGroup>();
            // Any ancestor below alpha 0.5 hides the text, such as the market popup that Scene0
            // starts at alpha 0.
            if (group != null && group.alpha < 0.5f) return false;
        }
        return true;
    }
}
