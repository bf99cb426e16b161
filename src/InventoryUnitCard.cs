using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Hero card in the inventory window's hero list; pressing it shows that hero's items.
/// </summary>
public class InventoryUnitCard : MonoBehaviour
{
    [SerializeField] private Image ico;
    [SerializeField] private TextMeshProUGUI level;

    private Unit unit;

    public void SetUnit(Unit unit)
    {
        this.unit = unit;
        gameObject.SetActive(true);
        ico.sprite = MainStorage.Instance.GetHeroStorageByID(unit.unitID).GetIco(MainStorage.HeroIcoType.MINI);
        level.text = unit.level.ToString();
    }

    public void Pressed()
    {
        UIController.Instance.Get.OpenUnitItems(unit);
    }
}
