/*
 * Rebuilds the creature selection list each time it is enabled, cloning a template
 * FishSelectButton. It loads every LivingEntity under the NPCS resources folder and sorts them by
 * cost. It keeps those the current map spawns, that are playable and that match the Predators or
 * Crabs toggles. Each clone gets a name, a coloured price and a small animated copy of the
 * creature's model, stacked downward.
 */
using System;
using System.Collections.Generic;
using Assets.Code.GameLogic.Things.SpecialFishes;
using Assets.Code.GameLogic.Things.Crabs;
using Assets.Code.Maps;
using UnityEngine;

namespace Assets.Code.UI.Extensions
{
	public class FishSelectFilterButton : MonoBehaviour
	{
		[SerializeField]
		private FishSelectButton exampleButton;

		public bool Predators = true;

		public bool Crabs;

		private void OnEnable()
		{
			// Clears buttons left from a previous enable but spares the template. Destroy is
			// deferred to the end of the frame, so childCount and the indices stay stable during
			// the loop.
			for (int i = 0; i < base.transform.GetChild(0).childCount; i++)
			{
				GameObject gameObject = base.transform.GetChild(0).GetChild(i).gameObject;
				if (gameObject != exampleButton.gameObject)
				{
					UnityEngine.Object.Destroy(gameObject);
				}
			}
			// Activated so its clones start active, and deactivated again once the list is built.
			exampleButton.gameObject.SetActive(value: true);
			Vector3 offset = Vector3.zero;
			List<LivingEntity> list = new List<LivingEntity>();
			list.AddRange(Resources.LoadAll<LivingEntity>("NPCS"));
			// Ascending cost, so the cheapest creatures come first.
			list.Sort(delegate(LivingEntity fish, LivingEntity fish1)
			{
				return fish.Cost.CompareTo(fish1.Cost);
			});
			foreach (LivingEntity item in list)
			{
				if (Map.Instance.ActiveSpawns.ContainsKey(item) && item != null && item.IsPlayable)
				{
					bool isPredator = item is Predator;
					bool isCrab = item is Crab;
					// An entity of both kinds is listed once if either toggle matches.
					if ((isPredator && Predators) || (isCrab && Crabs))
					{
						FishSelectButton component = UnityEngine.Object.Instantiate(exampleButton.gameObject).GetComponent<FishSelectButton>();
						component.transform.parent = exampleButton.transform.parent;
						component.transform.localPosition = exampleButton.transform.localPosition + offset;
						component.transform.localScale = Vector3.one;
						// Each entry sits 3 units below the last, so the fourth is at the template
						// position minus 9 in y.
						offset += new Vector3(0f, -3f, 0f);
						component.ThisLivingEntity = item;
						// A cost of 0 shows as Free.
						component.PriceLabel.text = ((item.Cost != 0) ? (string.Empty + item.Cost) : "Free");
						// Red when unaffordable, yellow at exactly the cost, green above it: 50
						// coins against cost 50 gives yellow.
						if (PlayerCurrency.Amount < item.Cost)
						{
							component.PriceLabel.color = Color.red;
						}
						if (PlayerCurrency.Amount == item.Cost)
						{
							component.PriceLabel.color = Color.yellow;
						}
						if (PlayerCurrency.Amount > item.Cost)
						{
							component.PriceLabel.color = Color.green;
						}
						component.GetComponent<tk2dTextMesh>().text = item.name;
						// The creature's first child is copied as the preview, scaled by 3 and
						// placed to the left of the label.
						GameObject model = UnityEngine.Object.Instantiate(item.transform.GetChild(0).gameObject);
						model.transform.parent = component.transform;
						model.transform.localScale = Vector3.one * 3f;
						model.transform.localEulerAngles = new Vector3(0f, 0f, 0f);
						model.transform.localPosition = new Vector3(-2f, 0f, 10f);
						model.GetComponent<Animation>().Play("Idle");

                        // Moves every part of the preview, inactive ones included, to the button's
                        // layer so it is drawn with the button.
                        Transform[] objects = model.GetComponentsInChildren<Transform>(true);
						foreach (Transform transform2 in objects)
						{
							transform2.gameObject.layer = exampleButton.gameObject.layer;
						}

                        // Each LOD group is replaced by its first child, moved up to the group's
                        // parent and reset in position and scale. The rest of the group is
                        // destroyed with it.
                        LODGroup[] lods = model.GetComponentsInChildren<LODGroup>(true);
                        foreach (LODGroup lod in lods)
                        {
                            Transform transform = lod.transform.GetChild(0);
                            transform.parent = lod.transform.parent;
                            transform.localPosition = Vector3.zero;
                            transform.localScale = Vector3.one;
                            UnityEngine.Object.Destroy(lod.gameObject);
                        }
                    }
				}
			}
			exampleButton.gameObject.SetActive(value: false);
		}

		private void OnClick()
		{
		}
	}
}
