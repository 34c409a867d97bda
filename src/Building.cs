/*
 * Base component for placeable structures: it holds cost, placement and worker data, raises
 * OnDismiss on request, rebuilds the nav mesh on start and by default accepts reachable tiles.
 */
using UnityEngine;

public class Building : MonoBehaviour {
    public Resources requiredResources;
    [TextArea(2, 4)]
    public string description;
    public Townfolk.Occupation occ;
    public MapTile.TileType reqTileType;
    public Vector2Int parentTileCoords;
    public bool canBeDestroyed = true;
    public Townfolk worker;
    bool scaleUp;
    public event System.Action OnDismiss;
    public void Dismiss() {
        if (OnDismiss != null) {
            OnDismiss();
        }
    }
    protected virtual void Start() {
        Game.game.surface.BuildNavMesh();
    }
    public virtual bool CheckSurroundings(Vector2Int parentTileCoord) {
        // Stored before the reachability test, so the coordinates are kept even when placement is
        // rejected.
        parentTileCoords = parentTileCoord;
        return Game.game.CanGetThere(parentTileCoord);
    }
}
