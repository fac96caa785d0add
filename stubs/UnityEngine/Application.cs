// Stands in for the Unity engine: Application, the platform enums, Handheld, and AndroidJavaClass (the phone's
// image picker).
using System;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11
    }

    public enum NetworkReachability
    {
        NotReachable = 0,
        ReachableViaLocalAreaNetwork = 2
    }

    /// <summary>
    /// The running app. platform (Android by default) and internetReachability can be set by the host or a test.
    /// </summary>
    public static class Application
    {
        static Application()
        {
            ResetInternal();
        }

        public static RuntimePlatform platform { get; set; }

        public static NetworkReachability internetReachability { get; set; }

        public static bool runInBackground { get; set; }

        /// <summary>
        /// Not Unity API: set by Quit; the host ends when it sees it.
        /// </summary>
        public static bool HasQuit { get; set; }

        public static void Quit()
        {
            HasQuit = true;
        }

        internal static void ResetInternal()
        {
            platform = RuntimePlatform.Android;
            internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            runInBackground = false;
            HasQuit = false;
        }
    }

    public static class Handheld
    {
        /// <summary>
        /// There is no device to vibrate: does nothing.
        /// </summary>
        public static void Vibrate()
        {
        }
    }

    /// <summary>
    /// Stands in for the phone's Java classes. Only the image picker answers: its "show" makes, on the next frame,
    /// GameObject.Find("Unimgpicker").SendMessage("OnComplete", GalleryImagePath) (OnFailure when no path is set).
    /// </summary>
    public class AndroidJavaClass : IDisposable
    {
        private const string PickerClass = "com.kakeragames.unimgpicker.Picker";
        private readonly string className;

        public AndroidJavaClass(string className)
        {
            this.className = className;
        }

        /// <summary>
        /// Not Unity API: the image file the phone's picker gives back.
        /// </summary>
        public static string GalleryImagePath { get; set; }

        public void CallStatic(string methodName, params object[] args)
        {
            if (className != PickerClass || methodName != "show")
            {
                Debug.LogWarning("AndroidJavaClass " + className + "." + methodName + ": no such Java class here.");
                return;
            }
            string path = GalleryImagePath;
            EngineLoop.RunNextFrame(delegate
            {
                GameObject receiver = GameObject.Find("Unimgpicker");
                if (receiver == null)
                {
                    Debug.LogError("Unimgpicker: no receiver object named \"Unimgpicker\".");
                    return;
                }
                if (string.IsNullOrEmpty(path))
                {
                    receiver.SendMessage("OnFailure", "No image was picked.");
                }
                else
                {
                    receiver.SendMessage("OnComplete", path);
                }
            });
        }

        public void Dispose()
        {
        }
    }
}
