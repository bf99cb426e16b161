/*
 * Shows one league row's minimum rating. It also exposes an anchor transform that the all-leagues
 * panel moves its division marker onto.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class AllLeagueInfo : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI leagueName;
    [SerializeField]
    private TextMeshProUGUI leagueMinimum;

    public RectTransform connectPos;

    public void UpdateInfo(int index)
    {
        int minimum = StaticData.Instance.Get.GetLeague(index).min_rating;
        // A negative minimum is shown as 0, so -50 displays "0".
        leagueMinimum.text = (minimum < 0 ? 0 : minimum).ToString();
    }
}
