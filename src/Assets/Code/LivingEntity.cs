/*
 * Simulates a sea creature. Update regenerates energy and health and lets mood values decay.
 * FixedUpdate picks a detail level from the camera distance, eases speed and drives the swim
 * audio. When no Player singleton exists and the entity is not controlled externally, FixedUpdate
 * also runs a three-state AI (escape, seek food, kill), then obstacle dodging, then the
 * overridable Movement hook. Eating and biting go through Cast and the AttepmtTo methods, which
 * start coroutines on the Map instance. Those coroutines shrink eaten prey or weld the two bodies
 * with a FixedJoint until the joint is released. A static dictionary counts live instances per
 * prefab name.
 */
namespace Assets.Code {
    using Assets.Code;
    using Assets.Code.Generic;
    using Assets.Code.GameLogic;
    using Assets.Code.GameLogic.Audio;
    using Assets.Code.GameLogic.Net;
    using Assets.Code.GameLogic.Things.Actions;
    using Assets.Code.GameLogic.Things.Extensions;
    using Assets.Code.GameLogic.Things.Foods;
    using Assets.Code.GameLogic.Things.SpecialFishes;
    using Settings = Assets.Code.GameLogic.UI.Settings;
    using Assets.Code.Maps;
    using Assets.Code.Things;
    using Assets.Code.Things.Extensions;
    using Assets.Code.Things.Foods;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;
    using UnityEngine.Events;
    /// <summary>
    /// code for any animal living in game
    /// </summary>
    public class LivingEntity : ActiveThing {
        /// <summary>
        /// Found in children in Start; RecalculateDetail enables it only at medium detail.
        /// </summary>
        protected Animation Animation;
        /// <summary>
        /// Diet flags read by FindTargetToEat; food of a kind whose flag is false is skipped, and
        /// EatsPlancton covers both Plancton and GiantPlankton.
        /// </summary>
        public bool EatsBones;
        public bool EatsShrimps;
        public bool EatsInsects;
        public bool EatsMeat;
        public bool EatsPlancton;
        public bool EatsBumphs;
        #region Values
        /// <summary>
        /// Basic Strenght stat ; effects damage dealt
        /// </summary>
        [Range(0f, 10f)]
        public float DamageStat = 0.1f;

        /// <summary>
        /// share of the movement speed the animal always keeps
        /// </summary>
        [Range(0f, 1f)]
        public float Tenacity = 0.1f;

        /// <summary>
        /// skill to do combat stuff
        /// </summary>
        [Range(0.5f, 3f)]
        public float Skill = 1f;

        /// <summary>
        /// The radius in which this animal look for his buddies
        /// </summary>
        public float GroupRange = 7f;

        /// <summary>
        /// Start multiplies this by a random 0..1, so each instance roams differently.
        /// RandomMovement blends toward Home by 0.1 - RoamStrenght; at 0.05 the homeward weight is
        /// 0.05, and near 0.1 the pull almost vanishes.
        /// </summary>
        [Range(0, 0.1f)]
        public float RoamStrenght = 0.05f;
        /// <summary>
        /// The AI branches only set these two flags; nothing in this class reads them.
        /// </summary>
        [HideInInspector]
        public bool IsSprinting;
        [HideInInspector]
        public bool IsSwimming;

        /// <summary>
        /// Reset to 0 when a bite joint is created; not otherwise used here.
        /// </summary>
        [HideInInspector]
        public float MouthStrenght;

        #endregion

        /// <summary>
        /// Accumulates physics time between camera-distance checks; the interval is 1 + 1/(1 +
        /// Scale/2) s, e.g. 1.5 s at Scale 2, approaching 2 s for tiny creatures.
        /// </summary>
        private float _distanceRecalcTime;
        #region Extensions
        public bool MakeGroups;
        /// <summary>
        /// At most one bite joint exists at a time, because CreateJoint adds one only while this is
        /// null; DestroyBite or OnJointBreak destroys it.
        /// </summary>
        public FixedJoint _joint;
        /// <summary>
        /// Mouth point found in Awake; bite pulls and distance checks use its position, and
        /// EatTarget reads its thingsIn list.
        /// </summary>
        public Eater _eater;

        protected GameObject _head;
        protected Jaw _jaw;

        #endregion
        #region NetWork Sync Vars

        /// <summary>
        /// Desired heading written by the AI, dodging, biting and stun recovery; this class never
        /// applies it to the body itself.
        /// </summary>
        [HideInInspector]
        public Quaternion TargetRotation = Quaternion.identity;

        #endregion

        #region Exportable Variables  

        /// <summary>
        /// Grow scales every growth amount by 1 + GrowthBonus, e.g. 0.15 with a bonus of 1 becomes
        /// 0.3.
        /// </summary>
        [Range(0f, 10f)]
        public float GrowthBonus;

        /// <summary>
        /// How fast can animal go
        /// </summary>
        public float MovemSpeed = 1.5f;

        #endregion

        #region NetWorkCLI

        /// <summary>
        /// While a Player singleton exists, FixedUpdate stops before AI and Movement for entities
        /// without this flag; it also gates currency rewards in AttepmtToEat and action animation
        /// in Cast.
        /// </summary>
        public bool IsMyPlayer { get; set; }

        /// <summary>
        /// Disables the AI state machine and obstacle dodging, but Movement still runs each physics
        /// step.
        /// </summary>
        public bool IsContolledExternaly { get; set; }

        #endregion

        #region Actions handling

        /// <summary>
        /// Starts at 100, but Update clamps it into 0..1 on the first frame, which is the range
        /// EatTarget's 0.9 and 0.2 thresholds assume.
        /// </summary>
        private float _energy = 100;
        private int _level = 1;
        private bool _openMouth;
        /// <summary>
        /// Set in Start when the model has an "OpenMouth" clip.
        /// </summary>
        protected bool HasOpenMouthAnimation = false;
        /// <summary>
        /// Invoked with the stun duration when a stun begins.
        /// </summary>
        public Action<float> OnStun;

        /// <summary>
        /// CreateJoint adds one handler per bite; OnJointBreak fires and then clears them, while
        /// DestroyBite clears them without firing.
        /// </summary>
        public event Action OnBreakForce;

        /// <summary>
        /// tweak spawning rarity 
        /// </summary>
        [Range(0, 100)]
        public int rarity = 50;

        #endregion

        /// <summary>
        /// Upper cap on swim loop volume, further scaled by the global sound volume in FixedUpdate.
        /// </summary>
        [HideInInspector]
        public float MaxSwimVolume = 1;
        /// <summary>
        /// Raw speed; the CurrentSpeed getter never returns less than MovemSpeed * Tenacity.
        /// </summary>
        private float _currentSpeed;
        private Rigidbody bittenRigidbody;

        /// <summary>
        /// Detail flags refreshed on the camera-distance timer in FixedUpdate; both start false, so
        /// an entity begins in its low-detail state.
        /// </summary>
        private bool _highDetail;
        private bool _mediumDetail;

        /// <summary>
        /// Backing flag for Stunned; while true, FixedUpdate skips AI and Movement.
        /// </summary>
        private bool _stunned;
        /// <summary>
        /// The DestroyBite routine running on Map, kept so the OnBreakForce handler can stop it.
        /// </summary>
        public IEnumerator bittenCoroutine;

        /// <summary>
        /// Detail components register through the Add methods; HighDetail and RecalculateDetail
        /// toggle them.
        /// </summary>
        private List<Tail> _tails = new List<Tail>();
        private List<Eye> _eyes = new List<Eye>();
        private List<DetailRenderer> _detailRenderers = new List<DetailRenderer>();
        public void AddTail(Tail t) {
            _tails.Add(t);
        }
        public void AddEye(Eye e) {
            _eyes.Add(e);
        }

        public void AddDetailRenderer(DetailRenderer r) {
            // The renderer is active only when its HD flag equals the current high-detail state.
            r.gameObject.SetActive(_highDetail == r.HD);
            _detailRenderers.Add(r);
        }

        /// <summary>
        /// Updated only on the throttled timer in FixedUpdate, so it can lag up to about two
        /// seconds.
        /// </summary>
        protected float DistanceToCamera { get; private set; }


        private float _experience;
        /// <summary>
        /// OnExperience receives the change in experience, OnLevel the new level before it is
        /// stored.
        /// </summary>
        public Action<float> OnExperience;
        public Action<int> OnLevel;

        /// <summary>
        /// Enables the eyes only at high detail; the setter does nothing unless the value changes.
        /// </summary>
        public bool HighDetail {
            get {
                return _highDetail;
            }
            private set {
                if ( _highDetail != value ) {
                    _highDetail = value;
                    for ( int i = 0; i < _eyes.Count ; i++ ) {
                        _eyes[i].enabled = _highDetail;
                    }
                }
            }
        }
        /// <summary>
        /// On change, re-applies every medium-detail toggle through RecalculateDetail.
        /// </summary>
        public bool MediumDetail {
            get {
                return _mediumDetail;
            }
            private set {
                if ( _mediumDetail != value ) {
                    _mediumDetail = value;
                    RecalculateDetail();
                }
            }
        }
        /// <summary>
        /// Called from Start and on each MediumDetail change. Far away it turns off animation, swim
        /// audio, rigidbody interpolation and tails. Each detail renderer is shown only when its HD
        /// flag matches the medium state, so HD variants show near and the others far.
        /// </summary>
        private void RecalculateDetail() {
            Animation.enabled = _mediumDetail;
            Swim.enabled = _mediumDetail;
            rigidbody.interpolation = _mediumDetail ? RigidbodyInterpolation.Interpolate : RigidbodyInterpolation.None;
            for ( int i = 0; i < _tails.Count ; i++ ) {
                _tails[i].enabled = _mediumDetail;
            }
            for ( int i = 0; i < _detailRenderers.Count ; i++ ) {
                var r = _detailRenderers[i];
                r.gameObject.SetActive(_mediumDetail == r.HD);
            }
        }

        [HideInInspector]
        public float CurrentSpeed {
            get {
                // Floor example: MovemSpeed 1.5 and Tenacity 0.1 give at least 0.15, even after a
                // bite halves the stored value.
                return Mathf.Max(_currentSpeed, MovemSpeed * Tenacity);
            }
            set {
                _currentSpeed = value;
            }
        }
        /// <summary>
        /// AI state read by FixedUpdate; StunnedOrSleeping is never assigned here and would fall to
        /// the default branch.
        /// </summary>
        public State state {
            get; set;
        }

        public bool Stunned {
            get {
                return _stunned;
            }

            private set {
                _stunned = value;
            }
        }

        /// <summary>
        /// level the animal is currently (for shark basic xp system)
        /// </summary>
        public int Level {
            get {
                return _level;
            }
            // Notifies listeners before storing, so a handler reading Level still sees the old
            // value.
            set {
                if ( OnLevel != null ) {
                    OnLevel(value);
                }
                _level = value;
            }
        }

        /// <summary>
        /// experience gathered; above the threshold the animal levels up and grows
        /// </summary>
        public float Experience {
            get {
                return _experience;
            }
            // OnExperience gets the raw delta before any reset. The threshold is Scale / 4 /
            // HealthStat; Scale 1 and HealthStat 0.5 give 0.5. Past it, experience resets to 0.
            // Level and growth rise only when no Player singleton exists.
            set {
                if ( OnExperience != null ) {
                    OnExperience(value - _experience);
                }
                _experience = value;
                if ( Experience > Scale / 4f / HealthStat ) {
                    if ( !Monosingleton<Player>.Exists ) {
                        Level += 1;
                        Grow(0.15f);
                    }
                    _experience = 0;
                }
            }
        }

        /// <summary>
        /// While true in SeekingFood, FixedUpdate keeps issuing non-start casts for both actions.
        /// </summary>
        public bool OpenMouth {
            get {
                return _openMouth;
            }
            set {
                if ( _openMouth != value ) {
                    _openMouth = value;
                }
            }
        }

        /// <summary>
        /// No clamping here; Update keeps the value inside 0..1.
        /// </summary>
        public float Energy {
            get {
                return _energy;
            }

            set {
                _energy = value;
            }
        }

        /// <summary>
        /// Its thingsIn list is what FindTargetToEat scans, so it must be assigned before
        /// SeekingFood runs.
        /// </summary>
        public ViewRadius Radius {
            get; set;
        }


        /// <summary>
        /// TakeDamage lowers it by 1 within -1..1; Update eases it back to 0 while alive.
        /// </summary>
        public float Anger {
            get;
            set;
        }
        public bool IsNetworkPlayer {
            get;
            set;
        }
        /// <summary>
        /// Set to -1 on death; while alive it decays to 0 and occasionally gets random, mostly
        /// negative nudges.
        /// </summary>
        public float EyeSlide {
            get;
            set;
        }
        /// <summary>
        /// Follows DefaultFocus, which random-walks in Update and decays toward 0.
        /// </summary>
        public float Focus {
            get;
            set;
        }

        /// <summary>
        /// Each hit adds 2; Update decays it toward 0 at rate 4 per second.
        /// </summary>
        public float Pain {
            get;
            set;
        }
        public float DefaultFocus {
            get;
            set;
        }


        /// <summary>
        /// Puts OpenMouth on animation layer 1 so it can play over the swim clips. Registers the
        /// detail renderers before RecalculateDetail applies the initial, low-detail state. After
        /// death, EyeSlide is set to -1.
        /// </summary>
        protected override void Start() {
            base.Start();
            Animation = GetComponentInChildren<Animation>();
            if ( Animation["OpenMouth"] != null ) {
                HasOpenMouthAnimation = true;
                Animation["OpenMouth"].layer = 1;
            }
            RoamStrenght = RoamStrenght * UnityEngine.Random.Range(0, 1f);
            var detailRenderers = DetailRenderer.SetupDetailRenderers(this, Animation);
            foreach ( var d in detailRenderers ) {
                AddDetailRenderer(d);
            }
            RecalculateDetail();
            OnDeath += () => {
                EyeSlide = -1f;
            };
        }

        /// <summary>
        /// OnDisable stops this component's coroutines, which can cut off _stun before it clears
        /// the flag, so enabling resets it.
        /// </summary>
        private void OnEnable() {
            Stunned = false;
        }

        /// <summary>
        /// Energy gains 0.1 per second, so it refills from 0 to 1 in 10 s. Health regenerates at
        /// deltaTime / 60 * clamp01(Scale), i.e. 1 per minute at Scale 1 or more. The random nudges
        /// fire per frame, so their rate scales with frame rate.
        /// </summary>
        protected override void Update() {
            base.Update();
            Energy = Mathf.Clamp01(Energy + Time.deltaTime / 10f);
            Pain = Mathf.Lerp(Pain, 0, Time.deltaTime * 4f);
            if ( !Dead ) {
                Health = Health + Time.deltaTime / 60f * Mathf.Clamp01(Scale);
                Anger = Mathf.Lerp(Anger, 0, Time.deltaTime * 3f);
                EyeSlide = Mathf.Lerp(EyeSlide, 0, Time.deltaTime * 3f);
                DefaultFocus = Mathf.Lerp(DefaultFocus, 0f, Time.deltaTime * 0.5f);
                Focus = Mathf.Lerp(Focus, DefaultFocus, Time.deltaTime);
                if ( UnityEngine.Random.Range(0f, 100f) < 5f ) {
                    DefaultFocus += UnityEngine.Random.Range(-0.5f, 0.5f);
                }
                if ( UnityEngine.Random.Range(0f, 100f) < 1f ) {
                    EyeSlide += UnityEngine.Random.Range(-0.5f, 0.1f);
                }
            }
        }



        protected override void FixedUpdate() {
            base.FixedUpdate();


            _distanceRecalcTime += Time.fixedDeltaTime;
            // Thresholds grow with size; at Scale 1, medium detail applies within 30 units and
            // high detail within 20.
            if ( _distanceRecalcTime > 1f + 1f / (1f + (Scale / 2f)) ) {
                DistanceToCamera = Vector3.Distance(Monosingleton<InGameCamera>.Instance.transform.position, Position);
                MediumDetail = DistanceToCamera < 15f + 15f * Scale;
                HighDetail = DistanceToCamera < 10f + 10f * Scale;
                _distanceRecalcTime = 0f;
            }

            // Inside FixedUpdate, Time.deltaTime returns the fixed step, so speed recovers toward
            // MovemSpeed with a time constant of about 7 s.
            CurrentSpeed = Mathf.Lerp(CurrentSpeed, MovemSpeed, Time.deltaTime / 7f);
            if ( HighDetail ) {
                // Louder and higher pitched the faster the body moves, e.g. Magnitude 3 gives
                // volume up to 1 and pitch 0.675.
                Swim.volume = Mathf.Clamp(Magnitude / 3f, 0, MaxSwimVolume * Audiomanager.SoundVolume);
                Swim.pitch = Mathf.Clamp(0.3f + Magnitude / 8f, 0.1f, 1.5f);
            }
            // In player mode, every entity other than the local player gets only the detail and
            // audio updates above.
            if ( Monosingleton<Player>.Exists && !IsMyPlayer ) {
                return;
            }
            if ( Dead || Stunned ) {
                return;
            }
            // Runs the AI only for self-driven creatures while no Player singleton exists.
            if ( !IsContolledExternaly && !Monosingleton<Player>.Exists ) {
                switch ( state ) {
                    // Fleeing turns away from the threat by at most 3 * Speed degrees per step.
                    // There is a 10 + 5 * Speed * Skill percent chance of a random swerve of up to
                    // 90 degrees on pitch and yaw.
                    case State.Escaping:
                        if ( TargetToEscape == null ) {
                            state = State.SeekingFood;
                        }
                        else {
                            IsSwimming = true;
                            Cast(DamageAction, false);
                            IsSprinting = true;
                            TargetRotation = Quaternion.RotateTowards(TargetRotation, Quaternion.LookRotation(Position - TargetToEscape.Position, Vector3.up), 3f * Settings.Gameplay.Speed);
                            if ( UnityEngine.Random.Range(0f, 100f) < 10f + (5f * Settings.Gameplay.Speed) * Skill ) {
                                var d = TargetRotation.eulerAngles;
                                TargetRotation = Quaternion.Lerp(TargetRotation, Quaternion.Euler(new Vector3(d.x + UnityEngine.Random.Range(-90f, 90f), d.y + UnityEngine.Random.Range(-90f, 90f), d.z)), 0.5f * Settings.Gameplay.Speed);
                            }
                        }
                        break;
                    case State.SeekingFood:
                        if ( OpenMouth ) {
                            Cast(DamageAction, false);
                            Cast(ConsumeAction, false);
                        }
                        RandomMovement(1f);
                        // Sharks are never kept as food targets, whether found by search or
                        // assigned from outside.
                        if ( (TargetToEat == null) || TargetToEat is Shark ) {
                            TargetToEat = null;
                            FindTargetToEat();
                        }
                        if ( TargetToEat != null ) {
                            state = State.Killing;
                        }
                        break;
                    case State.Killing:
                        if ( TargetToEat is Shark ) {
                            TargetToEat = null;
                        }
                        if ( TargetToEat != null ) {
                            EatTarget();
                        }
                        else {
                            state = State.SeekingFood;
                            TargetToEat = null;
                        }
                        break;
                    default:
                        break;
                }
            }
            if ( !IsContolledExternaly && !Monosingleton<Player>.Exists ) {
                DodgeObtacle();
            }
            // Reached by the controlled entity in every mode, including external control.
            Movement();
        }

        /// <summary>
        /// Avoid environment colliders ahead
        /// </summary>
        protected virtual void DodgeObtacle() {
            // Each step has a 30 * Speed percent chance to probe ahead. Ray length is 1.5 * Scale
            // + 1 + Magnitude, and mask 256 hits only layer 8. On a hit, the heading turns toward
            // the surface normal twice, once per up direction.
            RaycastHit hit;
            if ( UnityEngine.Random.Range(0f, 100f) < 30 * Settings.Gameplay.Speed ) {
                if ( Physics.Raycast(new Ray(Position, Forward), out hit, ((1.5f * Scale) + 1f + Magnitude), 256) ) {
                    var normal = hit.normal;
                    TargetRotation = Quaternion.RotateTowards(TargetRotation, Quaternion.LookRotation(normal, Vector3.up), 20 * Settings.Gameplay.Speed);
                    TargetRotation = Quaternion.RotateTowards(TargetRotation, Quaternion.LookRotation(normal, -Vector3.up), 20 * Settings.Gameplay.Speed);
                }
            }
        }
        /// <summary>
        /// Empty hook for subclasses; called at the end of every FixedUpdate that passes the
        /// player, dead and stun checks.
        /// </summary>
        protected virtual void Movement() {

        }

        protected override void DealDamage(ActiveThing thing, float damage) {
            // With the default DamageStat of 0.1 the factor is 0.2, so damage is scaled to a
            // fifth.
            damage = damage * (0.1f + DamageStat);
            base.DealDamage(thing, damage);
        }
        public override void Grow(float amount) {
            amount = amount * (1f + GrowthBonus);
            base.Grow(amount);
        }
        /// <summary>
        /// Only coroutines started on this component stop; the eat, bite and release routines run
        /// on Map.Instance and continue.
        /// </summary>
        protected void OnDisable() {
            StopAllCoroutines();
        }
        /// <summary>
        /// Make effects after eating things
        /// </summary>
        public void AttepmtToEat(ActiveThing thing) {
            if ( thing != null && thing.enabled ) {
                if ( thing.Scale < Scale * EAT_SCALE || thing is Food ) {
                    var multi = 1f;
                    if ( thing is Food ) {
                        multi *= (thing as Food).BonusValue;
                    }
                    Health = Health + (thing.MaxHealth / 16f) * multi;
                    Energy = Energy + (thing.MaxHealth / 3f) * multi;
                    Monosingleton<Audiomanager>.Instance.PlaySoundEffect("eat" + UnityEngine.Random.Range(1, 3), Position, 0.4f);
                    Experience = Experience + (thing.MaxHealth / 12f) * multi;
                    if ( IsMyPlayer ) {
                        PlayerCurrency.Amount += (int)(thing.Scale * 2f * multi);
                    }
                    Map.Instance.StartCoroutine(Eat(thing));
                }
            }
        }
        /// <summary>
        /// Shared by all entities; a thing below 27.5% of the eater's scale counts as edible.
        /// </summary>
        public static float EAT_SCALE = 0.275f;
        /// <summary>
        /// Ignores things of exactly the same type. Base damage is 0.02 + 0.065 * Scale^2, e.g.
        /// 0.28 at Scale 2, before DealDamage scales it by DamageStat.
        /// </summary>
        public void AttepmtToDamage(ActiveThing thing) {
            if ( Dead) {
                return;
            }
            if ( thing != null && thing.GetType() != GetType()) {
                var damage = 0.02f + Scale * Scale * 0.065f;
                DealDamage(thing, damage);
                Map.Instance.StartCoroutine(CreateJoint(thing));
            }
        }

        /// <summary>
        /// pulls the eaten thing towards the mouth while shrinking it, then removes it
        /// </summary>
        private IEnumerator Eat(ActiveThing thing) {
            // Disabling the thing and its collisions first stops it acting or being bitten during
            // the 20-frame swallow. Each frame it moves 20% toward the midpoint of body and mouth
            // and shrinks 15%, ending near 0.85^20 (about 4%) of its size before Remove.
            if ( thing != null ) {
                thing.enabled = false;
                thing.rigidbody.detectCollisions = false;
            }
            for ( int i = 0; i < 20 ; i++ ) {
                if ( thing == null ) {
                    yield break;
                }
                thing.transform.position = Vector3.Lerp(thing.transform.position, (base.transform.position + _eater.transform.position) / 2, 0.2f);
                thing.transform.localScale = Vector3.Lerp(thing.transform.localScale, Vector3.zero, 0.15f);
                yield return new WaitForEndOfFrame();
            }
            if ( thing != null ) {
                thing.Remove();
            }
        }
        #region IA Things

        public ActiveThing TargetToEat;
        [HideInInspector]
        public ActiveThing TargetToEscape;
        /// <summary>
        /// Plays one of Hit1 to Hit4, then for 15 frames closes the gap to 0.3 * (sum of scales).
        /// Whichever side is smaller is moved: prey is dragged only if the biter is more than 0.3
        /// larger. After a physics step it welds the bodies only if no joint exists yet.
        /// </summary>
        private IEnumerator CreateJoint(ActiveThing thing) {
            Monosingleton<Audiomanager>.Instance.PlaySoundEffect("Hit" + UnityEngine.Random.Range(1, 5), Position, 0.4f);
            for ( int i = 0; i < 15 ; i++ ) {
                if ( thing == null || this == null ) {
                    yield break;
                }
                if ( Vector3.Distance(_eater.transform.position, thing.transform.position) > (Scale + thing.Scale) * 0.3f ) {
                    if ( Scale - 0.3f > thing.Scale ) {
                        thing.rigidbody.MovePosition(Vector3.Lerp(thing.transform.position, _eater.transform.position, 0.1f));
                    }
                    else {
                        rigidbody.MovePosition(Vector3.Lerp(transform.position, thing.transform.position, 0.1f));
                    }
                }
                var rot = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(thing.transform.position - transform.position, transform.up), 0.1f);
                rigidbody.MoveRotation(rot);
                TargetRotation = rot;

                yield return new WaitForEndOfFrame();
            }
            yield return new WaitForFixedUpdate();
            if ( thing == null || this == null ) {
                yield break;
            }
            if ( _joint == null ) {
                Bitten.Add(thing);
                thing.Bitten.Add(this);
                _joint = gameObject.AddComponent<FixedJoint>();
                _joint.connectedBody = thing.rigidbody;
                _joint.enableCollision = false;
                // DestroyBite halves this 11 times, down to about 4883, before removing the joint
                // outright.
                _joint.breakForce = 10000000f;
                MouthStrenght = 0f;
                OnBreakForce += () => {
                    if ( this != null ) {
                        Bitten.Remove(thing);
                    }
                    if ( thing != null ) {
                        thing.Bitten.Remove(this);
                    }
                    if ( bittenCoroutine != null ) {
                        Map.Instance.StopCoroutine(bittenCoroutine);
                    }
                    Monosingleton<Audiomanager>.Instance.PlaySoundEffect("Hit3", Position, 0.3f);
                    TargetRotation = transform.rotation;
                };
                LivingEntity livingEnt = thing as LivingEntity;
                if ( livingEnt != null ) {
                    livingEnt.CurrentSpeed = livingEnt.CurrentSpeed * 0.5f;
                }
                // An externally controlled biter holding food or a dead thing gets no timed
                // release; the joint stays until it breaks or is destroyed elsewhere.
                if ( ( thing is Food ||  thing.Dead ) && IsContolledExternaly ) {
                    yield break;
                }
                bittenCoroutine = DestroyBite( 3);
                Map.Instance.StartCoroutine(bittenCoroutine);
            }
        }

        private IEnumerator DamageToGrab(ActiveThing thing, float damage) {
            for ( int i = 0; i < 5 ; i++ ) {
                if ( _joint != null ) {
                    yield break;
                }
                if ( thing == null ) {
                    Destroy(_joint);
                    yield break;
                }
                thing.TakeDamage(damage / 5f, this);
                yield return new WaitForSeconds(1f);
            }

        }
        #endregion
        /// <summary>
        /// Runs on this component, so disabling the entity cuts the stun short.
        /// </summary>
        public void Stun(float time) {
            StartCoroutine(_stun(time));
        }
        /// <summary>
        /// Resets the heading to the current rotation so the creature does not snap back to its
        /// pre-stun direction.
        /// </summary>
        private IEnumerator _stun(float Time) {
            Stunned = true;
            if ( OnStun != null ) {
                OnStun(Time);
            }
            yield return new WaitForSeconds(Time);
            TargetRotation = transform.localRotation;
            Stunned = false;
        }

        /// <summary>
        /// With time 3, the joint's break force halves every 3/11 s; after a final 0.3 s the joint
        /// is removed, about 3.3 s in total. Release unlinks both Bitten lists and clears
        /// OnBreakForce without invoking it.
        /// </summary>
        private IEnumerator DestroyBite(float time) {

            for ( int n = 0; n < 11 ; n++ ) {
                yield return new WaitForSeconds(time / 11f);
                if ( _joint != null ) {
                    _joint.breakForce = _joint.breakForce / 2f;
                }
            }
            yield return new WaitForSeconds(time / 10f);
            if ( _joint != null ) {
                if ( _joint.connectedBody != null ) {
                    var at = _joint.connectedBody.GetComponent<ActiveThing>();
                    if ( at == null ) {
                        at = _joint.connectedBody.GetComponentInParent<ActiveThing>();
                    }
                    Bitten.Remove(at);
                    at.Bitten.Remove(this);
                    Monosingleton<Audiomanager>.Instance.PlaySoundEffect("Hit3", Position, 0.3f);
                }
                Destroy(_joint);
                OnBreakForce = null;
                TargetRotation = transform.rotation;
            }

        }

        /// <summary>
        /// Unity message sent when the joint exceeds its break force; the handlers run once, then
        /// are cleared.
        /// </summary>
        private void OnJointBreak(float breakForce) {
            if ( _joint != null ) {
                if ( OnBreakForce != null ) {
                    OnBreakForce();
                }
                OnBreakForce = null;
                Destroy(_joint);
            }
            if ( GetComponent<PlayerController>() != null ) {
                Debug.Log("force : " + breakForce);
            }
        }

        /// <summary>
        /// Flees only a Predator that is not its current food and is larger than 1.5x its own scale
        /// if this is a Predator, else 0.9x; a Scale 2 prey flees predators above 1.8.
        /// </summary>
        public virtual void Confront(ActiveThing other) {
            if ( other.GetType() == GetType() ) {
                return;
            }
            if ( other is Predator && TargetToEat != other ) {
                if ( other.Scale > Scale * (this is Predator ? 1.5f : 0.9f) ) {
                    state = State.Escaping;
                    TargetToEscape = other;
                }
            }
        }

        /// <summary>
        /// Clears whichever target matches, checking the escape target first, and falls back to
        /// SeekingFood.
        /// </summary>
        public virtual void Miss(ActiveThing other) {
            if ( TargetToEscape == other ) {
                state = State.SeekingFood;
                TargetToEscape = null;
            }
            else if ( TargetToEat == other ) {
                state = State.SeekingFood;
                TargetToEat = null;
            }

        }

        public enum State {
            Escaping,
            SeekingFood,
            Killing,
            StunnedOrSleeping
        }

        [Range(0, 101)]
        public int Cost;

        [HideInInspector]
        public AudioSource Swim;

        [HideInInspector]
        public Vector3 Home;

        public ThingAction Action;
        /// <summary>
        /// Stripping "(Clone)" makes instances share their prefab's key in FishAmountList. The swim
        /// loop is fully 3D, fading linearly to silence at 7 units.
        /// </summary>
        protected override void Awake() {
            base.Awake();
            name = name.Replace("(Clone)", string.Empty);
            _eater = GetComponentInChildren<Eater>();
            if ( !FishAmountList.ContainsKey(name) ) {
                FishAmountList.Add(name, 0);
            }
            FishAmountList[name]++;

            Swim = this.gameObject.AddComponent<AudioSource>();
            Swim.clip = Resources.Load<AudioClip>("Audio/Swim");
            Swim.loop = true;
            Swim.spatialBlend = 1f;
            Swim.rolloffMode = AudioRolloffMode.Linear;
            Swim.maxDistance = 7f;
            Swim.Play();
        }
        /// <summary>
        /// Seeding missing keys with 1 makes the decrement land on 0.
        /// </summary>
        protected override void OnDestroy() {
            base.OnDestroy();
            if ( !FishAmountList.ContainsKey(name) ) {
                FishAmountList.Add(name, 1);
            }
            FishAmountList[name]--;
        }

        /// <summary>
        /// Eat the target / monitors the moving
        /// </summary>
        protected virtual void EatTarget() {
            if ( TargetToEat != null ) {
                var n = TargetToEat.Position - this.Position;
                var r = n.magnitude;
                RaycastHit hit;
                if ( UnityEngine.Random.Range(0, 100) < 10 * Settings.Gameplay.Speed && Physics.Raycast(new Ray(this.Position, n.normalized), out hit, r, 256)) {
                    TargetToEat = null;
                    return;
                }
                if ( UnityEngine.Random.Range(0, 100) < 33 * Skill * Settings.Gameplay.Speed ) {
                    TargetRotation = Quaternion.LookRotation(n, Vector3.up);
                }
                if ( Vector3.Angle(Forward, TargetToEat.Position - Position) > 35f ) {
                    // This off-angle branch uses a 0.35 scale cut, while the close-range branch
                    // below uses EAT_SCALE.
                    if ( TargetToEat is Food || TargetToEat.Scale < Scale * 0.35f ) {
                        Cast(DamageAction, false);
                        Cast(ConsumeAction, true);
                    }
                    else {
                        Cast(DamageAction, true);
                        Cast(ConsumeAction, false);
                    }
                    return;
                }
                if ( r > 2f * this.Scale && Energy > 0.9f ) {
                    IsSwimming = true;
                    IsSprinting = true;
                }
                else if ( Energy < 0.2f ) {
                    IsSprinting = false;
                }
                if ( r <= 5f * this.Scale ) {
                    IsSwimming = true;
                    if ( Action == null && UnityEngine.Random.Range(0, 100) < 10 ) {
                        if ( TargetToEat is Food || TargetToEat.Scale < Scale * EAT_SCALE ) {
                            Cast(DamageAction, false);
                            Cast(ConsumeAction, true);
                        }
                        else {
                            Cast(DamageAction, true);
                            Cast(ConsumeAction, false);
                        }
                    }
                    else if ( _eater.thingsIn.Contains(TargetToEat) ) {
                        Cast(DamageAction, false);
                        Cast(ConsumeAction, false);
                    }
                }
                if ( UnityEngine.Random.Range(0f, 100f) < 3 * Settings.Gameplay.Speed ) {
                    Cast(DamageAction, false);
                    Cast(ConsumeAction, false);
                    TargetToEat = null;
                }
            }
            else {
                Cast(DamageAction, false);
                RandomMovement(1);
            }
        }

        /// <summary>
        /// Impact force is relative speed / ((2.5 + scale^2) * 2). At scale 1 the divisor is 7, so
        /// a 10 unit/s hit gives 1.43 and stuns for 1.43 s (capped at 3). Above 0.7, a collision
        /// sound plays at volume up to 0.1.
        /// </summary>
        protected virtual void OnCollisionEnter(Collision collision) {
            float force = collision.relativeVelocity.magnitude / ((2.5f + (_scale * _scale)) * 2f);
            if ( force > 1.3f && !Stunned ) {
                Stun(Mathf.Clamp(force, 0, 3f));
            }
            if ( force > 0.7f ) {
                Monosingleton<Audiomanager>.Instance.PlaySoundEffect("collision", Position, Mathf.Clamp(force * 0.5f, 0f, 0.1f));
            }
        }

        /// <summary>
        /// Takes the first visible Food in list order that the diet flags allow; non-food things
        /// are never chosen here.
        /// </summary>
        protected virtual void FindTargetToEat() {
            for ( int i = 0; i < Radius.thingsIn.Count ; i++ ) {
                var t = Radius.thingsIn[i];
                var f = t as Food;
                if ( f == null ) {
                    continue;
                }
                if ( (f is Plancton || f is GiantPlankton) && !EatsPlancton) continue;
                if ( f is Bone && !EatsBones ) continue;
                if ( f is GameLogic.Things.Foods.Shrimp && !EatsShrimps ) continue;
                if ( f is Meat && !EatsMeat ) continue;
                if ( f is Insect && !EatsInsects ) continue;
                if ( f is GameLogic.Things.Foods.Bumph && !EatsBumphs ) continue;
                var n = f.Position - this.Position;
                var r = n.magnitude;
                RaycastHit hit;
                if ( Physics.Raycast(new Ray(this.Position, n.normalized), out hit, r, 256) ) {
                    continue;
                }
                TargetToEat = f;
                break;
            }
        }

        /// <summary>
        /// Any damage sets the AI to flee the attacker, overriding a current hunt.
        /// </summary>
        public override void TakeDamage(float damage, ActiveThing Attacker) {
            base.TakeDamage(damage, Attacker);
            state = State.Escaping;
            TargetToEscape = Attacker;
            Anger = Mathf.Clamp(Anger - 1, -1, 1);
            Pain += 2;
            EyeSlide -= 0.3f;
        }

        protected virtual void RandomMovement(float ACTION = 1) {
            if ( UnityEngine.Random.Range(0f, 100f) < 5f * Settings.Gameplay.Speed ) {
                IsSwimming = true;
            }
            if ( UnityEngine.Random.Range(0f, 100f) < 20f * Settings.Gameplay.Speed * Skill ) {
                var vec = TargetRotation.eulerAngles;
                // Jitters yaw and pitch by up to 25 degrees, tilts slightly toward Home (aimed one
                // unit above it), then moves halfway to that result.
                TargetRotation = Quaternion.Lerp(TargetRotation, Quaternion.Lerp(Quaternion.Euler(new Vector3(vec.x + UnityEngine.Random.Range(-25f, 25f), vec.y + UnityEngine.Random.Range(-25f, 25f), vec.z)), Quaternion.LookRotation(Home - Position + Vector3.up), 0.1f - this.RoamStrenght), 0.5f);
            }
            if ( IsSwimming && UnityEngine.Random.Range(0f, 100f) < 5f * Settings.Gameplay.Speed ) {
                IsSwimming = false;
            }
        }

        /// <summary>
        /// Invoked after a start cast that spawned an action and after a non-start cast that
        /// matched the action's type.
        /// </summary>
        public Action<ThingAction.Type, bool> OnCast;

        public ThingAction.Type DamageAction;

        public ThingAction.Type ConsumeAction = ThingAction.Type.Eat;

        public bool IsPlayable = true;

        /// <summary>
        /// A start request spawns an action only when none is active, parenting it at 0.66 scale. A
        /// non-start request calls Continue only if the active action has type t. Only the local
        /// player plays the action's animation and activates its children.
        /// </summary>
        public void Cast(ThingAction.Type t, bool start) {
            if ( start ) {
                if ( Action == null ) {
                    Action = ThingActions.Spawn(t);
                    Action.transform.parent = transform;
                    Action.transform.localRotation = Quaternion.identity;
                    Action.transform.localScale = Vector3.one * 0.66f;
                    Action.Thing = this;
                    Action.transform.localPosition = Vector3.zero;
                    Action.gameObject.SetActive(true);

                    if(IsMyPlayer) { 
                        Action.GetComponent<Animation>().Play();
                        for(int i = 0;i < Action.transform.childCount;i++) {
                            Action.transform.GetChild(i).gameObject.SetActive(true);
                        }
                    }
                    if ( OnCast != null ) {
                        OnCast(t, start);
                    }
                }
            }
            else {
                if ( Action != null && Action._Type == t ) {
                    Action.Continue();

                    if ( OnCast != null ) {
                        OnCast(t, start);
                    }
                }
            }
        }

        /// <summary>
        /// Live instance count per prefab name, shared across all entities.
        /// </summary>
        public static Dictionary<string, int> FishAmountList = new Dictionary<string, int>();

    }
}
