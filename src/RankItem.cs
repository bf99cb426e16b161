using TMPro;
using UnityEngine;

/// <summary>
/// One row of the tournament reward table: the place (set in the inspector) and its rewards.
/// </summary>
public class RankItem : MonoBehaviour
{
    public int order;
    [SerializeField] private TextMeshProUGUI gems;
    [SerializeField] private TextMeshProUGUI gold;

    public void SetGems(int gems)
    {
        this.gems.text = gems.ToString();
    }

    public void SetGold(int gold)
    {
        this.gold.text = gold.ToString();
    }
}
