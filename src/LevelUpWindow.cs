/*
 * Each time the window is enabled, it shows the player's level and calls CacheResources.
 */
using UnityEditor;
using UnityEngine;
using TMPro;
public class LevelUpWindow : MonoBehaviour {
    [SerializeField]
    private TextMeshProUGUI level;

    private void OnEnable() {
        level.text = PlayerData.Instance.level.ToString();
        PlayerData.Instance.CacheResources();
    }
}
