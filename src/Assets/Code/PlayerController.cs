/*
 * Ties the local player's input, camera and HUD popups to the LivingEntity on the same GameObject.
 * Start takes the entity over from network interpolation and AI and subscribes popup handlers to
 * its events. Update places the camera from Scroll, keeps it clear of layer-8 geometry and on the
 * player's side of the water line, and turns the entity with the mouse. FixedUpdate turns held
 * keys into casts, sprinting and swimming, and when a Player connection exists it sends that state
 * to the server.
 */
using System;
using System.Linq;
using UnityEngine;
using Assets.Code.GameLogic.Net.Packets;
using Assets.Code.Things;
using Assets.Code.GameLogic.Net;
using UnityStandardAssets.ImageEffects;
using Assets.Code.UI.Settings;
using Assets.Code.UI;
using Assets.Code.GameLogic.Things.Actions;
using Assets.Code.Maps;

namespace Assets.Code
{
    public class PlayerController : MonoBehaviour
    {
        Camera Camera;

        /// <summary>
        /// Zoom factor for the third-person offset; values below 0.5 switch the setter to first
        /// person.
        /// </summary>
        private float _scroll = 1;
        Vector3 CameraLookAtPoint;
        Vector3 targetRot = Vector3.zero;
        public LivingEntity CurrentLivingEntity;

        public static PlayerController Instance { get; set; }

        Vector3 defaultBackCamera;
        Vector3 defaultFrontCamera;

        /// <summary>
        /// Update assigns this three times every frame even without input, so this setter runs each
        /// frame, including its renderer loop and camera parenting.
        /// </summary>
        private float Scroll
        {
            get { return _scroll; }
            set
            {
                _scroll = value;

                if (value < 0.5f)
                {
                    // Any value below 0.5 is pinned to 0.45, so zooming further in does nothing,
                    // and a single 0.1 wheel step up (to 0.55) returns to third person.
                    _scroll = 0.45f;

                    // Hides the player's own model in first person, except particle renderers.
                    foreach (var rend in GetComponentsInChildren<Renderer>())
                    {
                        if (rend is ParticleRenderer)
                            continue;
                        rend.enabled = false;
                    }
                    // Parenting at the player's origin makes the camera follow without Update
                    // moving it; it then looks five units ahead with the player's up.
                    Camera.transform.parent = transform;
                    Camera.transform.localPosition = new Vector3(0, 0, 0);

                    Camera.transform.LookAt( transform.position + transform.forward*5 , transform.up);
                        

                }
                else
                {
                    CameraLookAtPoint = transform.position + transform.forward;
                    Camera.transform.parent = null;
                    foreach (var rend in GetComponentsInChildren<Renderer>())
                    {
                        rend.enabled = true;
                    }
                }
            }
        }

        protected void Start()
        {
            Instance = this;


            Camera = Camera.main;
            defaultBackCamera = Vector3.back + Vector3.up;
            defaultFrontCamera = Vector3.forward * 2f;

            CurrentLivingEntity = GetComponent<LivingEntity>();
            // Local physics must move the player's body, so network interpolation is switched off
            // and the rigidbody made non-kinematic.
            if (CurrentLivingEntity.GetComponent<NetworkInterpolator>() != null)
            {
                CurrentLivingEntity.GetComponent<NetworkInterpolator>().enabled = false;
                CurrentLivingEntity.rigidbody.isKinematic = false;
            }

            // On death, damage popups stop. When there is no Player connection, the component
            // destroys itself once health is below zero, which sets the respawn timer in
            // OnDestroy.
            CurrentLivingEntity.OnDeath += () =>
            {
                CurrentLivingEntity.OnTakeDamage -= TakeDamage;
                if (!Player.Exists && CurrentLivingEntity.Health < 0)
                    Destroy(this);
                return;
            };
            CurrentLivingEntity.OnGrow += Grow;
            CurrentLivingEntity.OnDealDamage += DealDamage;
            CurrentLivingEntity.OnTakeDamage += TakeDamage;
            CurrentLivingEntity.OnExperience += Experience;
            CurrentLivingEntity.OnLevel += LevelUp;
            CurrentLivingEntity.OnStun += Stun;
            
            // Player-driven flag; the collision and group-help checks in Predator, Nilin and Bibos
            // test it and leave such entities alone.
            CurrentLivingEntity.IsContolledExternaly = true;
            CurrentLivingEntity.IsMyPlayer = true;
            CurrentLivingEntity.MaxSwimVolume = 0.3f;

            // The cast forwarder is added only if a Player connection exists at Start.
            if (Player.Exists)
                CurrentLivingEntity.OnCast += (ThingAction.Type type, bool b) => Player.Instance.SendToServer(new CastPacket(type, b));

            CameraLookAtPoint = transform.position + transform.forward;
            Camera.GetComponent<DepthOfField>().focalTransform = transform;

            MyLevel.Instance.TextMesh.text = "1";

            Map.Instance.GetComponentInChildren<MapQuadTree>().ForceRefresh();
        }

        protected void Update()
        {
            if (!PlaytimeMenu.STATE)
                return;

          

            if (Scroll >= 0.5)
            {
                var target = Vector3.zero;

                // Holding the middle button snaps the camera to two units ahead times Scroll.
                // Otherwise it eases at 3 × deltaTime toward the back-and-up offset, e.g. (0, 2,
                // -2) in the player's frame at Scroll 2.
                if (Input.GetMouseButton(2))
                    target = transform.position + transform.rotation * defaultFrontCamera * (Scroll < 0.3f ? -0.1f : Scroll);
                else
                    target = Vector3.Lerp(Camera.transform.position, transform.position + transform.rotation * defaultBackCamera * (Scroll < 0.3f ? -0.1f : Scroll), Time.deltaTime * 3f);


                Camera.transform.position = target;

            }
            else
                defaultBackCamera = Vector3.forward + Vector3.up;

            RaycastHit hit;
            // Ray from the player toward the camera on layer 8 only; a hit pulls the camera in to
            // the hit point so geometry does not sit between them.
            if (Physics.Raycast(transform.position, Camera.transform.position - transform.position, out hit, Vector3.Distance(Camera.transform.position, transform.position), 1 << 8))
            {
                Camera.transform.position = hit.point;
            }
            var pos = Camera.transform.position;
            // Keeps the camera at least 0.2 units on the same side of WaterLevel as the player.
            if (transform.position.y > ActiveThing.WaterLevel)
                if (pos.y < ActiveThing.WaterLevel + 0.2f)
                    pos.y = ActiveThing.WaterLevel + 0.2f;

            if (transform.position.y < ActiveThing.WaterLevel)
                if (pos.y > ActiveThing.WaterLevel - 0.2f)
                    pos.y = ActiveThing.WaterLevel - 0.2f;

            Camera.transform.position = pos;
            // Field of view widens with speed: 60 + 6 × Magnitude, clamped to 60..100 and eased at
            // 5 × deltaTime, so Magnitude 5 aims at 90.
            Camera.fieldOfView = Mathf.Lerp(Camera.fieldOfView, Mathf.Clamp(60 + CurrentLivingEntity.Magnitude * 6, 60, 100), Time.deltaTime * 5);
        

            if (Scroll >= 0.5)
            {
                CameraLookAtPoint = transform.position + transform.forward;
                Camera.transform.LookAt(CameraLookAtPoint, Vector3.Lerp(Camera.transform.up, transform.up, 0.1f));
            }
            Scroll += Input.mouseScrollDelta.y / 10f;

            Scroll += Input.GetKeyDown(KeyCode.KeypadPlus) ? 0.5f : 0;
            Scroll += Input.GetKeyDown(KeyCode.KeypadMinus) ? -0.5f : 0;

            var toEuler = Quaternion.Euler(new Vector3(-Input.GetAxis("Mouse Y"), Input.GetAxis("Mouse X")));
            defaultBackCamera = Vector3.back + Vector3.up;

            // Mouse deltas become a pitch/yaw rotation applied in the entity's own frame. The turn
            // per frame is capped at deltaTime × (0.5 + MouseIntensity) × 1000 degrees, e.g. 16
            // degrees at deltaTime 0.016 and intensity 0.5.
            CurrentLivingEntity.TargetRotation = Quaternion.RotateTowards(CurrentLivingEntity.TargetRotation, CurrentLivingEntity.TargetRotation * toEuler, Time.deltaTime * (0.5f + Controls.Instance.MouseIntensity) * 1000);
        }

        void OnDrawGizmos()
        {
            Gizmos.DrawRay(transform.position, transform.forward);
        }
        protected void FixedUpdate()
        {
            if (!PlaytimeMenu.STATE)
                return;


            // Both actions are cast every physics step with their key's held state, so releases
            // are reported too.
            CurrentLivingEntity.Cast(CurrentLivingEntity.ConsumeAction, Input.GetKey((KeyCode)Controls.Instance.Get(Controls.Setting.Action0)));
            CurrentLivingEntity.Cast(CurrentLivingEntity.DamageAction, Input.GetKey((KeyCode)Controls.Instance.Get(Controls.Setting.Action1)));
            CurrentLivingEntity.IsSprinting = Input.GetKey((KeyCode)Controls.Instance.Get(Controls.Setting.Sprint));

            #region Swim up
            var pos = transform.position;

            // Above height 10, swimming is forced off and everything below is skipped, including
            // the server update.
            if (pos.y > 10)
            {   
                CurrentLivingEntity.IsSwimming = false;
                return;
            }

            if (Input.GetKey((KeyCode)Controls.Instance.Get(Controls.Setting.Forward)))
            {
                CurrentLivingEntity.IsSwimming = true;
            }
            else
            {
                CurrentLivingEntity.IsSwimming = false;
            }
            // Reversing works only without a Player connection. It adds backward velocity scaled
            // by MovemSpeed and (0.5 + Scale / 2), a factor of 1 at Scale 1.
            if (Input.GetKey((KeyCode)Controls.Instance.Get(Controls.Setting.Backward)) && !Player.Exists)
            {
                CurrentLivingEntity.rigidbody.velocity += -transform.forward * Time.deltaTime * CurrentLivingEntity.MovemSpeed * (0.5f + CurrentLivingEntity.Scale / 2) * 1f;
            }
            if (Player.Exists)
            {
                var packet = new ClientPlayStatePacket()
                {
                    IsSwimming = CurrentLivingEntity.IsSwimming,
                    IsSprinting = CurrentLivingEntity.IsSprinting,
                    Position = CurrentLivingEntity.transform.position,
                    Rotation = CurrentLivingEntity.transform.rotation.eulerAngles,
                };

                Player.Instance.SendToServer(packet);
            }

            #endregion
        }

        public void Grow(float amount)
        {   
            // Shows the amount times 100 with one decimal: 0.0123 gives (int)12.3 = 12, then 1.2,
            // so "+1.2" is shown.
            BonusROOT.Instance.Show(Color.green, "+" + (int)(amount*1000) / 10f);
        }

        public void DealDamage(ActiveThing thing, float damage)
        {
            // The last thing hit becomes the HUD target. Food always shows 0, and other damage
            // shows damage × 100 truncated, e.g. 0.255 shows 25.
            if (Target.Instance != null)
                Target.Instance.Thing = thing;
            
            if (thing is Food)
                BonusROOT.Instance.Show((Color.red + Color.yellow) / 2f, "0");
            else
                BonusROOT.Instance.Show((Color.red + Color.yellow) / 2f, string.Empty + (int)(damage * 100));
        }

        public void TakeDamage(float damage, ActiveThing attacker)
        {
            BonusROOT.Instance.ShowBlood();
            BonusROOT.Instance.Show(Color.red, "-" + (int)(damage*100));
        }

        public void Stun(float t) 
        {
            BonusROOT.Instance.Show(Color.yellow, "stunned: " + (int)t + "s");
        }

        public void Experience(float val)
        {
            // Shown as × 2000 truncated, so 0.0105 gives 21. The int Random.Range shifts the popup
            // by a whole number from -4 to 3.
            val = (int)(val *2000f);

            BonusROOT.Instance.Show(Color.white, "+"+val+" xp.", (MyExperience.Instance.transform.position + Vector3.forward + Vector3.up + Vector3.right*UnityEngine.Random.Range(-4, 4)), 1.25f, 1.1f);
        }

        public void LevelUp(int val)
        {
            BonusROOT.Instance.Show(Color32.Lerp(Color.white, Color.blue, 0.25f), "Level UP!", MyExperience.Instance.transform.position + Vector3.forward, 1.5f, 2);
            MyLevel.Instance.TextMesh.text = string.Empty + val;
        }

        private void OnDestroy()
        {
            // The camera is unparented so that destroying the player object in first person does
            // not destroy the camera with it.
            MyFishState.RespawnTimer = 6;
            if (Camera != null)
                Camera.transform.parent = null;
        }
    }
}
