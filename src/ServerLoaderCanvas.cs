using UnityEngine;

/// <summary>
/// The small indicator shown while a server request is running.
/// </summary>
public class ServerLoaderCanvas : MonoBehaviour
{
    [SerializeField] private GameObject miniLoadIco;

    public void MiniLoadIco(bool isActive)
    {
        miniLoadIco.SetActive(isActive);
    }
}
