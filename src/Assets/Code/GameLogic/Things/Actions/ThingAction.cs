/*
 * Base for timed mouth actions, driven by stepping an Animation clip by hand. Start sets the clip
 * speed to 0, so only the Progress setter, which sets the clip time and samples it, moves the
 * clip. Start also destroys any joint the entity holds and unlinks both sides of Bitten. Assigning
 * Thing runs Setup, which parents the action under the entity's eater. LateUpdate adds elapsed
 * seconds to _lenght, which subclasses compare with _minimalLenght once Continue has set
 * _continue.
 */
using UnityEngine;

using Assets.Code.GameLogic.Things.Crabs;
using Assets.Code.Maps;

namespace Assets.Code.GameLogic.Things.Actions
{
    [RequireComponent(typeof(Animation))]
    public class ThingAction : MonoBehaviour
    {
        public Type _Type;

        protected Animation anim;
        protected bool _continue;
        protected float _lenght;

        public float _minimalLenght = 0.75f;

        private LivingEntity _thing;

        public enum Type { Bite, Eat, Claw}

        protected virtual void Start()
        {
            this.anim = this.GetComponent<Animation>();
            this.anim[this.anim.clip.name].speed = 0f;
            if(Thing._joint != null)
            {
                if(Thing._joint.connectedBody != null)
                {
                    ActiveThing t = Thing._joint.connectedBody.GetComponent<ActiveThing>();
                    if (t == null)
                        t = Thing._joint.connectedBody.GetComponentInParent<ActiveThing>();
                    // Removes the link from both lists so that neither side still counts the other
                    // as bitten.
                    Thing.Bitten.Remove(t);
                    t.Bitten.Remove(Thing);
                }
                if (Thing.bittenCoroutine != null)
                {
                    Thing.StopCoroutine(Thing.bittenCoroutine);
                }
                Destroy(Thing._joint);

                if (Thing.IsMyPlayer)
                {
                    Thing.TargetRotation = this.Thing.transform.rotation;
                }
            }
        }

        protected virtual void OnDestroy()
        {
            
        }
        protected virtual void FixedUpdate()
        {

        }
        protected virtual void LateUpdate()
        {
            this._lenght += Time.deltaTime;
        }

        public virtual float Progress
        {
            get { return this.anim[this.anim.clip.name].time; }
            set
            {
                this.anim[this.anim.clip.name].time = value;
                this.anim.Sample();

                // Checked after sampling, so the last pose is applied before the action object is
                // destroyed.
                if (value > this.anim[this.anim.clip.name].length)
                {
                    Destroy(this.gameObject);
                }
            }
        }
        /// <summary>
        /// The setter runs Setup at once, so the entity's eater, or a crab's damager, must already
        /// exist when Thing is assigned; otherwise Setup throws.
        /// </summary>
        public LivingEntity Thing { get { return this._thing; } set { this._thing = value; this.Setup(); } }
        protected virtual void Setup()
        {
            if (this.Thing._eater == null)
                throw new System.Exception("Null Eater " + this.Thing);

            this.transform.parent = this.Thing._eater.transform;
        }

        public virtual void Continue()
        {
            this._continue = true;
        }
    }
}
