/*
 * Draws the controlled entity's health each frame as a bar and a label. The bar's width is Health
 * / MaxHealth times the width captured at Start, and the label shows both values times 100,
 * truncated.
 */
using UnityEngine;

namespace Assets.Code.GameLogic.UI
{
    public class MyHealth : MonoBehaviour
    {
        public static MyHealth Instance;
        public tk2dTiledSprite tiled;
        public tk2dTextMesh label;
        private Vector2 maxTile;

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
                    // Example: Health 0.5, MaxHealth 1 and a 40-wide bar give width 20 and the
                    // label "50/100".
                    tiled.dimensions = new Vector2(entity.Health / entity.MaxHealth * maxTile.x, maxTile.y);

                    label.text = (int)(entity.Health * 100f) + "/" + (int)(entity.MaxHealth * 100f);
                }
            }
        }
    }
}
