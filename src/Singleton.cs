using UnityEngine;

/// <summary>
/// Lazy accessor of the one live T in the loaded scenes: found on first use (inactive objects
/// included) and found again once the cached one is destroyed, e.g. after a scene reload.
/// </summary>
public class Singleton<T> where T : MonoBehaviour
{
    private T instance;

    public T Get
    {
        get
        {
            if (instance == null)
                instance = Object.FindObjectOfType<T>(true);
            return instance;
        }
    }
}
