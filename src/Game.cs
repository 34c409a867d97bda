/*
 * Runs the village simulation as the one scene-wide instance that other scripts reach through the
 * static game field. Start begins map generation as a coroutine, then timed repeats drain food,
 * top up wood sources and advance the day, while Update turns clicks into building or demolition
 * and counts famine time. Building, demolition, buying, selling and villager deliveries all edit
 * the shared stockedResources array by index: 0 wood, 1 iron, 2 food, and 3 spent on purchases.
 * Each of these then fires OnStockUpdate for listeners. Villagers are kept in folks: spawning one
 * offers it to unstaffed buildings, and losing the last one ends the game.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.AI;

public class Game : MonoBehaviour
{
    #region Variables

    /// <summary>
    /// Side length of the square grid. GenerateMap centres tiles by subtracting mapSize / 2
    /// (integer division), so 7 gives offsets -3 to 3.
    /// </summary>
    public int mapSize = 7;
    /// <summary>
    /// Tiles are spaced twice this many world units apart (3 gives 6). The same doubled value lifts
    /// buildings, sources and path targets above a tile.
    /// </summary>
    public int tileSizeMultiplier = 3;
    public MapTile selectedTile;
    public Transform mapHolder;
    [HideInInspector]
    public NavMeshSurface surface;
    public LayerMask tileMask;
    public LayerMask buildingMask;
    public LayerMask folkMask;
    public Building[] buildings;
    public int selectedBuilding;
    public Resources stockedResources;
    public MapTile plain, mountain, sea;
    /// <summary>
    /// Indexed [x, y] by each tile's tileCoord and filled by GenerateMap. Until that coroutine runs
    /// it is null, so neighbour checks and path queries must wait for it.
    /// </summary>
    public MapTile[,] map;
    /// <summary>
    /// OnStockUpdate fires after every stock change, OnDayUpdate on each new day and OnFolksUpdate
    /// when a villager is added or removed.
    /// </summary>
    public System.Action OnStockUpdate, OnDayUpdate, OnFolksUpdate;
    /// <summary>
    /// Called with false when the last villager is lost and with true from Tower.Finish.
    /// </summary>
    public System.Action<bool> OnGameOver;

    /// <summary>
    /// Set in Awake so that House, MapTile and Tower can use it in their Start methods, which Unity
    /// runs after every Awake.
    /// </summary>
    public static Game game;
    public Building tower;

    #endregion

    #region methods

    private void Awake()
    {
        game = this;
        // Kept hidden so that the effect plays only when a build or demolition turns it back on.
        buildingPoof.gameObject.SetActive(false);
    }

    public void PlaySound(AudioClip sound)
    {
        // Stopping first lets a new clip cut off the one playing. The random pitch between 0.9 and
        // 1.1 varies repeated sounds.
        sfx.Stop();
        sfx.pitch = Random.Range(0.9f, 1.1f);
        sfx.clip = sound;
        sfx.Play();
    }

    private void NewDay()
    {
        if (!gameOver)
        {
            // Guarded so that the counter freezes once the game has ended, while the repeating
            // invoke keeps calling.
            day++;
            OnDayUpdate?.Invoke();
        }
    }


    void Start()
    {
        folks = new List<Townfolk>();
        // The path-testing agent stays off until GenerateMap has laid the tiles and turns it back
        // on.
        dummy.enabled = false;
        StartCoroutine(GenerateMap());
        // This runs before the navmesh is built, because GenerateMap yields one frame before
        // BuildNavMesh. Without that yield, surface would still be null there.
        surface = mapHolder.GetComponent<NavMeshSurface>();

        // Names must match the method names. ConsumeFood starts after 1 s and repeats every 5 s,
        // CheckWood after 10 s every 5 s, NewDay after 10 s every 10 s.
        InvokeRepeating("ConsumeFood", 1, 5);
        InvokeRepeating("CheckWood", 10, 5);

        InvokeRepeating("NewDay", 10, 10);
        // Villagers spawn here and carry gathered goods back here.
        spawnPos = transform.position + Vector3.up * tileSizeMultiplier * 2 + Vector3.back * .5f;//Gameplay tweak. 

        OnDayUpdate?.Invoke();
        OnFolksUpdate?.Invoke();
    }

    void Update()
    {
        if (!gameOver)
        {
            // In building mode a click places the selected building on the tile under the cursor.
            // Otherwise it tries to demolish the building there.
            if (Input.GetButtonDown("Fire1"))
            {
                if (isBuilding) { SelectTile(); }
                else Destroy();
            }
            // Time accumulates only while food is at zero or below, and the timer is cleared only
            // when a villager dies.
            if (stockedResources.resources[2].value <= 0)
            {
                famineTimer += Time.deltaTime;
            }
            // Every 5 s of accumulated famine, one random villager dies. Die reaches RemoveFolks
            // in the same call, whose second Remove finds nothing, but it still notifies and can
            // end the game.
            if (famineTimer >= 5 && folks.Count > 0)
            {
                Townfolk starvingFolk = folks[Random.Range(0, folks.Count)];
                folks.Remove(starvingFolk);
                starvingFolk.Die();
                famineTimer = 0;
            }
        }


    }

    /// <summary>
    /// Gives the job to the first villager in folks whose occupation is neet. If none is idle the
    /// building stays unstaffed until SpawnFolk offers it again.
    /// </summary>
    public void AssignFolkToJob(Building b)
    {
        foreach (var f in folks)
        {
            if (f.occupation == Townfolk.Occupation.neet)
            {
                f.workPlace = b;
                f.ChangeOccupation(b.occ);
                b.worker = f;
                break;
            }
        }
    }

    IEnumerator GenerateMap()
    {
        // Sound is muted during setup so that the tower placement and other builds make no noise.
        sfx.enabled = false;
        yield return null;

        dummy.transform.position = Vector3.up * tileSizeMultiplier * 2;
        map = new MapTile[mapSize, mapSize];

        for (int i = 0; i < mapSize; i++)
        {
            for (int j = 0; j < mapSize; j++)
            {
                // Draws r in [0, 1]. At 0.85 or above the tile is mountain (15%), from 0.25 up to
                // 0.85 it is plain (60%), and below 0.25 it is sea (25%).
                float r = Random.Range(0f, 1f);
                // For mapSize 7 and multiplier 3, i = 0 gives x = (0 - 3) * 6 = -18, and i = 6
                // gives 18.
                Vector3 pos = new Vector3(i - mapSize / 2, 0, j - mapSize / 2) * tileSizeMultiplier * 2;
                MapTile tileType;
                if (r >= 0.85f)
                {
                    tileType = mountain;
                }
                else if (r < 0.85f && r >= 0.25f)
                {
                    tileType = plain;
                }
                else
                {
                    tileType = sea;
                }

                // Forces a plain at (3, 3), where the tower is placed. With mapSize 7 this is the
                // centre.
                if (i == 3 && j == 3)
                {
                    tileType = plain;
                }

                MapTile t = Instantiate(tileType, pos, Quaternion.identity, mapHolder);
                map[i, j] = t;
                t.tileCoord = new Vector2Int(i, j);
            }
        }

        dummy.enabled = true;
        // The navmesh is built only after every tile exists, so paths cover the whole grid.
        surface.BuildNavMesh();

        /* RESOURCES SPAWNER */
        Build(tower, map[3, 3]);
        // Aims for about 6 wood sources and 3 iron sources on empty plains; see SpawnResources for
        // the exact range.
        SpawnResources(wood, MapTile.TileType.plain, 6);
        SpawnResources(iron, MapTile.TileType.plain, 3);



        // Neighbours are cached only now, because CheckSurroundingTiles reads other entries of
        // map, which must all be filled first.
        foreach (var t in map)
        {
            t.CheckSurroundingTiles();
        }




        // Spawns the starting villagers. Each spawn also offers jobs to any unstaffed buildings.
        for (int i = 0; i < population; i++)
        {
            SpawnFolk(spawnPos);
        }

        // Waiting one more frame keeps sounds from this frame's setup silent before audio is
        // turned back on.
        yield return null;
        sfx.enabled = true;


    }

    /// <summary>
    /// Places the villager within one unit of pos. It then offers every unstaffed building to an
    /// idle villager, which may be this new one or an older idle one.
    /// </summary>
    public void SpawnFolk(Vector3 pos)
    {
        Townfolk newFolk = Instantiate(folk, pos + Random.insideUnitSphere, Quaternion.identity);
        folks.Add(newFolk);
        OnFolksUpdate?.Invoke();
        var builds = FindObjectsOfType<Building>();
        foreach (Building b in builds)
        {
            if (b.worker == null)
            {
                AssignFolkToJob(b);
            }
        }
    }

    /// <summary>
    /// When the list empties, listeners get OnGameOver(false) before gameOver is set, so during
    /// that call they still read gameOver as false.
    /// </summary>
    public void RemoveFolks(Townfolk f)
    {
        folks.Remove(f);
        OnFolksUpdate?.Invoke();
        if (folks.Count <= 0)
        {
            OnGameOver?.Invoke(false);
            gameOver = true;
        }
    }


    /// <summary>
    /// With at least 10 food, spawns one villager if there are fewer than 4 plus 2 per House. For
    /// example, 2 houses give a cap of 8.
    /// </summary>
    void CheckFood()
    {
        if (stockedResources.resources[2].value >= 10)
        {
            int threshold = 4 + FindObjectsOfType<House>().Length * 2;
            if (folks.Count < threshold)
            {
                SpawnFolk(spawnPos);
            }
        }
    }

    /// <summary>
    /// Costs the resource's cost from index 3 and adds 10 units. With the default cost of 20, index
    /// 3 drops by 20. Nothing happens if there is not enough.
    /// </summary>
    public void BuyResource(int resID)
    {

        if (stockedResources.resources[3].value >= stockedResources.resources[resID].cost)
        {
            stockedResources.resources[3].value -= stockedResources.resources[resID].cost;
            stockedResources.resources[resID].value += 10;
            CheckFood();

            OnStockUpdate?.Invoke();
        }
    }
    /// <summary>
    /// Removes 10 units and pays half the cost back to index 3, using integer division, so a cost
    /// of 25 returns 12. Nothing happens with fewer than 10 units.
    /// </summary>
    public void SellResource(int resID)
    {
        if (stockedResources.resources[resID].value >= 10)
        {
            stockedResources.resources[resID].value -= 10;
            stockedResources.resources[3].value += stockedResources.resources[resID].cost / 2;
            OnStockUpdate?.Invoke();
        }


    }

    void SpawnResources(Source source, MapTile.TileType type, int quantity)
    {
        // The upper bound is re-rolled every pass, so the count fluctuates rather than being fixed
        // at quantity±2. Spawning stops once no empty tile of the type remains.
        for (int resources = 0; resources < Random.Range(quantity - 2, quantity + 2); resources++)
        {
            // The candidate list is rebuilt on each pass, because the previous pass marked its
            // chosen tile as occupied.
            List<MapTile> tiles = new List<MapTile>();
            foreach (MapTile t in map)
            {

                if (t.tileType == type && t.isEmpty)
                {
                    tiles.Add(t);
                }
            }
            // Random.Range with ints excludes the maximum, so for quantity 6 each check compares
            // against a value from 4 to 7.
            if (tiles.Count == 0) break;
            //GET RANDOM ELEMENT FROM THE LIST OF APPROPRIATE TILE TYPE
            MapTile spawnTile = tiles[Random.Range(0, tiles.Count)];
            //SPAWN ONE RANDOM 
            Source randomSource = Instantiate(source, spawnTile.transform.position + Vector3.up * tileSizeMultiplier * 2, Quaternion.identity, spawnTile.transform);
            // Lets the source mark its tile empty again when it runs out.
            randomSource.parentTileCoord = spawnTile.tileCoord;
            spawnTile.isEmpty = false;
        }
    }

    void SelectTile()
    {
        Debug.DrawRay(Camera.main.ScreenPointToRay(Input.mousePosition).origin, Camera.main.ScreenPointToRay(Input.mousePosition).direction * 500, Color.yellow, 2);
        RaycastHit hit;
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        // Only colliders on tileMask within 500 units are hit. The drawn ray above shows only in
        // the editor.
        if (Physics.Raycast(ray, out hit, 500, tileMask))
        {

            selectedTile = hit.collider.GetComponent<MapTile>();
            Build(buildings[selectedBuilding], selectedTile);
        }
    }


    /// <summary>
    /// Rebuilt on each CheckWood call. It counts every wood source found in the scene, including
    /// ones placed as buildings.
    /// </summary>
    List<Source> woods = new List<Source>();
    void CheckWood()
    {
        woods = new List<Source>();
        Source[] sources = FindObjectsOfType<Source>();
        foreach (var s in sources)
        {
            if (s.resType == Source.ResourceType.wood)
            {
                woods.Add(s);
            }
        }
        // With three or fewer wood sources left, adds more with a target of 3, which is 1 to 3 per
        // call because of the exclusive bound.
        if (woods.Count <= 3)
        {
            SpawnResources(wood, MapTile.TileType.plain, 3);
        }
    }



    /// <summary>
    /// This has no arguments, so it is a separate overload from the Object.Destroy call inside
    /// DestroyBuilding.
    /// </summary>
    public void Destroy()
    {
        Debug.DrawRay(Camera.main.ScreenPointToRay(Input.mousePosition).origin, Camera.main.ScreenPointToRay(Input.mousePosition).direction * 1000, Color.yellow, 2);
        RaycastHit hit;
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        if (Physics.Raycast(ray, out hit, 1000, buildingMask))
        {
            Building b = hit.collider.GetComponent<Building>();
            // Only buildings whose canBeDestroyed is set can be demolished.
            if (b != null && b.canBeDestroyed)
            {
                StartCoroutine(DestroyBuilding(b));
            }



        }
    }

    IEnumerator DestroyBuilding(Building b)
    {
        // Dismiss comes first so that workers subscribed to OnDismiss go back to neet before the
        // building is gone.
        b.Dismiss();
        // Turning the effect off and on again restarts it at the new position.
        buildingPoof.gameObject.SetActive(false);
        buildingPoof.transform.position = b.transform.position;
        buildingPoof.gameObject.SetActive(true);
        // Unity removes the object at the end of the frame, so b's fields are still readable
        // below. A required cost of 15 refunds 7.
        Destroy(b.gameObject);
        //REFUND 50% OF RESOURCES USED
        map[b.parentTileCoords.x, b.parentTileCoords.y].isEmpty = true;
        stockedResources.resources[2].value += b.requiredResources.resources[2].value / 2;
        stockedResources.resources[0].value += b.requiredResources.resources[0].value / 2;
        stockedResources.resources[3].value += b.requiredResources.resources[3].value / 2;
        stockedResources.resources[1].value += b.requiredResources.resources[1].value / 2;
        yield return null;
        // The navmesh is rebuilt after the yield, once the object is gone, so the freed tile
        // becomes walkable.
        surface.BuildNavMesh();
        OnStockUpdate?.Invoke();
        PlaySound(debris);
    }

    public void Restart()
    {
        // Reloads the first scene in the build list, which resets all state held by this scene's
        // objects.
        SceneManager.LoadScene(0);
    }

    /// <summary>
    /// Deducts one unit of food for each folk. Runs through InvokeRepeating every 5 seconds
    /// </summary>
    public void ConsumeFood()
    {
        // Food is clamped to the range 0 to 9999, so the famine check sees 0. For example, 3 food
        // and 5 villagers gives -2, which becomes 0.
        stockedResources.resources[2].value -= folks.Count;
        stockedResources.resources[2].value = Mathf.Clamp(stockedResources.resources[2].value, 0, 9999);
        CheckFood();
        OnStockUpdate?.Invoke();
    }

    /// <summary>
    /// Adds to the given stock entry and notifies listeners. Villagers call it for each delivery.
    /// </summary>
    public void AddResources(ref Resource r, int value)
    {
        r.value += value;
        OnStockUpdate?.Invoke();
    }


    /// <summary>
    /// Build a given building on a given tile, providing there are sufficient resources. 
    /// </summary>
    /// <param name="b"></param>
    /// <param name="t"></param>
    public void Build(Building b, MapTile t)
    {


        // The tile's type must match the building's reqTileType and the tile must be empty. Any
        // failure plays the buzz sound and changes nothing.
        if (t.tileType == b.reqTileType && t.isEmpty)
        {
            if (MeetsRequirements(b, t.tileCoord))
            {
                // The building is placed at the same height that sources and path checks use.
                Building temp = Instantiate(b, t.transform.position + Vector3.up * tileSizeMultiplier * 2, Quaternion.identity);
                t.isEmpty = false;

                stockedResources.resources[2].value -= b.requiredResources.resources[2].value;
                stockedResources.resources[0].value -= b.requiredResources.resources[0].value;
                stockedResources.resources[3].value -= b.requiredResources.resources[3].value;
                stockedResources.resources[1].value -= b.requiredResources.resources[1].value;

                temp.parentTileCoords = t.tileCoord;
                // If the building is also a Source, it gets its tile coordinate too, so running
                // out can free the tile.
                if (temp.GetComponent<Source>())
                {
                    temp.GetComponent<Source>().parentTileCoord = t.tileCoord;
                }
                // Staffing is tried at once. If no villager is idle the building waits for a later
                // SpawnFolk.
                AssignFolkToJob(temp);
                buildingPoof.gameObject.SetActive(false);
                buildingPoof.transform.position = temp.transform.position;
                buildingPoof.gameObject.SetActive(true);
                PlaySound(poof);
                OnStockUpdate?.Invoke();
            }
            else
            {
                PlaySound(buzz);
            }
        }
        else
        {
            PlaySound(buzz);
        }

    }

    /// <summary>
    /// Asks the dummy agent for a path to the point above the tile. Only a complete path counts as
    /// reachable.
    /// </summary>
    public bool CanGetThere(Vector2Int tileCoord)
    {
        NavMeshPath path = new NavMeshPath();
        dummy.CalculatePath(map[tileCoord.x, tileCoord.y].transform.position + Vector3.up * tileSizeMultiplier * 2, path);
        if (path.status == NavMeshPathStatus.PathComplete)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns TRUE if then given building meets the level of resources required and is being constructed in a place that makes sense.
    /// Example: A house must be built facing another house, this method ensures that. 
    /// </summary>
    /// <param name="building"></param>
    /// <param name="tile"></param>
    /// <returns></returns>
    private bool MeetsRequirements(Building building, Vector2Int tile)
    {
        // All four stocks must cover the building's cost before its own placement rule,
        // CheckSurroundings, is asked.
        if (
            stockedResources.resources[0].value >= building.requiredResources.resources[0].value &&
            stockedResources.resources[1].value >= building.requiredResources.resources[1].value &&
            stockedResources.resources[2].value >= building.requiredResources.resources[2].value &&
            stockedResources.resources[3].value >= building.requiredResources.resources[3].value)
        {
            if (building.CheckSurroundings(tile))
            {
                return true;
            }
            return false;
        }
        return false;
    }

    /// <summary>
    /// Switches the mode so that the next click places building number buildingID.
    /// </summary>
    public void SelectBuilding(int buildingID)
    {
        selectedBuilding = buildingID;
        isBuilding = true;
    }

    /// <summary>
    /// Flips between building mode and demolition mode.
    /// </summary>
    public void StartDestroying()
    {
        isBuilding = !isBuilding;
    }
    #endregion
    #region fields
    public bool isBuilding;
    public int population;
    public Townfolk folk;
    public NavMeshAgent dummy;
    public Vector3 spawnPos;
    public List<Townfolk> folks;
    public Source wood, iron;
    /// <summary>
    /// Seconds spent with no food since the last famine death.
    /// </summary>
    public float famineTimer;
    public int day = 0;
    public bool gameOver;
    public ParticleSystem buildingPoof;
    public AudioSource sfx;
    public AudioClip poof, buzz, debris, deposit;
    #endregion
}

/// <summary>
/// Serializable so that the stock list and each building's cost can be set in the Inspector.
/// </summary>
[System.Serializable]
public class Resources
{
    public Resource[] resources;
}

[System.Serializable]
public class Resource
{
    public string resName;
    /// <summary>
    /// Defaults give each entry 100 units and a cost of 20.
    /// </summary>
    public int value = 100;
    public int cost = 20;
}
