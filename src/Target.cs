/*
 * World-space marker that follows the ActiveThing assigned to Thing and faces the in-game camera.
 * It spins its sprite and shows the thing's name and its distance from the player. Assigning null
 * hides the marker; assigning a thing shows it and sizes it to that thing.
 */
using Assets.Code;
using Assets.Code.GameLogic;
using Assets.Code.Generic;
using Assets.Code.Things;
using UnityEngine;

public class Target : MonoBehaviour
{

	public static Target Instance;

	[SerializeField]
	private tk2dTextMesh distanceTextMesh;

	[SerializeField]
	private tk2dTextMesh nameTextMesh;

	[SerializeField]
	private Transform Sprite;

	[SerializeField]
	private Transform Arrow;

	private ActiveThing _thing;

	public ActiveThing Thing
	{
		get
		{
			return _thing;
		}
		set
		{
			// Reassigning the same thing does nothing, so the name and scale are not recomputed.
			if (_thing != value)
			{
				_thing = value;
				if (value != null)
				{
					nameTextMesh.text = value.name;
					base.gameObject.SetActive(value: true);
					// X is negated to mirror the marker. Food uses 1.1 times the thing's scale and
					// other things 0.6: food of scale 2 gives 2.2.
					base.transform.localScale = new Vector3(-1f, 1f, 1f) * (_thing.Scale * (Thing is Food ? 1.1f : 0.6f));
				}
				else
				{
					base.gameObject.SetActive(value: false);
				}
			}
		}
	}

	private void Awake()
	{
		Instance = this;
	}

	private void Update()
	{
		if (Monosingleton<InGameCamera>.Instance != null)
		{
			base.transform.LookAt(Monosingleton<InGameCamera>.Instance.transform);
		}
		if (Thing)
		{
			base.transform.position = Thing.transform.position;
			// Spins the sprite 30 degrees per second.
			Sprite.transform.localEulerAngles += new Vector3(0f, 0f, 30f) * Time.deltaTime;
			if (PlayerController.Instance != null)
			{
				// Truncates to two decimals, so 12.3456 is shown as 12.34m.
				distanceTextMesh.text = (float)(int)(Vector3.Distance(PlayerController.Instance.CurrentLivingEntity.transform.position, Thing.transform.position) * 100f) / 100f + "m";
			}
		}
	}
}
