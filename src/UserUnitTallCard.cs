/*
 * Fills a tall hero card from either of two unit types. It looks up the mini tall icon by unit ID
 * and shows the level. Only the Unit overload stores the unit that OpenHero later needs.
 */
using ServerResponces;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UserUnitTallCard : MonoBehaviour {
    public Image ico;
    public TextMeshProUGUI unitLevel;
    private Unit curUnit;

    public UserUnitTallCard()
    {

    }

    /// <summary>
    /// A rush unit has no profile to open, so this overload clears curUnit.
    /// </summary>
    public void SetCard(RushUserUnit userUnit)
    {
        curUnit = null;
        gameObject.SetActive(true);
        ico.sprite = MainStorage.Instance.GetHeroStorageByID(userUnit.unit_id).GetIco(MainStorage.HeroIcoType.MINI_TALL);
        unitLevel.text = userUnit.unit_level.ToString();
    }

    public void SetCard(Unit userUnit)
    {
        curUnit = userUnit;
        gameObject.SetActive(true);
        ico.sprite = MainStorage.Instance.GetHeroStorageByID(userUnit.unitID).GetIco(MainStorage.HeroIcoType.MINI_TALL);
        unitLevel.text = userUnit.level.ToString();
    }

    private void SetData()
    {

    }

    public void Deactivate()
    {
        gameObject.SetActive(false);
    }

    public void OpenHero()
    {
        // The profile opens only when the card's unit belongs to the current player.
        if (curUnit != null && curUnit.userOvnerID == PlayerData.Instance.ID)
        {
            UIController.Instance.Get.OpenUnitProfile(curUnit);
        }
    }
}
