/*
 * Spawn point that registers itself in Map.Instance.NpcSpawns in the editor and, during play,
 * keeps instantiating its fish prefab nearby while no Player exists. Awake and OnDestroy reach
 * Thing only while playing, so Thing's setup and teardown do not run in edit mode.
 */
using System;
using System.Collections.Generic;
using Assets.Code;
using UnityEngine;
using Assets.Code.GameLogic.Net.Packets;
using Assets.Code.Maps;
using Assets.Code.Things;
using Assets.Code.GameLogic.Net;
using UnityStandardAssets.ImageEffects;
using Assets.Code.UI.Settings;
using Assets.Code.Generic;
using Assets.Code.GameLogic.UI.Settings;

[ExecuteInEditMode()]
public class NPCSpawn : Thing
{
    public LivingEntity fish;
    public float range = 1;

    protected override void Awake()
    {
        if (Application.isPlaying)
            base.Awake();
    }

    void OnDrawGizmos()
    {
        Gizmos.DrawSphere(transform.position, range);
    }

    public void OnEnable()
    {
        if (!Application.isPlaying)
        {
            if (Map.Instance != null)
            {
                if (!Map.Instance.NpcSpawns.Contains(this))
                    Map.Instance.NpcSpawns.Add(this);

                Map.Instance.NpcSpawns.Remove(null);
            }
        }
    }

    // tops the species up, one fish at a time, as rarity and the fish amount setting allow
    void FixedUpdate()
    {
        int living;
        if (!Application.isPlaying || Monosingleton<Player>.Exists || fish == null)
            return;
        LivingEntity.FishAmountList.TryGetValue(fish.name, out living);
        // The cap is (0.33 + 0.67 * FishAmount) * (100 - rarity) / 5. Rarity 50 gives 10 at
        // FishAmount 1 and 3.3 at 0, which allows up to 4 alive. A name missing from
        // FishAmountList counts as 0, and at most one fish spawns per physics step.
        if (living < (0.33f + 0.67f * Gameplay.Instance.FishAmount) * (100 - fish.rarity) / 5f)
        {
            // Spawns at a random point within range, with Home set to the spawn centre.
            var spawned = (Instantiate(fish.gameObject, transform.position + UnityEngine.Random.insideUnitSphere * range, Quaternion.identity) as GameObject).GetComponent<LivingEntity>();
            spawned.Home = transform.position;
        }
    }

    protected override void OnDestroy()
    {
        if (Application.isPlaying)
            base.OnDestroy();
    }
}
