/*
 * Class-upgrade window for one hero. OpenWithHero stores the unit, then fills the header (icon,
 * damage, HP, name, group, level), the current class's bonus cards and the two next-class cards.
 * ChooseClass highlights one card and remembers its class id, and UpgradeClass sends that id to
 * the server. When the server reports an updated unit, the window stores it and returns to that
 * unit's profile.
 */
using StaticClasses;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class HeroClassWindow : MonoBehaviour {

    [SerializeField] private Image heroIco;
    [SerializeField] private TextMeshProUGUI unitDMG;
    [SerializeField] private TextMeshProUGUI unitHP;
    [SerializeField] private TextMeshProUGUI unitCurClass;
    [SerializeField] private TextMeshProUGUI unitName;
    [SerializeField] private TextMeshProUGUI unitLVL;

    [SerializeField] private HeroClassBonusCard[] curUnitBonus;
    [SerializeField] private HeroNewClass[] nextClassCards;

    [SerializeField] private TextMeshProUGUI upgradeCostText;

    private Unit curUnit;

    /// <summary>
    /// -1 means no next-class card is chosen, and UpgradeClass sends nothing while it holds.
    /// </summary>
    private int curActiveClassID = -1;

    /// <summary>
    /// The static event is subscribed here and removed in OnDestroy, so it stops reaching this
    /// window once the window is destroyed.
    /// </summary>
    private void Awake() {
        ServerController.OnUnitUpdated += UnitUpdated;
    }

    private void OnDestroy() {
        ServerController.OnUnitUpdated -= UnitUpdated;
    }

    private void UnitUpdated(Unit unit) {
        curUnit = unit;
        Back();
    }

    public void UpdateWindow() {
        SetUnitData();
        SetClassDataInfo();
        // Reset after every refresh, so a choice from an earlier opening cannot be upgraded
        // without choosing again.
        curActiveClassID = -1;
    }

    private void SetUnitData() {
        MainStorage.Instance.GetHeroStorageByID(curUnit.unitID).SetBigIcoWithAlign(heroIco, WindowNames.UNIT_CLASS);
        unitDMG.text = curUnit.Damage.ToString();
        unitHP.text = curUnit.HP.ToString();
        unitName.text = curUnit.UnitName;
        unitCurClass.text = string.Format("{0} - {1}", curUnit.UnitGroupName, curUnit.UnitDMGTypeName);
        unitCurClass.color = MainStorage.Instance.GetHeroStorageByID(curUnit.unitID).heroColor;

        unitLVL.text = curUnit.level.ToString();
    }

    private void SetClassDataInfo() {
        // When this is null, the next-class cards are hidden and the cost text keeps whatever it
        // showed before.
        var nextClasses = StaticData.Instance.Get.GetUnit(curUnit.unitID).CurUnitClasses(curUnit.level);
        var curClasses = StaticData.Instance.Get.GetUnit(curUnit.unitID).GetClass(curUnit.heroClass);

        // Card i shows bonus i of the current class; cards beyond the class's bonus count, or all
        // of them when the hero has no class data, are hidden.
        for (int i = 0; i < curUnitBonus.Length; i++) {
            if (curClasses != null && curClasses.bonus.Length > i) {
                curUnitBonus[i].SetSkillDescr(curClasses.bonus[i]);
            }
            else {
                curUnitBonus[i].Deact();
            }

        }

        nextClassCards[0].gameObject.SetActiveSafe(nextClasses != null);
        nextClassCards[1].gameObject.SetActiveSafe(nextClasses != null);
        if (nextClasses != null) {
            nextClassCards[0].UpdateCard(nextClasses[0]);
            nextClassCards[1].UpdateCard(nextClasses[1]);
        
            // Only the first option's gem condition is shown as the upgrade cost.
            upgradeCostText.text = nextClasses[0].condition_gems.ToString();
        }

        // Both cards start unhighlighted, matching the reset of curActiveClassID.
        nextClassCards[0].SetActiveBG(false);
        nextClassCards[1].SetActiveBG(false);
    }

    public void OpenWithHero(Unit unit) {
        curUnit = unit;

        UpdateWindow();
    }

    /// <summary>
    /// classIndex must be 0 or 1, the index of a card in nextClassCards.
    /// </summary>
    public void ChooseClass(int classIndex) {
        nextClassCards[0].SetActiveBG(classIndex == 0);
        nextClassCards[1].SetActiveBG(classIndex == 1);

        curActiveClassID = nextClassCards[classIndex].ClassID;
    }

    public void UpgradeClass() {
        if(curActiveClassID != -1) {
            ServerController.Instance.Get.UnitUpdate(curUnit.ID, curActiveClassID);
        }
    }

    public void Back () {
        UIController.Instance.Get.OpenUnitProfile(curUnit);
    }
}
