/*
 * Fills one row of the clan search results. On press, it passes the row's rect, whether joining is
 * allowed and the clan to the search window's static OnSearchCardPress event.
 */
using UnityEngine;
using TMPro;

public class ClanSearchCard : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI index;
    [SerializeField]
    private TextMeshProUGUI level;
    [SerializeField]
    private TextMeshProUGUI clanName;
    [SerializeField]
    private TextMeshProUGUI clanJoinType;
    [SerializeField]
    private TextMeshProUGUI minGlory;
    [SerializeField]
    private TextMeshProUGUI members;
    [SerializeField]
    private TextMeshProUGUI glory;

    public ClanSearchWindow clanSearch;

    private Clan clan;

    public void UpdateCard(Clan clan, int indexCount)
    {
        this.clan = clan;
        // The index is the 1-based position that the search window passes in.
        index.text = indexCount.ToString();
        level.text = clan.level.ToString();
        clanName.text = clan.clanName;
        clanJoinType.text = LocalizationController.Instance.GetText(LocalizationController.GetJoinTypeLabel(clan.joinType));
        clanJoinType.color = ClanController.Instance.Get.joinTypeColors[(int)clan.joinType];
        minGlory.text = clan.limitInfo.minGloryLimit.ToString();
        members.text = MutableString.Start.Add(clan.limitInfo.membersCount).Add("/").Add(clan.limitInfo.membersLimit).ToString();
        glory.text = clan.glory.ToString();
    }

    public void OnPress()
    {
        // Joining is offered only for INVITE or OPEN clans, and only while the player has no clan.
        ClanSearchWindow.OnSearchCardPress(GetComponent<RectTransform>(), ((clan.joinType == JoinType.INVITE || clan.joinType == JoinType.OPEN) && (ClanController.Instance.Get.userClan == null)), clan);
    }
}
