/*
 * Copies a User's name, level, glory and power, a Clan's name and flag, and a hero array into the
 * profile's labels and cards. The local player's ID renders at once from local data; any other ID
 * only sends a server request, and the window fills later, when OnUserProfileGet fires and
 * ShowOtherUser reads PlayerData.Instance.otherUser.
 */
using TMPro;
using UnityEngine;

/// <summary>
/// A player's profile: name, level, glory, power, clan with its flag, and the team's heroes. The
/// own profile shows local data; another player's is requested from the server first.
/// </summary>
public class UserProfileWindow : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI userName;
    [SerializeField] private TextMeshProUGUI level;
    [SerializeField] private TextMeshProUGUI glory;
    [SerializeField] private TextMeshProUGUI power;
    [SerializeField] private TextMeshProUGUI clanName;
    [SerializeField] private FlagItem flag;
    [SerializeField] private UserUnitTallCard[] units;

    private void Awake()
    {
        // Removed again in OnDestroy, since the static event would otherwise keep calling this
        // window after it is destroyed.
        ServerController.OnUserProfileGet += ShowOtherUser;
    }

    private void OnDestroy()
    {
        ServerController.OnUserProfileGet -= ShowOtherUser;
    }

    public void OpenProfile(User profile)
    {
        ShowProfile(profile, PlayerData.Instance.unitsData.GetUnitsInTeam().ToArray(), ClanController.Instance.Get.userClan);
    }

    public void OpenProfile(int userID)
    {
        if (userID == PlayerData.Instance.ID)
            OpenProfile(PlayerData.Instance);
        else
            ServerController.Instance.Get.GetUserProfile(userID);
    }

    private void ShowOtherUser()
    {
        var other = PlayerData.Instance.otherUser;
        ShowProfile(other.userData, other.units, other.clanData);
    }

    private void ShowProfile(User user, Unit[] team, Clan clan)
    {
        userName.text = user.name;
        level.text = user.level.ToString();
        glory.text = user.glory.ToString();
        power.text = user.power.ToString();
        clanName.text = clan == null ? string.Empty : clan.clanName;
        flag.SetFlagData(clan);
        for (int i = 0; i < units.Length; i++)
        {
            // Cards past the team's length are deactivated: 5 cards and a 3-hero team fill cards 0
            // to 2 and hide 3 and 4, and a null team hides every card.
            if (team != null && i < team.Length)
                units[i].SetCard(team[i]);
            else
                units[i].Deactivate();
        }
    }
}
