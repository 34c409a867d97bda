/*
 * Holds one grid cell's type, its coordinate and an emptiness flag that Game and Source switch as
 * things are placed or removed. CheckSurroundingTiles caches the four neighbours' coordinates and
 * types from Game.game.map. Each neighbour coordinate is clamped to the grid, so a tile on the
 * edge reports itself as its neighbour on that side.
 */
using UnityEngine;

public class MapTile : MonoBehaviour
{
    #region fields
    public TileType tileType;
    public Vector2Int tileCoord;
    public TileType nt, st, et, wt;
    public Vector2Int n, s, w, e;
    #endregion
    #region variables
    public bool isEmpty = true;
    #endregion
    #region methods


    private void Start()
    {
        // The tile at (3, 3) asks Game to place the tower on itself.
        if (tileCoord.x == 3 && tileCoord.y == 3)
        {
            Game.game.Build(Game.game.tower, this);
        }
    }

    public void CheckSurroundingTiles()
    {


        n = tileCoord + new Vector2Int(0, 1);
        s = tileCoord + new Vector2Int(0, -1);
        e = tileCoord + new Vector2Int(1, 0);
        w = tileCoord + new Vector2Int(-1, 0);

        // For mapSize 7, a tile at x = 6 gets an east neighbour at x = 7, which is clamped back to
        // 6.
        n.x = Mathf.Clamp(n.x, 0, Game.game.mapSize - 1);
        n.y = Mathf.Clamp(n.y, 0, Game.game.mapSize - 1);

        s.x = Mathf.Clamp(s.x, 0, Game.game.mapSize - 1);
        s.y = Mathf.Clamp(s.y, 0, Game.game.mapSize - 1);

        e.x = Mathf.Clamp(e.x, 0, Game.game.mapSize - 1);
        e.y = Mathf.Clamp(e.y, 0, Game.game.mapSize - 1);

        w.x = Mathf.Clamp(w.x, 0, Game.game.mapSize - 1);
        w.y = Mathf.Clamp(w.y, 0, Game.game.mapSize - 1);


        nt = Game.game.map[n.x, n.y].tileType;
        st = Game.game.map[s.x, s.y].tileType;
        wt = Game.game.map[w.x, w.y].tileType;
        et = Game.game.map[e.x, e.y].tileType;


    }

    #endregion
    public enum TileType
    {
        plain, mountain, sea
    }
}
