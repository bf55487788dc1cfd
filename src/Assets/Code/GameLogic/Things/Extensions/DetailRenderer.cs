/*
 * Builds high and low detail render variants for an animated entity. SetupDetailRenderers finds a
 * SkinnedMeshRenderer under the Animation's transform and marks it as the HD variant. It then
 * creates a static copy named LowDetail with the same mesh, material, local position and scale,
 * rotated -90 on X. Awake registers a component with its serialized Main entity when one is set.
 */
using UnityEngine;
using Assets.Code.GameLogic.Things.Crabs;

namespace Assets.Code.GameLogic.Things.Extensions
{
    public class DetailRenderer : MonoBehaviour
    {
        public bool HD;

        [SerializeField]
        private LivingEntity Main;

        void Awake()
        {
            if (this.Main != null)
            {
                this.Main.AddDetailRenderer(this);
            }
        }

        public static DetailRenderer[] SetupDetailRenderers(LivingEntity e, Animation a)
        {
            // Index 0 always holds the HD variant and index 1 the LowDetail one.
            DetailRenderer[] renderers = new DetailRenderer[2];
            SkinnedMeshRenderer rend = null;

            // With five or fewer children, only direct children are searched and the first skinned
            // mesh wins; otherwise GetComponentInChildren searches the whole subtree.
            if (a.transform.childCount <= 5)
            {
                for (int i = 0; i < a.transform.childCount; i++)
                {
                    rend = a.transform.GetChild(i).GetComponent<SkinnedMeshRenderer>();
                    if (rend != null)
                        break;
                }
            }
            else
            {
                rend = a.GetComponentInChildren<SkinnedMeshRenderer>();
            }
            if (rend == null)
                throw new System.Exception("Unable to find skinned mesh renderer");


            // AddComponent runs Awake at once while Main is still unset, so these components are
            // not registered there; the caller receives them through the returned array.
            renderers[0] = rend.gameObject.AddComponent<DetailRenderer>();
            renderers[0].HD = true;

            renderers[1] = new GameObject("LowDetail").AddComponent<DetailRenderer>();
            renderers[1].HD = false;
            // Shares the mesh asset without baking it, so the LowDetail copy shows the unanimated
            // mesh.
            renderers[1].gameObject.AddComponent<MeshFilter>().sharedMesh = rend.sharedMesh;
            renderers[1].gameObject.AddComponent<MeshRenderer>().sharedMaterial = rend.sharedMaterial;

            renderers[1].transform.parent = a.transform;
            renderers[1].transform.localPosition = rend.transform.localPosition;
            renderers[1].transform.localScale = rend.transform.localScale;
            renderers[1].transform.localEulerAngles = new Vector3(-90f, 0f, 0f);

            return renderers;
        }

    }
}
