/*
 * An egg that hatches the LivingEntity it holds. Assigning Entity disables it, stops its colliders
 * from hitting the egg, makes its body kinematic and parents it at the egg's origin. Each Update
 * then grows the egg and pins the entity in place. Once the egg's scale exceeds the entity's, the
 * entity is re-enabled and released to the map root. A Fish gets the egg's position as its Home.
 * The entity is stunned for 5 seconds and the egg is removed.
 */
using UnityEngine;
using Assets.Code;
using Assets.Code.Things;
using Assets.Code.GameLogic.Things;
using Assets.Code.Maps;

public class EggSphere : ActiveThing
{
    private LivingEntity _entity;
    public LivingEntity Entity { get { return this._entity; }
        set
        {
            this._entity = value;
            this._entity.enabled = false;

            var col = this.GetComponent<Collider>();
            foreach (var c in this._entity.GetComponentsInChildren<Collider>())
            {
                Physics.IgnoreCollision(c, col);
            }

            this._entity.rigidbody.isKinematic = true;
            this._entity.transform.parent = this.transform;
            this._entity.transform.localPosition = Vector3.zero;
            this._entity.transform.localRotation = Quaternion.identity;
            // Unit local scale makes the entity inherit the egg's size, so it visibly grows with
            // the egg.
            this._entity.transform.localScale = Vector3.one;
        } 
    }
    
    /// <summary>
    /// Growth per second: an egg at 0.2 passes an entity of scale 1 after (1 - 0.2) / 0.2 = 4 s.
    /// </summary>
    public float TimeRatio = 0.2f;
    protected override void Update()
    {
        if(Entity != null)
        {
            this.Scale += Time.deltaTime * TimeRatio;
            // Re-pinned every frame so the kinematic child stays centred while the egg grows.
            this.Entity.transform.localPosition = Vector3.zero;
            this.Entity.transform.localRotation = Quaternion.identity;
            if(this.Scale > this.Entity.Scale)
            {
                this.Entity.enabled = true;
                this.Entity.rigidbody.isKinematic = false;
                this.Entity.transform.parent = Map.Instance.Root.transform;
                var fish = this.Entity as Fish;
                if(fish != null)
                {
                    fish.Home = this.transform.position;
                }
                this.Entity.Stun(5f);
                this.Remove();
            }
        }
    }
}
