/*
 * Exposes a static event announcing that the player connected to the network.
 * FirePlayerConnectedToNetwork raises it, and this component subscribes its handler while enabled
 * and unsubscribes when disabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class NetworkManager : Singleton<NetworkManager>
{
    public delegate void OnPlayerConnectedToNetwork(bool success);
    public static event OnPlayerConnectedToNetwork onPlayerConnectedToNetwork;

    void Start()
    {
        
    }

    void OnEnable()
    {
        onPlayerConnectedToNetwork += HandleOnPlayerConnectedToNetwork;
    }

    void OnDisable()
    {
        onPlayerConnectedToNetwork -= HandleOnPlayerConnectedToNetwork;
    }

    void HandleOnPlayerConnectedToNetwork(bool success)
    {

    }

    /// <summary>
    /// The null check skips raising when nobody is subscribed, and the event is always raised with
    /// true.
    /// </summary>
    public static void FirePlayerConnectedToNetwork()
    {
        if (onPlayerConnectedToNetwork != null)
            onPlayerConnectedToNetwork(true);
    }
}
