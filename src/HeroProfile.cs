/*
 * Hero profile window. UpdateWindow is the single refresh path: it runs with a unit when the
 * server reports an update and when paging between heroes, and fills level, base stats with their
 * level bonuses, name, type, HP, damage, both armor values, the big icon, both skill panels and
 * which upgrade button shows. The buttons pass curHero to the server for level-up or sale, or open
 * the class-up, training or inventory windows. Bonus stat cards refresh only through
 * UpdateBonusStats.
 */
using StaticClasses;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class HeroProfile : MonoBehaviour {

    public TextMeshProUGUI[] stats;
    public TextMeshProUGUI heroName;
    [SerializeField] private TextMeshProUGUI heroType;
    [SerializeField] private TextMeshProUGUI level;
    public Text unitClassName;
    [SerializeField] private TextMeshProUGUI damage;
    [SerializeField] private TextMeshProUGUI hp;
    [SerializeField] private TextMeshProUGUI physArmor;
    [SerializeField] private TextMeshProUGUI magicArmor;

    public GameObject levelUpButton;
    public GameObject rarityButton;

    [SerializeField] private Image unitBigIco;
    [SerializeField] private TrainingWindow trainWindow;

    [SerializeField] private SkillInfo heavySkill;
    [SerializeField] private SkillInfo superSkill;

    [SerializeField] private TextMeshProUGUI levelUpCost;

    [SerializeField] private HeroProfileBonusStat[] bonusStats;

    /// <summary>
    /// Set by UpdateWindow and read by every other method, so UpdateWindow must run before any
    /// button or UpdateBonusStats is used.
    /// </summary>
    private Unit curHero;

    private void Awake() {
        ServerController.OnUnitUpdated += UpdateWindow;
    }

    private void OnDestroy() {
        ServerController.OnUnitUpdated -= UpdateWindow;
    }

    public void UpdateWindow(Unit hero) {
        curHero = hero;

        level.text = curHero.level.ToString();
        unitClassName.text = "Hello";

        // Level data is indexed by the hero's current level; its first three bonuses pair in order
        // with strength, agility and intelligence and appear in green after each value, e.g. "12
        // (+2)".
        var unitLevelData = StaticData.Instance.Get.GetUnit(curHero.unitID).level[curHero.level];

        stats[0].text = string.Format("{0} (<color=green>+{1}</color>)", curHero.Strengts, unitLevelData.bonus[0].stat_bonus );
        stats[1].text = string.Format("{0} (<color=green>+{1}</color>)", curHero.Agility, unitLevelData.bonus[1].stat_bonus);
        stats[2].text = string.Format("{0} (<color=green>+{1}</color>)", curHero.Intelligence, unitLevelData.bonus[2].stat_bonus);
        heroName.text = curHero.UnitName;
        heroType.text = string.Format("{0} - {1}", curHero.UnitGroupName, curHero.UnitDMGTypeName);
        heroType.color = MainStorage.Instance.GetHeroStorageByID(curHero.unitID).heroColor;

        // hero is the same object just stored in curHero.
        hp.text = hero.HP.ToString();
        damage.text = hero.Damage.ToString();
        // true reads the physical armor value and false the magic one, matching the labels they
        // fill.
        physArmor.text = hero.GetArmorValue(true).ToString();
        magicArmor.text = hero.GetArmorValue(false).ToString();

        MainStorage.Instance.GetHeroStorageByID(curHero.unitID).SetBigIcoWithAlign(unitBigIco, WindowNames.HERO_PROFILE);

        CheckButtonsActive();

        heavySkill.UpdateSkill(hero, false);
        superSkill.UpdateSkill(hero, true);
    }

    public void UpdateBonusStats() {
        for (int i = 0; i < bonusStats.Length; i++) {
            bonusStats[i].UpdateBonusStatCard(curHero);
        }
    }
    
    private void CheckButtonsActive() {
        var nextClass = StaticData.Instance.Get.GetUnit(curHero.unitID).CurUnitClasses(curHero.level);

        // The class-up button shows only when next classes exist and the hero's class is neither
        // of them; otherwise the level-up button shows, with the gold cost of the current level.
        bool isSameClass = nextClass != null && (nextClass[0].id != curHero.heroClass &&
                nextClass[1].id != curHero.heroClass);

        levelUpCost.text = StaticData.Instance.Get.GetUnit(curHero.unitID).level[curHero.level].condition_gold.ToString();

        levelUpButton.SetActive(!isSameClass);
        rarityButton.SetActive(isSameClass);
    }

    public void LevelUp() {
        ServerController.Instance.Get.UnitUpdate(curHero.ID);
    }

    /// <summary>
    /// GetNextHero returns the hero after or before curHero depending on isNext, and the whole
    /// window is rebuilt from it.
    /// </summary>
    public void ChangeHero(bool isNext) {
        UpdateWindow(PlayerData.Instance.unitsData.GetNextHero(curHero, isNext));
    }

    public void RarityUp () {
        UIController.Instance.Get.OpenUnitClassUp(curHero);
    }

    public void ToTrain() {
        // The training window reads curHero, so it is set before the window is activated.
        trainWindow.curHero = curHero;

        UIController.Instance.Get.ActiveWindow(WindowNames.TRAINING);

    }

    public void ToInventory() {
        UIController.Instance.Get.OpenUnitItems(curHero);
    }

    public void SellHero () {
        ServerController.Instance.Get.SellHero(curHero);
    }

    [Serializable]
    public struct SkillInfo {
        [SerializeField] private TextMeshProUGUI skillName;
        [SerializeField] private TextMeshProUGUI skillDesc;
        [SerializeField] private Image skillIco;

        /// <summary>
        /// isUlt selects the super skill for the icon and the label keys, which are built from the
        /// unit id and the unit's skill damage values.
        /// </summary>
        public void UpdateSkill(Unit unit, bool isUlt) {
            skillIco.sprite = MainStorage.Instance.GetHeroStorageByID(unit.unitID).GetSkillIco(false, isUlt);
            skillName.text =  MainSceneStorage.UnitSkillLabel(unit.unitID, true, isUlt, unit.UnitSkill.skill_damage_heal_dealed);
            skillDesc.text = MainSceneStorage.UnitSkillLabel(unit.unitID, false, isUlt, unit.UnitSkill.superhit_damage_heal_dealed);

        }
    }

}
