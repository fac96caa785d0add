// Stand-in for the Google Sign-In plugin for Unity (namespace Google): there is no Google account
// service here, so every sign-in ends canceled, as when the player closes the account picker.
using System;
using System.Threading.Tasks;

namespace Google
{
    /// <summary>The sign-in service.</summary>
    public class GoogleSignIn
    {
        #region Data Members
        private static GoogleSignIn _defaultInstance;
        #endregion

        /// <summary>The settings used by the next sign-in.</summary>
        public static GoogleSignInConfiguration Configuration { get; set; }

        /// <summary>The service.</summary>
        public static GoogleSignIn DefaultInstance
        {
            get
            {
                if (_defaultInstance == null)
                {
                    _defaultInstance = new GoogleSignIn();
                }

                return _defaultInstance;
            }
        }

        /// <summary>Starts a sign-in; with no account service it ends canceled.</summary>
        public Task<GoogleSignInUser> SignIn()
        {
            TaskCompletionSource<GoogleSignInUser> completion = new TaskCompletionSource<GoogleSignInUser>();
            completion.SetCanceled();
            return completion.Task;
        }

        /// <summary>A failed sign-in, with the reason.</summary>
        public class SignInException : Exception
        {
            public GoogleSignInStatusCode Status { get; }
        }
    }

    /// <summary>Why a sign-in failed.</summary>
    public enum GoogleSignInStatusCode
    {
    }

    /// <summary>The settings of a sign-in.</summary>
    public class GoogleSignInConfiguration
    {
        public string WebClientId;
        public bool RequestIdToken;
        public bool UseGameSignIn;
    }

    /// <summary>A signed-in account.</summary>
    public class GoogleSignInUser
    {
        public string DisplayName { get; }
        public string Email { get; }
        public string GivenName { get; }
        public string IdToken { get; }
        public Uri ImageUrl { get; }
        public string UserId { get; }
    }
}
