using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A clan flag: the emblem sprite on a background of the clan colour (both 0-based ids); hidden for
/// a player without a clan.
/// </summary>
public class FlagItem : MonoBehaviour
{
    [SerializeField] private Image background;
    [SerializeField] private Image emblem;
    [SerializeField] private Color[] colors;
    [SerializeField] private Sprite[] emblems;

    public void SetFlagData(Clan clan)
    {
        gameObject.SetActive(clan != null);
        if (clan != null)
            SetFlagData(clan.colorID, clan.emblemID);
    }

    public void SetFlagData(ServerResponces.ClanModel clanModel)
    {
        gameObject.SetActive(clanModel.id != 0);
        if (clanModel.id != 0)
            SetFlagData(clanModel.emblem_color, clanModel.emblem_form);
    }

    public void SetFlagData(int colorID, int emblemID)
    {
        background.color = colors[colorID];
        emblem.sprite = emblems[emblemID];
    }
}
