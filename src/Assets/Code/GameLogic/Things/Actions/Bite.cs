/*
 * Bite action on a living thing. While the mouth is open, mouth strength builds up and drives
 * Progress. Once the action has run for half its minimal length, every thing inside the eater is
 * hit in that tick: directly in a standalone game, or by sending a ClientEventPacket when this is
 * the local player in a networked game. After a hit the mouth closes, the length drops to half the
 * minimum, strength falls to zero and Progress stays at 0.7.
 */
using Assets.Code.GameLogic.Net;
using Assets.Code.GameLogic.Net.Packets;
using Assets.Code.Generic;
using LLNS;
using UnityEngine;

namespace Assets.Code.GameLogic.Things.Actions
{
    public class Bite : ThingAction
    {
        /// <summary>
        /// Set on the first hit and never cleared in this class, so hits land in only one tick per
        /// Bite instance.
        /// </summary>
        bool Damaged;
        protected override void FixedUpdate()
        {

            base.FixedUpdate();

            if (_continue && !Damaged)
            {
                // For example, with a minimal length of 0.4, hits can land once the length reaches
                // 0.2.
                if (_lenght >= (_minimalLenght / 2))
                {
                    if (this.Thing._eater.thingsIn.Count > 0)
                    {
                        bool removeNulls = false;
                        foreach (var item in this.Thing._eater.thingsIn)
                        {
                            if (item == null)
                            {
                                removeNulls = true;
                                continue;
                            }
							// In a networked game the client only reports its own player's bite
							// and applies no damage. Without networking, damage is applied
							// directly.
							if (Monosingleton<Player>.Exists ||  this.Thing.IsNetworkPlayer)
							{
								if (this.Thing.IsMyPlayer)
								{
									Monosingleton<Player>.Instance.SendToServer(new ClientEventPacket(ThingAction.Type.Bite, item.ID));
								}
							}
							else
							{
								this.Thing.AttepmtToDamage(item);
							}

                            // Set on the network path too, so the bite closes locally without
                            // waiting for a reply.
                            Damaged = true;
                        }
                        // Nulls are removed after the loop because removing them during foreach
                        // would break the enumeration.
                        if (removeNulls)
                            this.Thing._eater.thingsIn.RemoveAll((thing) => thing == null);
                    }

                    if (Damaged)
                    {
                        this.Thing.OpenMouth = false;
                        _lenght = _minimalLenght / 2f;
                        this.Thing.MouthStrenght = 0;
                    }
                }
            }
        }

        protected override void LateUpdate()
        {
            base.LateUpdate();

            if (_continue)
            {
                // Past the minimal length the mouth closes and Progress advances by 5 per second.
                if (_lenght > _minimalLenght)
                {
                    this.Thing.OpenMouth = false;
                    Progress += Time.deltaTime * 5;
                }
                else
                {
                    if (Damaged)
                        Progress = 0.7f;
                    else
                    {
                        this.Thing.OpenMouth = true;
                        Progress = (this.Thing.MouthStrenght / 2);
                    }
                }
            }
            else if (Damaged)
            {
                Progress = 0.7f;
            }
            else
            {
                this.Thing.OpenMouth = true;
                Progress = (this.Thing.MouthStrenght / 2);
            }

            if (this.Thing.OpenMouth && !Damaged)
            {
                // Strength rises by 2 per second while the mouth is open and falls by 7 per second
                // otherwise, clamped to 0..1. Open for 0.25 s from zero gives 0.5, so Progress is
                // 0.25.
                this.Thing.MouthStrenght += Time.deltaTime * 2f;
                // Anger rises by 0.5 each frame, so it reaches 1 within two frames.
                this.Thing.Anger = Mathf.Clamp01(this.Thing.Anger + 0.5f);
                this.Thing.Focus -= Time.deltaTime * 10;
            }
            else
            {
                this.Thing.MouthStrenght -= Time.deltaTime * 7f;
            }
            this.Thing.MouthStrenght = Mathf.Clamp01(this.Thing.MouthStrenght);
        }
    }
}
