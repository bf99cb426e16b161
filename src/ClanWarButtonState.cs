/// <summary>
/// Enables the button and picks its label by whether the player has a clan, then refits the
/// background.
/// </summary>
public class ClanWarButtonState : CapitalButtonStateBase
{
    private void OnEnable()
    {
        SetActive(ClanController.IsUserHaveClan);

        label.text = LocalizationController.Instance.GetText(ClanController.IsUserHaveClan ? "L_ClanWar" : "L_YouHaventClan");
        FitBGForText();
    }
}
