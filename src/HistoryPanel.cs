using System.Collections.Generic;
using BestHTTP.SocketIO;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The table's log, opened with the table's log button: players joining and leaving, each action
/// broadcast at the table, and the winners of each hand, one line each. The table turns it on when
/// it opens and clears it when it closes.
/// </summary>
public class HistoryPanel : MonoBehaviour
{
    #region Public Data Members

    public Text txtHistory;

    #endregion

    #region Setter/Getter Methods

    /// <summary>
    /// The connection's namespaces that tables use: Texas, Omaha and sit-and-go.
    /// </summary>
    private Socket[] TableSockets
    {
        get
        {
            UIManager ui = UIManager.Instance;
            return new Socket[] { ui.socketManager.Socket, ui.omahaSocket, ui.texasTournamentSocket };
        }
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Starts logging the actions broadcast at the table. It listens on each of the connection's
    /// table namespaces ("/", "/omaha", "/tournament"); only the table's own sends actions, and
    /// the log keeps only those of players seated at the table. Off before On, so never twice.
    /// </summary>
    public void TurnBroadcastOn()
    {
        foreach (Socket socket in TableSockets)
        {
            socket.Off("PlayerAction", OnPlayerActionReceived);
            socket.On("PlayerAction", OnPlayerActionReceived);
        }
    }

    /// <summary>
    /// The table closed: stops listening and clears the log.
    /// </summary>
    public void OnGameDisable()
    {
        foreach (Socket socket in TableSockets)
        {
            socket.Off("PlayerAction", OnPlayerActionReceived);
        }
        txtHistory.text = string.Empty;
    }

    /// <summary>
    /// A hand is over; a rule separates it from the next one.
    /// </summary>
    public void OnPokerResetGame()
    {
        AddLog("--------------------");
    }

    public void AddPlayerJoinLog(string playerName)
    {
        AddLog("<color=red>" + playerName + "</color> joined the table.");
    }

    public void AddPlayerLeftLog(string playerName)
    {
        AddLog("<color=red>" + playerName + "</color> left the table.");
    }

    /// <summary>
    /// Logs a winner's message, with the winning cards when the hand was shown down (null
    /// otherwise).
    /// </summary>
    public void StorePokerWinnerHistory(string message, List<string> bestCards)
    {
        if (bestCards != null && bestCards.Count > 0)
        {
            message += " (" + string.Join(" ", bestCards) + ")";
        }
        AddLog(message);
    }

    #endregion

    #region Private Methods

    private void AddLog(string line)
    {
        txtHistory.text += line + "\n";
    }

    /// <summary>
    /// Payload at index 2, as the table reads it. A check travels as a call of 0.
    /// </summary>
    private void OnPlayerActionReceived(Socket socket, Packet packet, params object[] args)
    {
        JSONArray jsonArray = new JSONArray(packet.ToString());
        PlayerAction action = JsonUtility.FromJson<PlayerAction>(jsonArray.getString(2));
        if (action == null || action.action == null)
        {
            return;
        }

        PokerPlayer player = UIManager.Instance.texasGamePanel.GetPlayerById(action.action.playerId);
        if (player == null)
        {
            return;
        }

        string amount = action.action.betAmount.ConvertToCommaSeparatedValue();
        string text;
        switch (action.action.action)
        {
            case PokerPlayerAction.Fold:
                text = "folded.";
                break;
            case PokerPlayerAction.Check:
                text = "checked.";
                break;
            case PokerPlayerAction.Call:
                text = action.action.betAmount == 0 ? "checked." : "called " + amount + ".";
                break;
            case PokerPlayerAction.Bet:
                text = (action.action.hasRaised ? "raised " : "bet ") + amount + ".";
                break;
            case PokerPlayerAction.Allin:
                text = "went all-in with " + amount + ".";
                break;
            default:
                text = action.action.action + " " + amount + ".";
                break;
        }

        AddLog("<color=red>" + player.playerInfo.playerName + "</color> " + text);
    }

    #endregion
}
