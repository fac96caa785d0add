/*
 * Holds the pre-bet toggles a player can set ahead of their turn. OpenPreBet shows the panel only
 * while the player's own seat is playing, and GetSelectedPreBetButton reports the chosen option.
 * Disabling the panel clears every toggle, so a choice never carries over to the next opening.
 */
using UnityEngine;
using UnityEngine.UI;

public class PreBetButtonsPanel : MonoBehaviour
{
    public Toggle toggleCheck, toggleCall, toggleCallAny, toggleFold;

    private void OnEnable()
    {
        
    }

    private void OnDisable()
    {
        ResetToggles();
    }

    public void OpenPreBet(long minAmount)
    {
        PokerPlayer ownPlayer = UIManager.Instance.texasGamePanel.GetOwnPlayer();

        // A missing own player, or one whose status is not Playing, leaves the panel closed.
        if (ownPlayer != null && ownPlayer.status == PlayerStatus.Playing)
        {
            this.Open();
        }
    }

    /// <summary>
    /// If several toggles are on, the first in the order Check, Call, CallAny, Fold wins. With none
    /// on, it returns PreBet.None.
    /// </summary>
    public PreBet GetSelectedPreBetButton()
    {
        if (toggleCheck.isOn)
        {
            return PreBet.Check;
        }
        else if (toggleCall.isOn)
        {
            return PreBet.Call;
        }
        else if (toggleCallAny.isOn)
        {
            return PreBet.CallAny;
        }
        else if (toggleFold.isOn)
        {
            return PreBet.Fold;
        }
        else
        {
            return PreBet.None;
        }
    }

    public void ResetToggles()
    {
        toggleCall.isOn = toggleCallAny.isOn = toggleCheck.isOn = toggleFold.isOn = false;
    }
}
