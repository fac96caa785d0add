/*
 * After a three-second pause, loads the scene "Main 1" in the background and lets it activate once
 * loading reaches 90%.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadingScene : MonoBehaviour 
{
    private float finalfill = 0f;
    AsyncOperation async;

    #region UNITY_CALLBACKS
    private void OnEnable()
    {
        Application.runInBackground = true;
        StartCoroutine(LevelCoroutine());
    }

    private void OnDisable()
    {

	}

    #endregion

    IEnumerator LevelCoroutine()
    {
        yield return new WaitForSeconds(3f);

        async = SceneManager.LoadSceneAsync("Main 1");
        async.allowSceneActivation = false;
        while (!async.isDone)
        {
            // While activation is held back, Unity stops progress at 0.9, so that value means the
            // scene is ready to switch.
            if (async.progress >= 0.9f)
            {
                async.allowSceneActivation = true;
            }

            yield return null;
        }
    }
}
