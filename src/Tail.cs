/*
 * Makes a tail segment lag behind its own past rotation. Each LateUpdate records the current world
 * rotation in a history of memory entries, then turns the segment partway toward the oldest entry,
 * by at most MaxDegree. Start registers the segment with the parent LivingEntity, and the segment
 * moves only while that entity is alive.
 */
using Assets.Code;
using UnityEngine;

public class Tail : MonoBehaviour
{
    [HideInInspector] public LivingEntity Thing;
    private Quaternion Default;
    private Quaternion[] Positions;
    private float Lerp;

    public Vector3 lookVector = new Vector3(0, 1, 0);
    public Vector3 directionVector = new Vector3(0, 0, 1);
    public float MaxDegree = 45;
    public float strenght = 0.75f;
    public int memory = 10;

    void Start()
    {
        Thing = GetComponentInParent<LivingEntity>();

        if (Thing != null)
        {
            Thing.AddTail(this);
            Default = transform.rotation;
        }
    }

    void OnEnable()
    {
        // The history is allocated once. Every enable refills it with the current rotation, so the
        // tail does not swing toward stale entries.
        if (Positions == null)
        {
            Positions = new Quaternion[memory];
        }

        for (int i = 0; i < memory; i++)
        {
            Positions[i] = transform.rotation;
        }
    }

    void LateUpdate()
    {
        if (Thing != null && !Thing.Dead)
        {
            var one = transform.rotation;
            Push();
            Positions[0] = one;

            // The segment eases toward the oldest rotation, capped at MaxDegree. With strenght
            // 0.75 and MaxDegree 45, an oldest entry 60° away gives a step of about 0.75 × 45 ≈
            // 34°.
            transform.rotation = Quaternion.Lerp(one, Quaternion.RotateTowards(one, Positions[memory - 1], MaxDegree), strenght);
        }
    }

    void Push()
    {
        // Shifts the history one slot older and drops the oldest entry; LateUpdate then stores the
        // newest rotation at index 0.
        for (int i = memory - 1; i >= 1; i--)
        {
            Positions[i] = Positions[i - 1];
        }
    }
}
