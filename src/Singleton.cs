using UnityEngine;

/// <summary>
/// Base of the game's components. Instance finds the active object of the type and keeps it until
/// that object is destroyed, then finds the next one (after a scene reload, the new scene's).
/// Further instances are left alone: seats and list rows derive from it too.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    #region Private Data Members

    private static T _instance;

    #endregion

    #region Public Data Members

    /// <summary>
    /// Log, LogWarning and LogError write to the console only while this is set.
    /// </summary>
    public bool logEnabled;

    #endregion

    #region Setter/Getter Methods

    /// <summary>
    /// The cached instance while it is alive (a destroyed object compares equal to null),
    /// otherwise the active one in the scene, or null when there is none.
    /// </summary>
    public static T Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<T>();
            }
            return _instance;
        }
    }

    #endregion

    #region Log Methods

    public void Log(object message)
    {
        if (logEnabled)
        {
            Debug.Log(message);
        }
    }

    public void LogWarning(object message)
    {
        if (logEnabled)
        {
            Debug.LogWarning(message);
        }
    }

    public void LogError(object message)
    {
        if (logEnabled)
        {
            Debug.LogError(message);
        }
    }

    #endregion
}
