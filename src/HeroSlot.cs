/*
 * One entry in the hero list: UpdateSlot stores a unit and shows its level and mini icon, and
 * pressing the slot opens that unit's profile.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;


public class HeroSlot : MonoBehaviour {
    [Header("Hero Info")]
    [SerializeField] private TextMeshProUGUI level;
    [SerializeField] private Image heroImage;

    [Header("Slot info")]
    [SerializeField] private GameObject[] slotContainers;

    [SerializeField] private RectTransform contextTarget;

    [SerializeField] private HeroContextMenu contextMenu;

    /// <summary>
    /// Holds the unit from the last UpdateSlot call, and Pressed opens the profile for exactly that
    /// unit.
    /// </summary>
    private Unit curUnit;

    private void Start() {
      
    }

    public void UpdateSlot(Unit unit) { //Героя впихиваем.
        curUnit = unit;

        SetHeroInfo();
    }

    private void SetHeroInfo () {
        level.text = curUnit.level.ToString();
        heroImage.sprite = MainStorage.Instance.GetHeroStorageByID(curUnit.unitID).GetIco(MainStorage.HeroIcoType.MINI);
    }

    public void Pressed() {
       UIController.Instance.Get.OpenUnitProfile(curUnit);
    }

    public void ShowContextMenu() {
        contextMenu.SetPanel(contextTarget, curUnit);
    }



}
