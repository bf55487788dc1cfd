/*
 * Eating action. Start pulls nearby food toward the eater with an impulse. Each physics step then
 * tries to eat every thing in the eater trigger. Without a Player singleton, non-network entities
 * eat locally; the local player instead sends an eat event with the target's ID to the server.
 * LateUpdate keeps the mouth open and ties the clip to MouthStrenght, calling Continue once
 * Progress passes 0.4. After the minimal length the mouth closes and the clip plays to its end,
 * which destroys the action.
 */
using UnityEngine;

using Assets.Code.GameLogic.Things.Actions;
using Assets.Code.Things;

public class Eat : Assets.Code.GameLogic.Things.Actions.ThingAction
{
    protected override void Start()
    {
        base.Start();
        foreach (var thing in this.Thing.Radius.thingsIn)
        {
            var f = thing as Food;
            if (f != null && f.rigidbody != null)
            {
                var dis = Vector3.Distance(f.Position, this.Thing.Position);
                // Reach grows with size: at scale 1, food within (1 + 1) × 1.5 = 3 units is
                // pulled.
                if (dis < (1f + this.Thing.Scale) * 1.5f)
                {
                    // Strength is the size part of MaxHealth times 5, divided by the distance
                    // clamped to 1..10: at scale 1 and distance 2 this gives 0.45 × 5 / 2 = 1.125,
                    // applied regardless of the food's mass.
                    f.rigidbody.AddForce((Thing._eater.transform.position - f.Position).normalized * (this.Thing.MaxHealth / Thing.HealthStat) * 5f / Mathf.Clamp(dis, 1f, 10f), ForceMode.VelocityChange);
                }
            }
        }
    }
    protected override void FixedUpdate()
    {
        base.FixedUpdate();
        if (this.Thing._eater.thingsIn.Count > 0)
        {
            bool removeNulls = false;
            foreach (var thing in this.Thing._eater.thingsIn)
            {
                if (thing == null)
                {
                    removeNulls = true;
                }
                else if (!Assets.Code.Generic.Monosingleton<Assets.Code.GameLogic.Net.Player>.Exists && !this.Thing.IsNetworkPlayer)
                {
                    this.Thing.AttepmtToEat(thing);
                }
                else if (this.Thing.IsMyPlayer)
                {
                    // The local player never eats directly; only the target's ID goes to the
                    // server.
                    Assets.Code.Generic.Monosingleton<Assets.Code.GameLogic.Net.Player>.Instance.SendToServer(new Assets.Code.GameLogic.Net.Packets.ClientEventPacket(ThingAction.Type.Eat, thing.ID));
                }
            }
            if (removeNulls)
            {
                // Destroyed things read as null and are pruned after the loop, so the list is not
                // changed while it is being enumerated.
                this.Thing._eater.thingsIn.RemoveAll(thing => thing == null);
            }
        }
    }
    protected override void LateUpdate()
    {
        base.LateUpdate();
        if (this._continue && this._lenght > this._minimalLenght)
        {
            this.Thing.OpenMouth = false;
            this.Progress += Time.deltaTime;
        }
        else if (this.Thing != null)
        {
            this.Thing.OpenMouth = true;
            this.Progress = this.Thing.MouthStrenght / 2f;
            // MouthStrenght rises at 3 per second, so Progress passes 0.4 once MouthStrenght
            // exceeds 0.8, about 0.27 s from fully closed.
            if (this.Progress > 0.4f)
            {
                this.Continue();
            }
        }
        if (this.Thing.OpenMouth)
        {
            this.Thing.MouthStrenght += Time.deltaTime * 3f;
        }
        else
        {
            // Closes at half the opening rate, and MouthStrenght is then held within 0..1.
            this.Thing.MouthStrenght -= Time.deltaTime * 1.5f;
        }
        this.Thing.MouthStrenght = Mathf.Clamp01(this.Thing.MouthStrenght);
    }
}
