/*
 * Keeps a handful of settings and login fields in Unity's PlayerPrefs through static properties,
 * so every read and write goes straight to the shared preference store with no cached copy. Flags
 * are stored as integers, and only 1 counts as true. Text values read as an empty string when the
 * key has never been written.
 */
using UnityEngine;

public class DataManager
{
    /// <summary>
    /// Reads as false until something sets it, because a missing "Sound" key returns the default 0.
    /// Any stored value other than 1, for example 2, also reads as false.
    /// </summary>
    public static bool IsSoundEnabled
    {
        get {
            if (PlayerPrefs.GetInt("Sound", 0) == 1)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        set {
            if (value)
            {
                PlayerPrefs.SetInt("Sound", 1);
            }
            else
            {
                PlayerPrefs.SetInt("Sound", 0);
            }
        }
    }
    /// <summary>
    /// Uses the same encoding as IsSoundEnabled under the "Music" key: true writes 1 and false
    /// writes 0.
    /// </summary>
    public static bool IsMusicEnabled
    {
        get
        {
            if (PlayerPrefs.GetInt("Music", 0) == 1)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        set
        {
            if (value)
            {
                PlayerPrefs.SetInt("Music", 1);
            }
            else
            {
                PlayerPrefs.SetInt("Music", 0);
            }
        }
    }

    /// <summary>
    /// Stored under "RememberMe". An unset key reads as false.
    /// </summary>
    public static bool IsRememberMe
    {
        get
        {
            if (PlayerPrefs.GetInt("RememberMe", 0) == 1)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        set
        {
            if (value)
            {
                PlayerPrefs.SetInt("RememberMe", 1);
            }
            else
            {
                PlayerPrefs.SetInt("RememberMe", 0);
            }
        }
    }
    /// <summary>
    /// Returns an empty string, not null, when no value has been saved.
    /// </summary>
    public static string Username
    {
        get
        {
            return PlayerPrefs.GetString("Username", string.Empty);
        }
        set
        {
            PlayerPrefs.SetString("Username", value);
        }
    }
    public static string Password
    {
        get
        {
            return PlayerPrefs.GetString("Password", string.Empty);
        }
        set
        {
            PlayerPrefs.SetString("Password", value);
        }
    }
}
