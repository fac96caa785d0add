/*
 * A loading overlay that moves to the last sibling when enabled, so it draws above its siblings.
 */
using UnityEngine;
using UnityEngine.UI;

public class Loader : MonoBehaviour
{
    public Image imgLoader;
    public Text txtMessage;

    private void OnEnable()
    {
        transform.SetAsLastSibling();
    }

    private void OnDisable()
    {
        
    }
}
