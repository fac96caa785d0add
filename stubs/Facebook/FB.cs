// Stand-in for the Facebook SDK for Unity (Facebook.Unity.FB): no Facebook here, so the player is
// never logged in to it and logging out does nothing.
namespace Facebook.Unity
{
    /// <summary>The Facebook session.</summary>
    public static class FB
    {
        /// <summary>Always false: there is no Facebook session.</summary>
        public static bool IsLoggedIn
        {
            get { return false; }
        }

        /// <summary>Ends the Facebook session; there is none.</summary>
        public static void LogOut()
        {
        }
    }
}
