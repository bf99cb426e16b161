/*
 * Shows the player's gold, crystals and level in three text fields. The fields refresh whenever
 * DataParser raises OnUserModelUpdated, and the handler is removed when the object is destroyed.
 */
using UnityEngine;
using UnityEngine.UI;

public class TopBarController : MonoBehaviour
{
    public  Text goldAmount, crystalsAmount, level;
    private void Awake()
    {
        DataParser.OnUserModelUpdated += UpdateData;
    }

    private void OnDestroy()
    {
        DataParser.OnUserModelUpdated -= UpdateData;
    }

    private void UpdateData()
    {
        goldAmount.text = PlayerData.Instance.gold.ToString();
        crystalsAmount.text = PlayerData.Instance.crystals.ToString();
        level.text = PlayerData.Instance.level.ToString();
    }
}
