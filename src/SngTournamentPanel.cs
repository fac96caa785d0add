/*
 * Loads the sit-and-go lobby details each time the panel opens and lets the player pick one of its
 * stakes with a slider. The slider's value, cast to an int, is the index into the stakes list.
 * Moving the slider refreshes the buy-in and three payout labels. Taking a seat passes the chosen
 * small blind to the lobby panel and switches to the Texas game panel.
 */
using UnityEngine.SceneManagement;
using UnityEngine;
using UnityEngine.UI;
using BestHTTP.SocketIO;
using BestHTTP.SocketIO.Events;
using SimpleJSON;

public class SngTournamentPanel : Singleton<SngTournamentPanel>
{
    #region Public Data Members
    public Slider sliderSng;
    public Text txtBuyin;
    public Text txtFirstPlace;
    public Text txtSecondPlace;
    public Text txtThirdPlace;
    #endregion

    #region Private Data Members
    [Space(25)]
    [Header("S-N-G Details")]
    [SerializeField]
    private LobbyDetailResponse sngLobbyDetail;
    #endregion

    #region Unity System Methods
    private void OnEnable()
    {
        UIManager.Instance.DisplayLoader("Please wait..");
        PokerAPIManager.Instance.GetLobbyDetails(OnLobbyDetailReceived);
    }

    private void OnDisable()
    {

    }
    #endregion

    #region Lobby Detail Methods
    private void OnLobbyDetailReceived(Socket socket, Packet packet, params object[] args)
    {
        UIManager.Instance.HideLoader();
        Log(packet.ToString());
        JSONArray jArray = new JSONArray(packet.ToString());
        PokerEventResponse<LobbyDetailResponse> resp = JsonUtility.FromJson<PokerEventResponse<LobbyDetailResponse>>(jArray.getString(0));
        // On a failed status, the previous details and slider are left as they were.
        if (!resp.status.Equals("success"))
        {
            UIManager.Instance.DisplayMessagePanel(resp.message, () => { });
            return;
        }

        sngLobbyDetail = resp.result;
        SetSngSlider();
    }
    #endregion

    #region Slider Methods
    public void OnSliderValueChanged()
    {
        // The value is truncated to an int index; with 4 stakes, SetSngSlider gives a range of 0
        // to 3.
        int index = (int)sliderSng.value;

        txtBuyin.text = MyExtension.ConvertToCommaSeparatedValue(sngLobbyDetail.stacks[index].buyin);
        txtFirstPlace.text = MyExtension.ConvertToCommaSeparatedValue(sngLobbyDetail.stacks[index].firstPayOut);
        txtSecondPlace.text = MyExtension.ConvertToCommaSeparatedValue(sngLobbyDetail.stacks[index].secondPayOut);
        txtThirdPlace.text = MyExtension.ConvertToCommaSeparatedValue(sngLobbyDetail.stacks[index].thirdPayOut);
    }

    public void AddSliderValue(int val)
    {
        // Unity's Slider clamps the new value to its minimum and maximum, so stepping past either
        // end stays on the first or last stake.
        sliderSng.value = sliderSng.value + val;
    }
    #endregion

    #region Button Methods
    public void OnSeatButtonTap()
    {
        int index = (int)sliderSng.value;
        // The blind is handed over before the lobby closes and the game panel opens.
        UIManager.Instance.lobbyPanel.selectedBlindAmount = sngLobbyDetail.stacks[index].smallBlind;
        UIManager.Instance.lobbyPanel.Close();
        UIManager.Instance.texasGamePanel.Open();
    }
    #endregion

    #region Private Methods
    public LobbyDetailResponse.Stakes GetSelectedStake()
    {
        return sngLobbyDetail.stacks[(int)sliderSng.value];
    }

    private void SetSngSlider()
    {
        sliderSng.minValue = 0;
        // The range is set before the refresh so the labels read an index inside the list.
        sliderSng.maxValue = sngLobbyDetail.stacks.Count - 1;
        OnSliderValueChanged();
    }
    #endregion
}
