/*
 * Drives a crab's claw strike. While the mouth is open, the crab lunges forward and MouthStrenght
 * builds up. Once Continue has been called and the action has run for half its minimal length,
 * every live thing in the crab's damager trigger is hit. After a hit the mouth closes and the
 * animation is held at 0.7. Once the elapsed time passes the minimal length, the clip plays six
 * times faster until Progress passes its end and the action destroys itself.
 */
using UnityEngine;
using Assets.Code.GameLogic.Things.Crabs;

namespace Assets.Code.GameLogic.Things.Actions
{
    public class Claw : ThingAction
    {
        private Crab crab;

        /// <summary>
        /// Set by the first strike that touches anything. It blocks further hits and holds the clip
        /// pose for the rest of this action.
        /// </summary>
        private bool Damaged = false;
        protected override void FixedUpdate()
        {
            base.FixedUpdate();
            // _lenght counts seconds from the base LateUpdate, so with the default 0.75 a hit
            // becomes possible after 0.375 s.
            if (this._continue && !this.Damaged && this._lenght >= this._minimalLenght / 2f)
            {
                if (this.crab.Damager.thingsIn.Count > 0)
                {
                    bool removeNulls = false;
                    foreach (var thing in this.crab.Damager.thingsIn)
                    {
                        if (thing == null)
                        {
                            removeNulls = true;
                        }
                        else
                        {
                            this.Thing.AttepmtToDamage(thing);
                            Damaged = true;
                        }
                    }
                    if (removeNulls)
                    {
                        // Destroyed Unity objects compare equal to null. They are pruned after the
                        // loop, because removing them while enumerating would throw.
                        this.crab.Damager.thingsIn.RemoveAll(thing => thing == null);
                    }
                }
                if (this.Damaged)
                {
                    this.Thing.OpenMouth = false;
                    // Rewinding the timer to half the minimum delays the follow-through by another
                    // 0.375 s by default before LateUpdate starts advancing the clip.
                    this._lenght = this._minimalLenght / 2f;
                    this.Thing.MouthStrenght = 0f;
                }
            }
        }
        protected override void LateUpdate()
        {
            base.LateUpdate();
            if (this._continue && this._lenght > this._minimalLenght)
            {
                this.Thing.OpenMouth = false;
                this.Progress += Time.deltaTime * 6f;
            }
            else if (this.Damaged)
            {
                this.Progress = 0.7f;
            }
            else
            {
                this.Thing.OpenMouth = true;
                this.Progress = this.Thing.MouthStrenght / 2f;

                this.Thing.rigidbody.AddForce(this.Thing.Forward / 2f, ForceMode.Acceleration);
            }

            if (this.Thing.OpenMouth && !this.Damaged)
            {
                this.Thing.MouthStrenght += Time.deltaTime * 2f;
            }
            else
            {
                // The mouth opens at 2 per second and closes at 5 per second, and MouthStrenght is
                // kept within 0..1.
                this.Thing.MouthStrenght -= Time.deltaTime * 5f;
            }
            this.Thing.MouthStrenght = Mathf.Clamp01(this.Thing.MouthStrenght);
        }
        protected override void Setup()
        {
            this.crab = this.Thing as Crabs.Crab;
            // Parents the action under the crab's damager instead of an eater, which skips the
            // base Setup's null-eater check.
            this.transform.parent = this.crab.Damager.transform;
        }
    }
}
