/*
 * Builds the tournament results list from a TournamentWinner, one row per winner, and then opens
 * the panel. Closing it also leaves the room through the Texas game panel. Rows are destroyed both
 * before each rebuild and whenever the panel is disabled, so results from earlier tournaments
 * never pile up.
 */
using BestHTTP.SocketIO;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class TournamentWinnerPanel : MonoBehaviour
{
    #region Public Data Members
    public TournamentWinnerObj tournamentWinnerPrefab;
    public Transform contentParent;
    #endregion

    #region Private Data Members
    private List<TournamentWinnerObj> winnerObjectList;
    #endregion

    #region Unity System Methods
    private void OnEnable()
    {
    }

    private void OnDisable()
    {
        DestroyAllObjects();
    }
    #endregion

    #region Private Methods
    public void DisplayTournamentWinners(TournamentWinner tournamentWinners)
    {
        DestroyAllObjects();
        winnerObjectList = new List<TournamentWinnerObj>();
        // Ranks follow list order starting at 1, so the third winner shows "3."; percentages get
        // "%" appended, so 25 shows as "25%".
        int rankCounter = 1;
        (tournamentWinners.winner).ForEach((obj) =>
        {
            TournamentWinnerObj item = Instantiate(tournamentWinnerPrefab);
            item.transform.SetParent(contentParent, false);
            item.Open();
            item.txtName.text = obj.playerName;
            item.txtChips.text = MyExtension.ConvertToCommaSeparatedValue(obj.amount);
            item.txtRank.text = (rankCounter++) + ".";
            item.txtPercentage.text = obj.winningPer + "%";
            item.DownloadProfileImage(obj.playerProfile);
            winnerObjectList.Add(item);
        });
        this.Open();
    }
    #endregion

    #region Button Methods
    public void OnCloseButtonTap()
    {
        this.Close();
        UIManager.Instance.texasGamePanel.LeaveFromRoom();
    }

    private void DestroyAllObjects()
    {
        // Does nothing until a list has been built.
        if (winnerObjectList != null)
        {
            winnerObjectList.ForEach((obj) =>
            {
                Destroy(obj.gameObject);
            });
            winnerObjectList = new List<TournamentWinnerObj>();
        }
    }
    #endregion
}
