/// <summary>
/// Active unless the player has exactly 10 units. The label follows that state and the background
/// is refitted.
/// </summary>
public class HireButtonState : CapitalButtonStateBase
{
    public void OnEnable()
    {
        SetActive(!(PlayerData.Instance.unitsData.UnitsCount == 10));

        label.text = LocalizationController.Instance.GetText(IsActive ? "L_HeroesHire" : "L_AllHired");
        FitBGForText();
    }
}
