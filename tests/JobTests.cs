/*
 * Drives a seed-8 game through Host commands and checks its rules from the text screen each
 * command returns and from the live objects that FindObjectsOfType reports. xUnit builds a new
 * class instance per test, so the host field starts every test on a fresh game, but Game.game and
 * the engine's object lists are static and shared, and the assembly attribute below keeps tests
 * from running at once. Several tests set stock, day or positions directly before playing on.
 */
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using UnityEngine;
using UnityStandardAssets.ImageEffects;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test plays the game through example's scene and commands. Seed 8's map (north row first):
/// P. P. M. P. P. M. M. / Pw S. Pw P. S. Pw P. / Pw P. M. P. P. P. S. / Pi S. M. PT P. P. P. /
/// P. S. S. P. S. P. S. / S. M. S. P. P. P. S. / M. Pw Pi Pi Pw S. P.
/// The plain (6,0) is cut off by the sea at (5,0); the sea at (1,2) has land on neither axis.
/// </summary>
public class JobTests
{
    readonly Host host = new Host(8);
    static Game G => Game.game;
    /// <summary>
    /// Index 0 is wood, 1 iron, 2 food and 3 gold, as the assertions pair them with screen lines.
    /// </summary>
    static int Stock(int i) => G.stockedResources.resources[i].value;
    static Townfolk[] Folks(Townfolk.Occupation o) => G.folks.Where(f => f.occupation == o).ToArray();
    /// <summary>
    /// ToArray runs every command in order before the last screen is taken; Last over a Select
    /// alone may skip the earlier calls.
    /// </summary>
    string Play(params string[] commands) => commands.Select(host.Do).ToArray().Last();

    /// <summary>
    /// Keeps the map rows (P, M or S, a mark, a space), counted from the north so y is row 6 − y,
    /// and splits on single spaces: Tile(screen, 3, 3) takes the fourth row, Pi S. M. PT P. P. P.,
    /// and its fourth token, PT.
    /// </summary>
    static string Tile(string screen, int x, int y) =>
        screen.Split('\n').Where(l => Regex.IsMatch(l, @"^[PMS]\S ")).ElementAt(6 - y).Split(' ')[x].Trim();

    [Fact]
    public void NewGameHasMapTownHallSourcesVillagersAndDayOne()
    {
        string screen = host.Screen();
        Assert.Equal(new[] { 7, 7 }, new[] { G.map.GetLength(0), G.map.GetLength(1) });
        Assert.Equal("PT", Tile(screen, 3, 3));
        var sources = Object.FindObjectsOfType<Source>();
        Assert.Contains(sources, s => s.resType == Source.ResourceType.wood);
        Assert.Contains(sources, s => s.resType == Source.ResourceType.iron);
        Assert.All(sources, s => Assert.Equal(MapTile.TileType.plain, G.map[s.parentTileCoord.x, s.parentTileCoord.y].tileType));
        Assert.Equal(3, G.folks.Count);
        foreach (var line in new[] { "Wood: 100", "Iron: 100", "Food: 100", "Gold: 100", "Day: Day 1", "Population: Population 3" })
            Assert.Contains(line, screen);
        // A restart, one frame and a tower selected before the map is ready still leave the hall
        // at (3,3) a second later.
        G.Restart();
        host.Run(Host.Frame);
        G.SelectBuilding(5); // the tower is selected while the new map is made
        Assert.Equal("PT", Tile(host.Do("wait 1"), 3, 3));
    }

    [Fact]
    public void HoverShowsOnlyNonZeroCosts()
    {
        string screen = host.Do("hover 2");
        Assert.Contains("Description: A miner", screen);
        Assert.Contains("Cost wood: Wood 20", screen);
        Assert.Contains("Cost gold: Gold 10", screen);
        Assert.DoesNotContain("Cost iron", screen);
        Assert.DoesNotContain("Cost food", screen);
        Assert.DoesNotContain("Description", host.Do("hover off"));
    }

    [Fact]
    public void PlacingPaysTheCostAndEmploysAnIdleVillager()
    {
        string screen = Play("select 1", "click 4 3");
        // Building 1 is the woodcutter; it costs 15 wood and shows as PW.
        Assert.Contains("Wood: 85", screen);
        Assert.Equal("PW", Tile(screen, 4, 3));
        Assert.Same(Object.FindObjectsOfType<Building>().Single(b => b.name.StartsWith("Woodcutter")), Folks(Townfolk.Occupation.woodcutter).Single().workPlace);
        var stranded = Folks(Townfolk.Occupation.neet)[0];
        stranded.transform.position = new Vector3(-18, 10, -18); // the lone mountain (0,0), cut off from the town
        // A second woodcutter on (5,3) needs a worker while the only idle villager cannot reach
        // the town; the 30-second wait fails the test if that search never returns, and the
        // cut-off villager must still be hired.
        Assert.True(Task.Run(() => Play("click 5 3", "wait 1")).Wait(30000), "the game froze");
        Assert.Equal(Townfolk.Occupation.woodcutter, stranded.occupation);
    }

    [Fact]
    public void PlacementIsRefusedWithNothingPaid()
    {
        host.Do("select 0");
        foreach (var (x, y) in new[] { (2, 3), (1, 0), (6, 0) }) // mountain, wood on it, cut off by sea
            Assert.Contains("Wood: 100", Play($"click {x} {y}"));
        // 19 wood is too little for building 0 on the open plain (4,3), and none of it is taken.
        G.stockedResources.resources[0].value = 19;
        string screen = Play("click 4 3");
        Assert.Equal("P.", Tile(screen, 4, 3));
        Assert.Equal(19, Stock(0));
    }

    [Fact]
    public void BridgeNeedsLandOnBothSidesOfOneAxisTurnsAlongItAndJoinsTheShore()
    {
        // (1,2) has plain to the west but sea to the east, sea to the north and mountain to the
        // south; (5,0) has plain both west and east, so the bridge, costing 30 wood and 10 iron,
        // goes there, turned 90 degrees to lie along x.
        Assert.Equal("S.", Tile(Play("select 4", "click 1 2"), 1, 2));
        string screen = Play("click 5 0");
        Assert.Equal("SB", Tile(screen, 5, 0));
        Assert.Contains("Wood: 70", screen);
        Assert.Contains("Iron: 90", screen);
        var bridge = Object.FindObjectsOfType<Bridge>().Single();
        Assert.Equal(90, bridge.transform.eulerAngles.y, 1);
        // The plain (6,0), refused while cut off, now takes building 0 through the bridge.
        Assert.Equal("PH", Tile(Play("select 0", "click 6 0"), 6, 0));
    }

    [Fact]
    public void DemolishingRefundsHalfFreesTheTileAndTheWorker()
    {
        Play("select 1", "click 4 3");
        var worker = Folks(Townfolk.Occupation.woodcutter).Single();
        Assert.Contains("Destroy button: Cancel", host.Do("destroy"));
        string screen = Play("click 4 3");
        // Half the 15 wood comes back, rounded down: 85 + 7 = 92.
        Assert.Contains("Wood: 92", screen);
        Assert.Equal("P.", Tile(screen, 4, 3));
        Assert.True(G.map[4, 3].isEmpty);
        Assert.Equal(Townfolk.Occupation.neet, worker.occupation);
        Assert.Equal("PT", Tile(Play("click 3 3"), 3, 3));
        Assert.Contains("Destroy button: Destroy", host.Do("destroy"));
        // A second woodcutter goes up on (4,3); its worker is killed off the list, and demolishing
        // the building afterwards must leave one Townfolk object per listed villager.
        Play("click 4 3", "destroy");
        var dying = Folks(Townfolk.Occupation.woodcutter).Single();
        G.folks.Remove(dying);
        dying.Die(); // as the famine does
        Play("click 4 3", "wait 5");
        Assert.Equal(G.folks.Count, Object.FindObjectsOfType<Townfolk>().Length);
    }

    [Fact]
    public void MarketBuysForTheCostSellsForHalfAndRefusesWhenShortOrClosed()
    {
        Assert.Contains("Wood: 100", host.Do("buy wood"));
        string screen = host.Do("market");
        Assert.Contains("Market button: Back", screen);
        Assert.Contains("Label: Buy 10 wood", screen);
        Assert.Contains("Wood: 110", host.Do("buy wood"));
        screen = host.Do("sell iron");
        Assert.Contains("Iron: 90", screen);
        Assert.Contains("Gold: 90", screen);
        G.stockedResources.resources[3].value = 19;
        host.Do("buy iron");
        G.stockedResources.resources[0].value = 9;
        host.Do("sell wood");
        Assert.Equal(new[] { 9, 90, 19 }, new[] { Stock(0), Stock(1), Stock(3) });
        Assert.DoesNotContain("Label", Play("market", "sell iron"));
        Assert.Equal(90, Stock(1));
    }

    [Fact]
    public void WorkersCarryTenFromTheNearestSourceAndSpentSourcesVanish()
    {
        var idle = G.folks[0];
        Vector3 start = idle.transform.position;
        foreach (var s in Object.FindObjectsOfType<Source>()) s.resourceQuantity = 10;
        Play("select 1", "click 4 3");
        var worker = Folks(Townfolk.Occupation.woodcutter).Single();
        var spent = new Vector2Int(-1, -1);
        // At most 120 half-second waits, 60 seconds of play; the target tile is noted before each
        // wait because the source object is gone once spent.
        for (int i = 0; i < 120 && Stock(0) == 85; i++)
        {
            if (worker.nextSource) spent = worker.nextSource.parentTileCoord;
            host.Do("wait 0.5");
        }
        // One load of 10: 85 + 10 = 95. On the map, (5,5) is the wood tile nearest (4,3): one
        // column and two rows off, against two and two for (2,5) and three rows for (4,0).
        Assert.Equal(95, Stock(0));
        Assert.Equal(new Vector2Int(5, 5), spent);
        // Assert.Null would see a live reference; a destroyed source equals null only through
        // Object's operator.
        Assert.True(worker.nextSource == null);
        Assert.True(G.map[5, 5].isEmpty);
        Assert.NotEqual(start, idle.transform.position);
    }

    [Fact]
    public void FoodIsEatenAndTheTownGrowsUpToItsHouses()
    {
        G.stockedResources.resources[2].value = 9;
        // The figures fit one food per villager: 9 − 3 = 6, then 100 − 3 = 97, then 97 − 4 = 93
        // once a fourth villager has joined.
        host.Do("wait 0.5");
        Assert.Equal(6, Stock(2));
        Assert.Equal(3, G.folks.Count);
        G.stockedResources.resources[2].value = 100;
        host.Do("wait 5");
        Assert.Equal(97, Stock(2));
        Assert.Equal(4, G.folks.Count);
        host.Do("wait 5");
        Assert.Equal(93, Stock(2));
        Assert.Equal(4, G.folks.Count);
        Assert.Contains("Population: Population 6", Play("select 0", "click 4 3"));
    }

    [Fact]
    public void FamineStarvesOneEveryFiveSecondsAndTheLastDeathLoses()
    {
        G.stockedResources.resources[2].value = 0;
        // One villager starves within 5.1 seconds; twenty more let the last two die and bring up
        // the loss screen.
        host.Do("wait 5.1");
        Assert.Equal(2, G.folks.Count);
        string screen = host.Do("wait 20");
        Assert.Contains("Title: The town perished", screen);
        Assert.Contains("Subtitle: Too bad...", screen);
    }

    [Fact]
    public void DaysPassEveryTenSecondsUntilGameOver()
    {
        Assert.Contains("Day: Day 2", host.Do("wait 9.5"));
        G.gameOver = true;
        Assert.Contains("Day: Day 2", host.Do("wait 10"));
    }

    [Fact]
    public void WoodGrowsBackWhenThreeOrFewerRemain()
    {
        // Keeps three wood sources, freeing each removed one's tile as well as destroying its
        // object.
        foreach (var s in Object.FindObjectsOfType<Source>().Where(s => s.resType == Source.ResourceType.wood).Skip(3))
        {
            G.map[s.parentTileCoord.x, s.parentTileCoord.y].isEmpty = true;
            Object.Destroy(s.gameObject);
        }
        host.Do("wait 10");
        var woods = Object.FindObjectsOfType<Source>().Where(s => s.resType == Source.ResourceType.wood).ToArray();
        Assert.True(woods.Length > 3);
        Assert.All(woods, s => Assert.Equal(MapTile.TileType.plain, G.map[s.parentTileCoord.x, s.parentTileCoord.y].tileType));
    }

    [Fact]
    public void TowerNeedsDayTenAndTenVillagersThenWins()
    {
        while (G.folks.Count < 9) G.SpawnFolk(G.spawnPos);
        // Nine villagers on day 10 are one short for the tower (building 5), and ten on day 9 are
        // a day early; both attempts leave the tile P.
        G.day = 10;
        Assert.Equal("P.", Tile(Play("select 5", "click 4 3"), 4, 3));
        G.SpawnFolk(G.spawnPos);
        G.day = 9;
        Assert.Equal("P.", Tile(Play("click 4 3"), 4, 3));
        G.day = 10;
        string screen = Play("click 4 3");
        Assert.Equal("PT", Tile(screen, 4, 3));
        // The tower costs 60 wood; the win has not shown 4.5 seconds after placing but has by 5.5.
        Assert.Contains("Wood: 40", screen);
        Assert.DoesNotContain("prospers", host.Do("wait 4.5"));
        screen = host.Do("wait 1");
        Assert.Contains("Title: The town prospers!", screen);
        Assert.Contains("Subtitle: Congratulations!", screen);
    }

    [Fact]
    public void RestartMakesANewMapAndKeepsOneMusic()
    {
        string before = host.Screen();
        G.stockedResources.resources[0].value = 5;
        string after = host.Do("restart");
        Assert.Contains("Wood: 100", after);
        // The maps are compared from the first line starting with P; exactly one BGM object must
        // remain.
        Assert.NotEqual(before.Substring(before.IndexOf("\nP")), after.Substring(after.IndexOf("\nP")));
        Assert.Single(Object.FindObjectsOfType<BGM>());
    }

    [Fact]
    public void CameraTurnsWithinTenDegreesOfPitchAndMovesOnlyWithTheRightButton()
    {
        var rig = Object.FindObjectsOfType<CameraControl>().Single().transform;
        host.Do("camera 0 0 1 0");
        Assert.Equal(5, rig.position.z, 0);
        Play("camera 2 -5 0 0", "camera 0 0 0 0");
        // Angles read back in 0–360 and are compared to whole degrees.
        Assert.Equal(10, rig.eulerAngles.x, 0);
        Assert.Equal(200, rig.eulerAngles.y, 0);
        // With the vertical axis held but no right button, a second leaves the rig exactly where
        // it was.
        Input.SetAxis("Vertical", 1);
        Vector3 at = rig.position;
        host.Do("wait 1");
        Assert.Equal(at, rig.position);
    }

    [Fact]
    public void SunTurnsEveryFrame()
    {
        var sun = Object.FindObjectsOfType<SunMoon>().Single().transform;
        float y = sun.eulerAngles.y;
        host.Do("wait 0.05");
        // The expected turn is 2 × Host.Frame degrees, checked to three decimals.
        Assert.Equal(y + 2 * Host.Frame, sun.eulerAngles.y, 3);
    }

    [Fact]
    public void TwirlAndVortexGiveTheirMaterialAngleCentreAndRadius()
    {
        var twirl = Object.FindObjectsOfType<Twirl>().Single();
        twirl.angle = 90;
        host.Do("wait 0.05");
        // The angle arrives in radians, 90 × π/180 ≈ 1.5708, checked to four decimals; the centre
        // and radius share one vector, with a radius of 0.3 for the twirl and 0.4 for the vortex.
        Assert.Equal(90 * Mathf.Deg2Rad, twirl.material.GetFloat("_Angle"), 4);
        Assert.Equal(new Vector4(0.5f, 0.5f, 0.3f, 0.3f), twirl.material.GetVector("_CenterRadius"));
        Assert.Equal(new Vector4(0.5f, 0.5f, 0.4f, 0.4f), Object.FindObjectsOfType<Vortex>().Single().material.GetVector("_CenterRadius"));
    }
}
