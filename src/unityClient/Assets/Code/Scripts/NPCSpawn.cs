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

    protected override void OnDestroy()
    {
        if (Application.isPlaying)
            base.OnDestroy();
    }
}
