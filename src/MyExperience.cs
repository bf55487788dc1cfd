/*
 * Fills a bar each frame with the entity's Experience relative to Scale / 4 / HealthStat. With
 * Scale 2 and HealthStat 1 that limit is 0.5, so Experience 0.25 fills half the width captured at
 * Start.
 */
using Assets.Code;
using UnityEngine;

public class MyExperience : MonoBehaviour
{
    public tk2dTiledSprite tiled;
    private Vector2 maxTile;
    public static MyExperience Instance;

    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        maxTile = tiled.dimensions;
    }

    private void Update()
    {
        if (PlayerController.Instance != null)
        {
            var entity = PlayerController.Instance.CurrentLivingEntity;
            if (entity != null)
            {
                tiled.dimensions = new Vector2(entity.Experience / ((entity.Scale / 4f) / entity.HealthStat) * maxTile.x, maxTile.y);
            }
        }
    }
}
