using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Downloads a file while frames run, shows it on a slider (0 to 100) when one is given
/// and hands the text on.
/// </summary>
public class ServerLoader : MonoBehaviour
{
    public static ServerLoader instance;

    private void Awake()
    {
        instance = this;
    }

    public void StartLoadFile(Action<string> onLoaded, string url, Slider progress)
    {
        StartCoroutine(LoadFile(onLoaded, url, progress));
    }

    private IEnumerator LoadFile(Action<string> onLoaded, string url, Slider progress)
    {
        if (progress != null)
            progress.value = 0;
        WWW request = new WWW(url);
        yield return request;
        if (progress != null)
            progress.value = 100;
        onLoaded(request.text);
    }
}
