/*
 * Base physics object that tracks its own size, health and motion, and breaks into food pieces
 * when it dies. The Scale setter clamps the value, raises OnScale and rescales the transform. When
 * no Player singleton exists, it also sets rigidbody mass from scale squared. MaxHealth also grows
 * with scale squared, so Grow changes how much damage a thing can absorb. Health's setter clamps
 * the value, updates Dead and raises OnDeath on the drop below zero. FixedUpdate records pose
 * changes and, for dead things, spawns remains once they are damaged enough or surface.
 */
using UnityEngine;

using Assets.Code.GameLogic.UI;
using Assets.Code.GameLogic.Net;
using Assets.Code.GameLogic.Things.Crabs;
using Assets.Code.Things;
using System.Collections.Generic;
using Assets.Code.Maps;
using Assets.Code.GameLogic.Things;
using Assets.Code.Generic;

namespace Assets.Code
{
    public class ActiveThing : Thing
    {

        /// <summary>
        /// Shared by every instance. A Position.y above it counts as above water: the body is
        /// pushed down each physics step, and a dead thing breaks apart at once.
        /// </summary>
        public static float WaterLevel = -500;

        public event System.Action<float> OnGrow;
        public event System.Action<float> OnScale;
        public event System.Action<float, ActiveThing> OnTakeDamage;
        public event System.Action<ActiveThing, float> OnDealDamage;
        public event System.Action OnDeath;

        public float MinSize = 0.2f;
        public float MaxSize = 1.33f;

        [HideInInspector]
        public Rigidbody rigidbody;
        [HideInInspector]
        public bool Dead;
        /// <summary>
        /// Set in FixedUpdate when the position moved more than 0.01 or the Euler rotation more
        /// than 5 from the last recorded pose; it stays true until ClearUpdate resets it, so a
        /// reader can poll it and clear it once per cycle.
        /// </summary>
        public bool WasUpdate { get; private set; }
        protected bool isAboveWaterLevel;

        public void ClearUpdate()
        {
            this.WasUpdate = false;
        }

        public Vector3 Position { get; private set; }
        public Vector3 Rotation { get; private set; }
        public Vector3 Forward { get; private set; }

        /// <summary>
        /// Sampled from the rigidbody only when a pose change is recorded, so it keeps its old
        /// value between recorded updates.
        /// </summary>
        public float Magnitude { get; set; }

        [Range(0.1f, 2f)]
        public float HealthStat = 1f;

        protected float _scale = 1f;
        private float _health = 1f;
        public float Health
        {
            get { return this._health; }
            set
            {
                // The lower bound of -500 keeps overkill finite; the upper bound follows
                // MaxHealth, so it changes with Scale and HealthStat.
                this._health = Mathf.Clamp(value, -500f, this.MaxHealth);
                // OnDeath fires only on the change from alive to below zero; Dead is recomputed
                // afterwards, so raising health back to zero or above clears the flag again.
                if (!this.Dead && this._health < 0f)
                {
                    if (!Monosingleton<GameLogic.Net.Player>.Exists && this.rigidbody != null)
                    {
                        // A dying body keeps one sixth of its mass, e.g. mass 1 becomes about
                        // 0.167.
                        this.rigidbody.mass /= 6f;
                    }
                    if (this.OnDeath != null)
                        this.OnDeath();
                }
                this.Dead = this._health < 0f;
            }
        }
        public float MaxHealth
        {
            // Grows with the square of scale: at scale 1 and HealthStat 1 this is 0.12 + 0.33 =
            // 0.45; at scale 2 it is 0.12 + 1.32 = 1.44.
            get { return (0.12f + this._scale * this._scale * 0.33f) * this.HealthStat; }
        }
        public virtual float Scale
        {
            get
            {
                return this._scale;
            }
            set
            {
                this._scale = Mathf.Clamp(value, this.MinSize, 50f);
                if (this.OnScale != null)
                {
                    this.OnScale(this._scale);
                }
                if (!Monosingleton<GameLogic.Net.Player>.Exists)
                {
                    // Spawned pieces set Scale right after Instantiate, before their Start has
                    // fetched the rigidbody, so the lookup happens here when needed.
                    if (this.rigidbody == null)
                        this.rigidbody = this.GetComponent<Rigidbody>();
                    // Mass is scale squared, divided by 20 for Food: scale 2 gives mass 4, or 0.2
                    // for Food.
                    this.rigidbody.mass = (this._scale * this._scale) / (this is Food ? 20f : 1f);
                }
                this.transform.localScale = Vector3.one * this._scale;
            }
        }
        public MapQuadTree Branch { get; set; }
        [HideInInspector]
        public List<ActiveThing> Bitten = new List<ActiveThing>();

        protected override void Awake()
        {
            // Captures the spawn pose, so the first FixedUpdate flags WasUpdate only if the thing
            // has actually moved.
            this.Position = this.transform.position;
            this.Rotation = this.transform.localRotation.eulerAngles;
            base.Awake();
        }
        protected virtual void Start()
        {
            this.transform.parent = Map.Instance.Root.transform;
            this.rigidbody = this.GetComponent<Rigidbody>();
            // Feeds the x scale back through the setter so that mass, OnScale listeners and a
            // uniform transform scale all agree.
            this.Scale = this.transform.localScale.x;
            // The setter clamps this to MaxHealth: at scale 1 the health becomes 0.45, not 1.
            this.Health = this.Scale * this.Scale;
            if (this.rigidbody != null)
            {
                // Whenever a rigidbody exists, mass is reset here to plain scale squared, without
                // the Food divisor or the Player check from the Scale setter.
                this.rigidbody.mass = this.Scale * this.Scale;
            }
            this.gameObject.layer = 10;
        }
        protected virtual Vector3 FlightVector
        {
            get { return Vector3.down; }
        }
        protected virtual void FixedUpdate()
        {
            // Simulation runs only without a Player singleton; otherwise the else branch just
            // mirrors Position from the transform.
            if (!Monosingleton<Player>.Exists)
            {
                Vector3 pos = this.transform.position;
                Vector3 rot = this.transform.localRotation.eulerAngles;
                if ((Vector3.Distance(pos, this.Position) > 0.01f || Vector3.Distance(this.Rotation, rot) > 5f))
                {
                    WasUpdate = true;
                    this.Position = pos;
                    this.Rotation = rot;
                    Forward = transform.forward;
                    Magnitude = this.rigidbody.velocity.magnitude;
                }

                this.isAboveWaterLevel = this.Position.y > WaterLevel;
                if (this.isAboveWaterLevel && this.rigidbody != null)
                {
                    // VelocityChange ignores mass, so every body above water loses 0.5 units of
                    // upward velocity per physics step, whatever its size.
                    this.rigidbody.AddForce(Vector3.down / 2f, ForceMode.VelocityChange);
                }

                if (this.rigidbody == null)
                    return;

                if (!Monosingleton<Player>.Exists && this.Dead)
                {
                    // A dead body gains 0.25 units/s of upward velocity per second, so corpses
                    // drift up.
                    this.rigidbody.velocity += Vector3.up * Time.deltaTime * .25f;
                    // Breaks apart once health falls below -0.75 × MaxHealth, or at once if above
                    // water: with MaxHealth 0.45 that means health under about -0.34.
                    if (this._health < (-this.MaxHealth * .75f) || this.isAboveWaterLevel)
                    {
                        // Only bodies larger than 0.4 leave blood, head, tail and mid pieces;
                        // smaller ones drop only meat.
                        if (this.Scale > 0.4f)
                        {
                            try
                            {
                                // The blood prefab is chosen by truncated scale, e.g. scale 1.9
                                // loads Effects/Blood1. The catch logs the exception so that a
                                // missing prefab does not stop the pieces below from spawning.
                                var blood = Instantiate((GameObject)Resources.Load("Effects/Blood" + (int)this.Scale)) as GameObject;
                                blood.transform.position = this.Position;
                            }
                            catch (System.Exception e)
                            {
                                Debug.LogException(e);
                            }
                            var head = (Instantiate((GameObject)Resources.Load("Food/Head"), this.transform.position, Quaternion.identity) as GameObject).GetComponent<ActiveThing>();
                            head.Scale = 0.1f + this.Scale / 3f;
                            var tail = (Instantiate((GameObject)Resources.Load("Food/Tail"), this.transform.position, Quaternion.identity) as GameObject).GetComponent<ActiveThing>();
                            tail.Scale = 0.1f + this.Scale / 3f;
                            // Runs while i < scale: scale 1.2 spawns 2 mid pieces, scale 2 spawns
                            // 2, scale 2.1 spawns 3.
                            for (int i = 0; i < this._scale * 1f; i++)
                            {
                                var mid = (Instantiate((GameObject)Resources.Load("Food/Mid"), this.transform.position, Quaternion.identity) as GameObject).GetComponent<ActiveThing>();
                                mid.Scale = 0.1f + this.Scale / 4f;
                            }
                        }
                        // The count is scale × 1.5 rounded up: scale 1 gives 2 meat pieces, scale
                        // 2 gives 3, scale 0.3 gives 1.
                        for (int i = 0; i < this._scale * 1.5f; i++)
                        {
                            var meat = (Instantiate((GameObject)Resources.Load("Food/Meat"), this.transform.position, Quaternion.identity) as GameObject).GetComponent<ActiveThing>();
                            meat.Scale = 0.1f + this.Scale / 2f;
                        }
                        this.Remove();
                    }
                }
            }
            else
            {
                this.Position = this.transform.position;
            }
        }
        protected virtual void Update()
        {
        }
        protected virtual void LateUpdate()
        {
        }

        public virtual void Grow(float amount)
        {
            // Goes through the Scale setter, so mass, transform and MaxHealth follow. OnGrow
            // receives the requested amount even if clamping changed the actual growth.
            this.Scale += amount;
            if (this.OnGrow != null)
                this.OnGrow(amount);
        }
        public virtual void TakeDamage(float damage, ActiveThing attacker)
        {
            // Damage is limited to the target's own scale, and negative damage cannot heal;
            // OnTakeDamage receives this clamped value.
            damage = Mathf.Clamp(damage, 0f, this._scale);
            this.Health -= damage;
            if (this.OnTakeDamage != null)
            {
                this.OnTakeDamage(damage, attacker);
            }
        }
        protected virtual void DealDamage(ActiveThing thing, float damage)
        {
            // Hits on a thing of the same concrete type are ignored while it is alive, so like
            // kinds can only tear at each other's corpses.
            if (thing.GetType() == this.GetType() && !thing.Dead)
                return;

            thing.TakeDamage(damage, this);
            if (this.OnDealDamage != null)
            {
                // Listeners receive the requested damage, not the value the target clamped it to.
                this.OnDealDamage(thing, damage);
            }
        }
    }
}
