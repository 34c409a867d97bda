using UnityEngine;

/// <summary>
/// A harvestable resource placed on a tile. Villagers remove it in chunks of 10.
/// </summary>
public class Source : MonoBehaviour
{
    /// <summary>
    /// Subtract a given quantity from the available resources
    /// </summary>
    /// <param name="q"></param>
    public void TakeResource(int q)
    {
        resourceQuantity -= q;
        // Infinite sources can go below zero and stay usable. A finite one frees its tile, rebakes
        // the navmesh and removes itself.
        if (resourceQuantity <= 0 && isFinite)
        {
            print("finished res");
            Game.game.map[parentTileCoord.x, parentTileCoord.y].isEmpty = true;
            // The object is deactivated before the navmesh rebuild so its collider is already
            // excluded from the bake.
            gameObject.SetActive(false);
            Game.game.surface.BuildNavMesh();
            Destroy(gameObject);

        }
    }
    #region variables
    public ResourceType resType;
    public int resourceQuantity;
    public bool isFinite;
    public Vector2Int parentTileCoord;
    #endregion

    /// <summary>
    /// Describes a general resource the player can obtain and use. 
    /// </summary>
    public enum ResourceType
    {
        /// <summary>
        /// Resource the woodcutter class excels at obtaining
        /// </summary>
        wood,
        iron,
        food
    }
}
