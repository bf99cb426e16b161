using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Lazy accessor of the one live T in the loaded scenes: found on first use (inactive objects
/// included) and found again once the cached one is destroyed. While a reload holds the old and
/// the new scene, the one in the scene loaded last is the live one.
/// </summary>
public class Singleton<T> where T : MonoBehaviour
{
    private T instance;
    private Scene lastChecked;

    public T Get
    {
        get
        {
            Scene last = SceneManager.GetSceneAt(SceneManager.sceneCount - 1);
            if (instance == null || instance.gameObject.scene != last && last != lastChecked)
            {
                lastChecked = last;
                T found = System.Array.Find(Object.FindObjectsOfType<T>(true), t => t.gameObject.scene == last);
                if (found != null)
                    instance = found;
                else if (instance == null)
                    instance = Object.FindObjectOfType<T>(true);
            }
            return instance;
        }
    }
}
