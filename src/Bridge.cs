/*
 * Orients a bridge to span sea between two land tiles and decides whether a tile suits one. Start
 * reads parentTileCoords, which this class's CheckSurroundings never assigns, then turns the model
 * before the base Start rebuilds the nav mesh. CheckSurroundings looks only at the four map
 * neighbours' tile types.
 */
using UnityEngine;

public class Bridge : Building {
    private void Start() {
        print(parentTileCoords);
        print("n is sea?" + (Game.game.map[parentTileCoords.x, parentTileCoords.y].nt == MapTile.TileType.sea));
        print("s is sea?" + (Game.game.map[parentTileCoords.x, parentTileCoords.y].st == MapTile.TileType.sea));
        print("w is sea?" + (Game.game.map[parentTileCoords.x, parentTileCoords.y].wt == MapTile.TileType.sea));
        print("e is sea?" + (Game.game.map[parentTileCoords.x, parentTileCoords.y].et == MapTile.TileType.sea));
        //check if the parentTile is located on the same lat or long
        if (Game.game.map[parentTileCoords.x, parentTileCoords.y].nt != MapTile.TileType.sea && Game.game.map[parentTileCoords.x, parentTileCoords.y].st != MapTile.TileType.sea) {
            transform.localEulerAngles = Vector3.zero;
        } else if (Game.game.map[parentTileCoords.x, parentTileCoords.y].et != MapTile.TileType.sea && Game.game.map[parentTileCoords.x, parentTileCoords.y].wt != MapTile.TileType.sea) {
            transform.localEulerAngles = Vector3.up * 90;
        }
        // Runs after the rotation is set, so the nav mesh rebuild sees the bridge in its final
        // orientation.
        base.Start();
    }
    /// <summary>
    /// Unlike the base version, this neither stores the coordinates nor tests reachability. It is
    /// true when either opposite pair of neighbours is in bounds and both are non-sea.
    /// </summary>
    public override bool CheckSurroundings(Vector2Int parentTileCoord) {
        bool b = false;
        Vector2Int n = parentTileCoord + new Vector2Int(0, 1);
        Vector2Int s = parentTileCoord + new Vector2Int(0, -1);
        Vector2Int w = parentTileCoord + new Vector2Int(-1, 0);
        Vector2Int e = parentTileCoord + new Vector2Int(1, 0);
        print("checking surroundings for bridge");

        //check if the parentTile is located on the same latitude
        if (n.x < Game.game.mapSize && n.x >= 0 && s.x < Game.game.mapSize && s.x >= 0 && n.y < Game.game.mapSize && n.y >= 0 && s.y < Game.game.mapSize && s.y >= 0) {
            if (Game.game.map[n.x, n.y].tileType != MapTile.TileType.sea && Game.game.map[s.x, s.y].tileType != MapTile.TileType.sea) {
                b = true;
            }
        }

        //check if the parentTile is located on the same longitude
        if (w.x < Game.game.mapSize && w.x >= 0 && e.x < Game.game.mapSize && e.x >= 0 && w.y < Game.game.mapSize && w.y >= 0 && e.y < Game.game.mapSize && e.y >= 0) {
            if (Game.game.map[w.x, w.y].tileType != MapTile.TileType.sea && Game.game.map[e.x, e.y].tileType != MapTile.TileType.sea) {
                b = true;
            }
        }
        return b;
    }
}
