/*
 * Wraps the native picker behind events. Show forwards the request to the platform picker, and
 * results come back by name through OnComplete or OnFailure, which raise Completed or Failed.
 */
using UnityEngine;

namespace Kakera
{
    public class Unimgpicker : MonoBehaviour
    {
        public delegate void ErrorDelegate(string message);

        public delegate void ImageDelegate(string path);

        public event ImageDelegate Completed;

        public event ErrorDelegate Failed;

        private IPicker picker = new PickerAndroid();

        public void Show(string title, string outputFileName, int maxSize)
        {
            picker.Show(title, outputFileName, maxSize);
        }

        private void OnComplete(string path)
        {
            // Copying the event first keeps it from turning null between the check and the call.
            var myEvent = Completed;
            if (myEvent != null) {
                myEvent(path);
            }
        }

        private void OnFailure(string message)
        {
            var myEvent = Failed;
            if (myEvent != null) {
                myEvent(message);
            }
        }
    }
}
