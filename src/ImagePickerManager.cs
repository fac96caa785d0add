/*
 * Lets the user pick a photo on the device and passes the loaded texture to the profile panel.
 * PickImage asks the Unimgpicker to show the native picker. Setup subscribes to its Completed
 * event, which starts the LoadImage coroutine on the returned path. That coroutine then hands the
 * texture to OnImageLoaded.
 */
using Kakera;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ImagePickerManager : MonoBehaviour
{
    public Unimgpicker imagePicker;

    public Image imgPickedImage;

    public static string subDir = "PhotoCube";
    static ImagePickerManager Instance;

    public static ImagePickerManager GetInstance()
    {
        if (Instance == null)
        {
            // AddComponent runs Awake at once, so Setup has already run and Instance is already
            // set before this assignment.
            Instance = new GameObject("ImagePickerManager").AddComponent<ImagePickerManager>();
        }
        return Instance;
    }

    public void PickImage()
    {
        imagePicker.Show("Select Image", "unimgpicker", 1024);
    }

    void Awake()
    {
        Instance = this;
        Setup();
    }

    void OnApplicationPause(bool isPaused)
    {
        Time.timeScale = 1;
    }

    private void Setup()
    {
        // An instance made by GetInstance has no picker yet; the phone answers the one named "Unimgpicker".
        if (imagePicker == null)
        {
            imagePicker = new GameObject("Unimgpicker").AddComponent<Unimgpicker>();
        }
        imagePicker.Completed += (path) =>
        {
            StartCoroutine(LoadImage(path));
        };
    }

    private void OnImageLoaded(Texture2D texture)
    {
        Debug.Log(name + " loaded " + texture.name);
        UIManager.Instance.updateProfilePanel.OnImagePickerImagePicked(texture);
    }

    private IEnumerator LoadImage(string path)
    {
        // The picker returns a plain file path, so it is turned into a file URL that WWW can read.
        string url = "file://" + path;
        WWW www = new WWW(url);
        yield return www;
        Texture2D texture = www.texture;
        www.Dispose();
        if (texture == null)
        {
            Debug.LogError("Failed to load texture url:" + url);
        }
        OnImageLoaded(texture);
    }
}
