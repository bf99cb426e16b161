/*
 * One row in the clan war member ranking, showing the member's place, name, wins, losses and
 * glory.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class ClanWarMemberCard : MonoBehaviour {

    [SerializeField]
    private Image placeIco;
    [SerializeField]
    private TextMeshProUGUI placeNum;
    [SerializeField]
    private TextMeshProUGUI userName;
    [SerializeField]
    private TextMeshProUGUI wins;
    [SerializeField]
    private TextMeshProUGUI losses;
    [SerializeField]
    private TextMeshProUGUI glory;

    public void UpdateCard(ClanWarWindow.ClanWarUserData clanWarUserData)
    {
        // The place is the sibling index plus 1, so rows must be ordered in the hierarchy by rank;
        // the first child gets place 1 and its matching icon.
        int place = transform.GetSiblingIndex() + 1;
        MainSceneStorage.SetPlaceIco(placeIco, place);
        placeNum.text = place.ToString();

        userName.text = clanWarUserData.UserName;
        wins.text = clanWarUserData.Wins.ToString();
        losses.text = clanWarUserData.Loses.ToString();
        glory.text = clanWarUserData.Glory.ToString();
    }
}
