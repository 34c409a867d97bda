/*
 * Spawns two villagers just behind the house when placed, instead of running Building's Start.
 */
using UnityEngine;

public class House : Building
{
    protected override void Start()
    {
        for (int i = 0; i < 2; i++)
        {
            Game.game.SpawnFolk(transform.position + Vector3.back);
        }
    }
}
