/*
 * Lets the player request chips. On enable it labels the chip buttons from priceList. A tap asks
 * for confirmation before sending a chip request for the lobby's game type. The server reply is
 * shown in a message panel, and this panel closes once a success message is dismissed.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;

public class InAppPanel : Singleton<InAppPanel>
{

    #region INSPECTOR_VARIABLES

    public Text txtTitle;
    public List<Text> txtChipsList;
    public List<Text> txtPriceList;
    public List<long> priceList;
    public InputField customReq;
    #endregion

    #region PRIVATE_MEMBER_VARIABLES
    #endregion

    #region UNITY_CALLBACKS

    private void OnEnable()
    {
        // txtChipsList[i] is paired with priceList[i], so priceList needs at least as many entries
        // as txtChipsList.
        for (int i = 0; i < txtChipsList.Count; i++)
        {
            txtChipsList[i].text = priceList[i].ConvertToCommaSeparatedValue();
        }
    }

    private void OnDisable()
    {

    }

    #endregion

    #region PRIVATE_METHODS
    #endregion

    #region PUBLIC_METHODS
    #endregion

    #region BUTTON_TAPS
    public void OnRequestButtonTap(int index)
    {
        // Index 5 is the custom amount. The typed text must parse as a long or the tap does
        // nothing, and the parsed value overwrites priceList[5].
        if(index == 5)
        {
            long customChips;
            if (!long.TryParse(customReq.text, out customChips))
            {
                return;
            }
            priceList[index] = customChips;
        }
        Log("Request for chips  : " + priceList[index]);
        Debug.Log("Request for chips  : " + priceList[index]);

        long chips = priceList[index];

        string msg = "Your request for <color>[CHIPS]</color> chips will be sent. Are you sure?";
        msg = msg.Replace("[CHIPS]", chips.ConvertToCommaSeparatedValue());

        // The empty delegate means cancelling only dismisses the confirmation.
        UIManager.Instance.DisplayConfirmationPanel(msg, () =>
        {
            UIManager.Instance.DisplayLoader("Please wait..");
            // priceList[index] is read again when the user confirms, rather than using the chips
            // value captured above.
            PokerAPIManager.Instance.RequestForChips(UIManager.Instance.lobbyPanel.gameType, priceList[index], (socket, packet, args) =>
            {
                UIManager.Instance.HideLoader();

                JSONNode json = JSON.Parse(packet.ToString());
                PokerEventResponse resp = JsonUtility.FromJson<PokerEventResponse>(json[0].ToString());

                UIManager.Instance.DisplayMessagePanel(resp.message, () =>
                {
                     if (resp.status.Equals("success"))
                     {
                         this.Close();
                     }
                });

            });

        }, delegate { });

        SoundManager.Instance.PlayButtonSound();
    }

    public void OnCloseButtonTap()
    {
        this.Close();
        SoundManager.Instance.PlayButtonSound();
    }


    #endregion

    #region GETTER_SETTER_METHODS

    #endregion
}
