/*
 * One entry in the creature selection list. Clicking it, when the player can afford the entity's
 * cost, makes it the shared selection, leaves spectating, turns the playtime menu on and kills the
 * player's current entity. Each physics step a button highlights its text and shows its first
 * child only while it is the selected one.
 */
using Assets.Code.GameLogic.Things.SpecialFishes;
using Assets.Code.GameLogic.Things.Crabs;
using Assets.Code.Maps;
using Assets.Code.UI;
using UnityEngine;

namespace Assets.Code.UI.Extensions
{
	public class FishSelectButton : MonoBehaviour
	{
		public LivingEntity ThisLivingEntity;

		public tk2dTextMesh PriceLabel;

		/// <summary>
		/// Static, so a single selection is shared by all buttons and compared in each one's
		/// FixedUpdate.
		/// </summary>
		public static LivingEntity CurrentlySelectedLivingEntity { get; private set; }

		private void Start()
		{
			GetComponent<tk2dUIItem>().OnClick += OnClick;
		}

		private void OnClick()
		{

			if (ThisLivingEntity.Cost <= PlayerCurrency.Amount)
			{
				CurrentlySelectedLivingEntity = ThisLivingEntity;
				SpectateButton.IsSpectating = false;
				PlaytimeMenu.Instance.Turn(state: true);
				if (PlayerController.Instance != null)
				{
					PlayerController.Instance.CurrentLivingEntity.TakeDamage(1000000f, PlayerController.Instance.CurrentLivingEntity);
				}
			}
		}

		private void FixedUpdate()
		{
			GetComponent<tk2dTextMesh>().color = ((CurrentlySelectedLivingEntity == ThisLivingEntity) ? Color.white : Color.gray);
			base.transform.GetChild(0).gameObject.SetActive(CurrentlySelectedLivingEntity == ThisLivingEntity);
		}
	}
}
