/*
 * One row of the lobby's table list. GetTableInfo asks the server for the room by tableId, and the
 * reply fills the stored PokerTable and the row's labels, then re-runs the lobby's hide filters.
 * Selecting the row hands it to the lobby panel only once those details have loaded.
 */
using UnityEngine;
using UnityEngine.UI;
using BestHTTP.SocketIO.Events;
using BestHTTP.SocketIO;
using SimpleJSON;

public class TableRowObject : Singleton<TableRowObject> {

	#region Public Data Members
	public Image imgBG;
	public Text txtId, txtName, txtBlind, txtPlayers, txtBuyin;

	[Header("- Table Properties -")]
	public string tableId;
	public string tableNumber;
	public PokerTable tableProperties;
	#endregion
        
	#region Unity Methods
	void OnEnable()
	{
		
	}

	void OnDisable()
	{
		
	}

	void OnTableInfoReceived(Socket socket, Packet packet, params object[] args)
	{
		JSONArray jArray = new JSONArray(packet.ToString());
		PokerEventResponse<PokerTable> resp = JsonUtility.FromJson<PokerEventResponse<PokerTable>>(jArray.getString(0));
		tableProperties = resp.result;

		// Each label is null-checked, so a row prefab may leave any of them unassigned.
		if (txtBuyin != null)
		{
			txtBuyin.text = MyExtension.ConvertToCommaSeparatedValue(tableProperties.minBuyIn);
		}

		// A missing player list counts as zero, so a 9-seat table reads "0/9", and 3 joined reads
		// "3/9".
		if (tableProperties.joinedPlayer == null)
		{
			if (txtPlayers != null)
			{
				txtPlayers.text = "0/" + tableProperties.maxPlayers;
			}
		}
		else
		{
			if (txtPlayers != null)
			{
				txtPlayers.text = tableProperties.joinedPlayer.Count + "/" + tableProperties.maxPlayers;
			}
		}

		if (txtName != null)
		{
			txtName.text = tableProperties.name;
		}

		if (txtBlind != null)
		{
			// Shown as small blind then big blind, for example "50/100".
			txtBlind.text = MyExtension.ConvertToCommaSeparatedValue(tableProperties.smallBlind)
				+ "/" + MyExtension.ConvertToCommaSeparatedValue(tableProperties.bigBlind);
		}

		// The list's hide filters ran before these details came; they are applied again now.
		UIManager.Instance.lobbyPanel.OnHideTableToggleValueChanged();
	}

	public void GetTableInfo()
	{
		PokerAPIManager.Instance.GetRoomInfo(tableId, OnTableInfoReceived);
	}
	#endregion

	#region Table Row Methods
	public void OnTableRowSelect()
	{
		if (tableProperties != null && !string.IsNullOrEmpty(tableProperties.id))
		{
			UIManager.Instance.lobbyPanel.SelectTable(this);
		}
	}
	#endregion
}
