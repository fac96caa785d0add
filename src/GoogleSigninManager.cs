/*
 * Wraps Google sign-in for a Unity scene. Awake builds a configuration from the inspector-set web
 * client ID, and Signin installs it as the plugin's global configuration before starting a
 * sign-in. The resulting task goes to the caller's callback as a continuation.
 * OnAuthenticationFinished shows one way to read such a task, logging the error, the cancellation
 * or the user's profile fields. Signin depends on Awake having run, since the configuration field
 * is only filled there.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Google;
using System.Threading.Tasks;

public class GoogleSigninManager : MonoBehaviour
{
    /// <summary>
    /// Read once in Awake, so changes made after Awake never reach the configuration.
    /// </summary>
    public string webClientId = "<your client id here>";

    private GoogleSignInConfiguration configuration;

    // Defer the configuration creation until Awake so the web Client ID
    // can be set via the property inspector in the Editor.
    void Awake()
    {
        configuration = new GoogleSignInConfiguration
        {
            WebClientId = webClientId,
            RequestIdToken = true
        };
    }

    void OnEnable()
    {
        
    }

    void OnDisable()
    {
        
    }

    /// <summary>
    /// Checks for a fault first, then a cancellation, so task.Result is read only when the task
    /// neither failed nor was canceled.
    /// </summary>
    private void OnAuthenticationFinished(Task<GoogleSignInUser> task)
    {
        if (task.IsFaulted)
        {
            using (IEnumerator<System.Exception> enumerator =
                    task.Exception.InnerExceptions.GetEnumerator())
            {
                // Only the first inner exception is reported. With no inner exceptions, the whole
                // aggregate exception is logged instead.
                if (enumerator.MoveNext())
                {
                    GoogleSignIn.SignInException error =
                            (GoogleSignIn.SignInException)enumerator.Current;
                    Debug.Log("Got Error: " + error.Status + " " + error.Message);
                }
                else
                {
                    Debug.Log("Got Unexpected Exception?!?" + task.Exception);
                }
            }
        }
        else if (task.IsCanceled)
        {
            Debug.Log("Canceled");
        }
        else
        {
            Debug.Log("Welcome: " + task.Result.DisplayName + "!");
            Debug.Log("Display name  : " + task.Result.DisplayName);
            Debug.Log("Email  : " + task.Result.Email);
            Debug.Log("Given Name  : " + task.Result.GivenName);
            // The token itself is never printed, only whether one arrived.
            Debug.Log("ID Token  : " + (string.IsNullOrEmpty(task.Result.IdToken) ? "none" : "[received]"));
            Debug.Log("Image URL  : " + task.Result.ImageUrl);
            Debug.Log("User ID  : " + task.Result.UserId);
        }
    }

    public void Signin(System.Action<Task<GoogleSignInUser>> response)
    {
        // Assigning to the static GoogleSignIn.Configuration affects every later sign-in through
        // the plugin, and the two flags below are written on that same object.
        GoogleSignIn.Configuration = configuration;
        GoogleSignIn.Configuration.UseGameSignIn = true;
        GoogleSignIn.Configuration.RequestIdToken = true;
        // The callback receives the finished task whether it succeeded, faulted or was canceled,
        // so it must check the task's state itself.
        GoogleSignIn.DefaultInstance.SignIn().ContinueWith(response);
    }
}
