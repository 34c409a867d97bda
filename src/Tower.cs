/*
 * Adds a final building whose placement needs extra conditions. Once placed, it sends every
 * villager toward it and, five seconds later, ends the game as a win.
 */
using UnityEngine;

public class Tower : Building
{
    public override bool CheckSurroundings(Vector2Int parentTileCoord)
    {
        // Stores the coordinate before the checks, so it is set even when placement is refused.
        parentTileCoords = parentTileCoord;
        // Requires a reachable tile, at least 10 living villagers and day 10 or later.
        return Game.game.CanGetThere(parentTileCoord) && Game.game.folks.Count >= 10 && Game.game.day >= 10;

    }

    protected override void Start()
    {
        base.Start();
        // Invoked by name. Finish checks gameOver, so a loss that happens first is not turned into
        // a win.
        Invoke("Finish", 5);
        foreach (var f in FindObjectsOfType<Townfolk>())
        {
            f.StopAllCoroutines();
            // Each villager's current loop is stopped and replaced by a walk to a random point 5
            // units from the tower.
            f.StartCoroutine(f.MoveToDest(transform.position + Random.onUnitSphere * 5));
        }
    }

    void Finish()
    {
        if (!Game.game.gameOver)
        {
            Game.game.gameOver = true;
            Game.game.OnGameOver?.Invoke(true);
        }
    }
}
