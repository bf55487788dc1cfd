/*
 * Scales a tiled bar's width by the controlled entity's Energy each frame, keeping its height. The
 * width set in the editor counts as the full bar, so Energy 0.25 on a 40-wide bar gives 10.
 */
using UnityEngine;

namespace Assets.Code.GameLogic.UI
{
    public class MyEnergy : MonoBehaviour
    {
        public tk2dTiledSprite tiled;
        private Vector2 maxTile;
        public static MyEnergy Instance;

        private void Awake()
        {
            Instance = this;
        }

        private void Start()
        {
            maxTile = tiled.dimensions;
        }

        private void Update()
        {
            if (PlayerController.Instance != null)
            {
                var entity = PlayerController.Instance.CurrentLivingEntity;
                if (entity != null)
                {
                    tiled.dimensions = new Vector2(entity.Energy * maxTile.x, maxTile.y);
                }
            }
        }
    }
}
