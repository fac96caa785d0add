/*
 * A behaviour for a friend-request button, with an empty Start.
 */
using UnityEngine;
using UnityEngine.UI;
using BestHTTP.SocketIO;

public class FriendRequestButton : MonoBehaviour
{
    void Start () {
	
	}
}
