/*
 * Logs that picking is unsupported and, if an object named Unimgpicker exists, sends it OnFailure
 * so its Failed event fires.
 */
using UnityEngine;

namespace Kakera
{
    internal class PickerUnsupported : IPicker
    {
        public void Show(string title, string outputFileName, int maxSize)
        {
            string message = "Unimgpicker is not supported on this platform.";
            Debug.LogError(message);
            var obj = GameObject.Find ("Unimgpicker");
            if(obj != null) {
                obj.SendMessage("OnFailure", message);
            }
        }
    }
}
