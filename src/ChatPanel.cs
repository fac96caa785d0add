/*
 * A chat box. Typed messages go to the server through PokerAPIManager, and received ones are
 * appended to a history text that is scrolled to the bottom whenever the panel starts or is
 * enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using BestHTTP.SocketIO;

public class ChatPanel : Singleton<ChatPanel>
{
    public Text txtChatHistory;
    public ScrollRect myScrollRect;
    public InputField  inputFieldChat;

	void Start()
	{
		myScrollRect.verticalNormalizedPosition = 0;
	}

	void OnEnable()
	{
		myScrollRect.verticalNormalizedPosition = 0;
	}

	void OnDisable()
	{
		
	}

	public void OnChatIconButtonTap()
	{
		inputFieldChat.ActivateInputField();

		SoundManager.Instance.PlayButtonSound();
	}

	public void OnChatMessageEndEditing()
	{
        string message = inputFieldChat.text;

        // Empty input sends nothing. The field is cleared before the send.
        if (!string.IsNullOrEmpty(message))
        {
        	inputFieldChat.text = string.Empty;

            PokerAPIManager.Instance.SendChatMessage(UIManager.Instance.lobbyPanel.gameType, message, (socket, packet, args) => {
                Log(packet.ToString());
            });
        }
	}

    public void OnChatMessageReceived(string sender, string message)
    {
        // The message is wrapped in a red rich-text colour tag and followed by a newline.
        txtChatHistory.text += sender + " : <color=red>" + message + "</color>\n";
    }

}
