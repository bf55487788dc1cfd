/*
 * Enters spectator mode. It marks the player as spectating, switches the menu to play so spectator
 * controls apply, and kills the current fish with damage from itself.
 */
using Assets.Code;
using Assets.Code.UI;
using UnityEngine;

public class SpectateButton : MonoBehaviour
{
    /// <summary>
    /// True from the start, so PlaytimeMenu keeps the HUD hidden while it stays set.
    /// </summary>
    public static bool IsSpectating = true;

    private void CLick()
    {
        IsSpectating = true;
        PlaytimeMenu.Instance.Turn(true);

        if (PlayerController.Instance != null)
        {
            PlayerController.Instance.CurrentLivingEntity.TakeDamage(999999999, PlayerController.Instance.CurrentLivingEntity);
        }
    }
}
