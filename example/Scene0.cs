// The host's part: scene 0 as the Unity scene file would hold it, built in code. Meshes, clips
// and shaders are blank placeholders.
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

public static class Scene0
{
    /// <summary>
    /// Layers for tiles, buildings and villagers; each mask below has one bit per layer, e.g. tiles
    /// give 1 &lt;&lt; 8 = 256.
    /// </summary>
    public const int TileLayer = 8, BuildingLayer = 9, FolkLayer = 10;
    public static readonly string[] Stock = { "wood", "iron", "food", "gold" };

    public static void Build()
    {
        var game = Make("Game").AddComponent<Game>();
        game.mapSize = 7;
        game.tileSizeMultiplier = 3;
        game.population = 3;
        // One Resource per Stock name, in the order wood, iron, food, gold, with values left at
        // their defaults.
        game.stockedResources = new Resources { resources = Stock.Select(n => new Resource { resName = n }).ToArray() };
        game.tileMask = 1 << TileLayer;
        game.buildingMask = 1 << BuildingLayer;
        game.folkMask = 1 << FolkLayer;
        game.dummy = Make("Dummy", game.transform).AddComponent<NavMeshAgent>();
        game.buildingPoof = Make("Building Poof", game.transform).AddComponent<ParticleSystem>();
        game.sfx = game.gameObject.AddComponent<AudioSource>();
        game.poof = Clip("poof");
        game.buzz = Clip("buzz");
        game.debris = Clip("debris");
        game.deposit = Clip("deposit");

        var map = Make("Map");
        // With All, the surface's bake takes every collider in the scene, not only those under
        // Map.
        map.AddComponent<NavMeshSurface>().collectObjects = CollectObjects.All;
        game.mapHolder = map.transform;

        var prefabs = Make("Prefabs").transform;
        // The templates sit under an inactive root, so they are never woken or started;
        // Engine.Clone copies each object's own active flag, which is on for every template, so
        // clones are live once parented under an active object.
        prefabs.gameObject.SetActive(false);
        // Each tile box is 6 by 6 and as tall as its top, so it stands on the object's origin:
        // plain tops at 6, mountain at 10, sea at 5.
        game.plain = MakeTile(prefabs, "Plain", MapTile.TileType.plain, 6);
        game.mountain = MakeTile(prefabs, "Mountain", MapTile.TileType.mountain, 10);
        game.sea = MakeTile(prefabs, "Sea", MapTile.TileType.sea, 5);
        // Wood and iron are finite sources of 30 and 50, each given a 1 by 1 by 1 box by
        // MakeSource.
        game.wood = MakeSource(Make("Wood", prefabs), Source.ResourceType.wood, 30, true);
        game.iron = MakeSource(Make("Iron", prefabs), Source.ResourceType.iron, 50, true);
        var farm = MakeBuilding<Building>(prefabs, "Farm", "Grows food for the farmer to bring home.", Townfolk.Occupation.farmer, 20, 10, 0, 0);
        // The farm's Source shares the building's object, which already has its 4 by 4 by 3 box,
        // so MakeSource adds none; its food is not finite.
        MakeSource(farm.gameObject, Source.ResourceType.food, 1000, false);
        var bridge = MakeBuilding<Bridge>(prefabs, "Bridge", "Spans the sea between two shores.", Townfolk.Occupation.neet, 30, 10, 0, 0);
        // The bridge alone needs sea; every other building here keeps the plain requirement set in
        // MakeBuilding.
        bridge.reqTileType = MapTile.TileType.sea;
        var deck = bridge.GetComponent<BoxCollider>();
        // The deck replaces the default box: 6 by 6 like a tile, 0.5 thick and centred 0.25 down,
        // so its top is at the bridge object's own height.
        deck.size = new Vector3(6, 0.5f, 6);
        deck.center = new Vector3(0, -0.25f, 0);
        // Costs are given in Stock order, so the Mine costs 20 wood and 10 gold, and the Tower 60
        // wood, 40 iron and 40 gold.
        game.buildings = new[]
        {
            MakeBuilding<House>(prefabs, "House", "A home that brings two villagers.", Townfolk.Occupation.neet, 20, 0, 0, 0),
            MakeBuilding<Building>(prefabs, "Woodcutter", "A woodcutter fells the nearest trees.", Townfolk.Occupation.woodcutter, 15, 0, 0, 0),
            MakeBuilding<Building>(prefabs, "Mine", "A miner digs iron from the nearest vein.", Townfolk.Occupation.miner, 20, 0, 0, 10),
            farm,
            bridge,
            MakeBuilding<Tower>(prefabs, "Tower", "The tower that makes the town prosper.", Townfolk.Occupation.neet, 60, 40, 0, 40),
        };
        // The town hall is kept out of the buildings array, costs nothing and cannot be destroyed.
        game.tower = MakeBuilding<Building>(prefabs, "Town Hall", "The heart of the town.", Townfolk.Occupation.neet, 0, 0, 0, 0);
        game.tower.canBeDestroyed = false;
        game.folk = Villager(prefabs);

        var canvas = Make("Canvas");
        var ui = canvas.AddComponent<UI>();
        canvas.AddComponent<Animator>();
        ui.wood = MakeText(canvas, "Wood");
        ui.iron = MakeText(canvas, "Iron");
        ui.food = MakeText(canvas, "Food");
        ui.gold = MakeText(canvas, "Gold");
        ui.dayText = MakeText(canvas, "Day");
        ui.popText = MakeText(canvas, "Population");
        ui.title = MakeText(canvas, "Title");
        ui.subtitle = MakeText(canvas, "Subtitle");
        ui.destroyButtonText = MakeText(canvas, "Destroy button");
        // Only the market button's text starts non-empty; Host.Screen leaves out texts that are
        // still empty.
        ui.marketButtonText = MakeText(canvas, "Market button", "Market");
        var info = Make("Building Info", canvas.transform);
        ui.buildingInfoPopup = info.AddComponent<CanvasGroup>();
        ui.description = MakeText(info, "Description");
        ui.reqWood = MakeText(info, "Cost wood");
        ui.reqIron = MakeText(info, "Cost iron");
        ui.reqFood = MakeText(info, "Cost food");
        ui.reqGold = MakeText(info, "Cost gold");
        var market = Make("Market", canvas.transform);
        ui.marketPopup = market.AddComponent<CanvasGroup>();
        // Alpha 0 keeps the market's texts out of Host.Screen until the popup's alpha reaches 0.5
        // or more.
        ui.marketPopup.alpha = 0;
        // Six buttons, Buy and Sell for wood, iron and food only; Host.Trade finds them by these
        // names, e.g. Buy wood, and all start not interactable.
        foreach (var deal in new[] { "Buy", "Sell" })
            foreach (var res in Stock.Take(3))
            {
                var button = Make(deal + " " + res, market.transform);
                button.AddComponent<Button>().interactable = false;
                MakeText(button, "Label", deal + " 10 " + res);
            }

        var rig = Make("Camera Rig");
        rig.AddComponent<CameraControl>();
        var eye = Make("Main Camera", rig.transform);
        // The camera is 50 above the rig, pitched 90 degrees so it looks straight down.
        eye.transform.localPosition = new Vector3(0, 50, 0);
        eye.transform.localEulerAngles = new Vector3(90, 0, 0);
        eye.AddComponent<Camera>().orthographicSize = 25;
        eye.AddComponent<Twirl>().shader = new Shader { name = "Twirl" };
        eye.AddComponent<Vortex>().shader = new Shader { name = "Vortex" };

        Make("Sun").AddComponent<SunMoon>();
        var music = Make("Music");
        music.AddComponent<BGM>();
        var player = music.AddComponent<AudioSource>();
        player.clip = Clip("music");
        player.loop = true;
        // The music starts looping as soon as the scene is built.
        player.Play();
    }

    /// <summary>
    /// SetParent with false keeps the new local position and rotation; a null parent leaves the
    /// object at the root.
    /// </summary>
    static GameObject Make(string name, Transform parent = null, int layer = 0)
    {
        var go = new GameObject(name) { layer = layer };
        go.transform.SetParent(parent, false);
        return go;
    }

    /// <summary>
    /// A child made this way takes its parent's layer, so the villager's Body and Tool are on
    /// FolkLayer and each button label shares its button's layer.
    /// </summary>
    static GameObject Make(string name, GameObject parent) => Make(name, parent.transform, parent.layer);

    static AudioClip Clip(string name) => new AudioClip { name = name };

    static Mesh MakeMesh(string name) => new Mesh { name = name };

    /// <summary>A box standing with its top at the given height above the object.</summary>
    static void Box(GameObject go, Vector3 size, float top)
    {
        var box = go.AddComponent<BoxCollider>();
        box.size = size;
        // Centring the box half its height below top puts its top face at top: a 6-high tile with
        // top 6 has centre 3 and spans 0 to 6.
        box.center = new Vector3(0, top - size.y / 2, 0);
    }

    static MapTile MakeTile(Transform prefabs, string name, MapTile.TileType type, float top)
    {
        var tile = Make(name, prefabs, TileLayer).AddComponent<MapTile>();
        tile.tileType = type;
        Box(tile.gameObject, new Vector3(6, top, 6), top);
        return tile;
    }

    static Source MakeSource(GameObject go, Source.ResourceType type, int quantity, bool finite)
    {
        var source = go.AddComponent<Source>();
        source.resType = type;
        source.resourceQuantity = quantity;
        source.isFinite = finite;
        // The small box is added only when the object has none, so a Source on a building keeps
        // the building's box.
        if (go.GetComponent<BoxCollider>() == null) Box(go, new Vector3(1, 1, 1), 1);
        return source;
    }

    static T MakeBuilding<T>(Transform prefabs, string name, string description, Townfolk.Occupation occ, params int[] cost) where T : Building
    {
        var building = Make(name, prefabs, BuildingLayer).AddComponent<T>();
        building.description = description;
        building.occ = occ;
        building.reqTileType = MapTile.TileType.plain;
        // The i-th cost goes to the i-th Stock name; every call here passes four, e.g. House 20,
        // 0, 0, 0 is 20 wood and nothing else.
        building.requiredResources = new Resources { resources = cost.Select((c, i) => new Resource { resName = Stock[i], value = c }).ToArray() };
        // Buildings are 4 by 4 boxes 3 high, smaller than the 6 by 6 tiles.
        Box(building.gameObject, new Vector3(4, 3, 4), 3);
        return building;
    }

    static Townfolk Villager(Transform prefabs)
    {
        var go = Make("Villager", prefabs, FolkLayer);
        var folk = go.AddComponent<Townfolk>();
        folk.agent = go.AddComponent<NavMeshAgent>();
        folk.anim = go.AddComponent<Animator>();
        folk.sfxSource = go.AddComponent<AudioSource>();
        folk.tileMask = 1 << TileLayer;
        // A 1 by 1 box 2 high, standing on the villager's origin.
        Box(go, new Vector3(1, 2, 1), 2);
        folk.body = Make("Body", go).AddComponent<SkinnedMeshRenderer>();
        folk.tool = Make("Tool", go).AddComponent<MeshFilter>();
        folk.villager = MakeMesh("villager");
        folk.woodcutter = MakeMesh("woodcutter");
        folk.miner = MakeMesh("miner");
        folk.farmer = MakeMesh("farmer");
        folk.axe = MakeMesh("axe");
        folk.pickaxe = MakeMesh("pickaxe");
        folk.hoe = MakeMesh("hoe");
        folk.workSFX = new[] { Clip("idle"), Clip("chop"), Clip("dig"), Clip("hoe") };
        folk.bodyFall = Clip("body fall");
        folk.puff = Make("Puff", prefabs).AddComponent<ParticleSystem>();
        return folk;
    }

    static Text MakeText(GameObject parent, string name, string text = "")
    {
        var t = Make(name, parent).AddComponent<Text>();
        t.text = text;
        return t;
    }
}
