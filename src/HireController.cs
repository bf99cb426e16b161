/*
 * Shows one hero offered for hire. Enabling the panel hides the card and asks the server for a
 * search. When OnUnitHired delivers the result, the first unit's name, type, stats, armor, skills
 * and cost fill the card and make it visible, and BuyCurrent then buys that shown unit by its ID.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class HireController : MonoBehaviour {
    public TextMeshProUGUI[] stats;
    public TextMeshProUGUI heroName;
    [SerializeField]
    private TextMeshProUGUI heroType;
    [SerializeField]
    private TextMeshProUGUI level;
    [SerializeField]
    private TextMeshProUGUI damage;
    [SerializeField]
    private TextMeshProUGUI hp;
    [SerializeField]
    private TextMeshProUGUI physArmor;
    [SerializeField]
    private TextMeshProUGUI magicArmor;

    [SerializeField]
    private TextMeshProUGUI buyCost;
    [SerializeField]
    private TextMeshProUGUI researchCost;

    [SerializeField]
    private Image unitBigIco;
    [SerializeField]
    private HeroProfile.SkillInfo heavySkill;
    [SerializeField]
    private HeroProfile.SkillInfo superSkill;
    [SerializeField]
    private GameObject content;

    private Unit curHero;

    private void Awake()
    {
        ServerController.OnUnitHired += UpdateHireCard;
    }

    private void OnDestroy()
    {
        ServerController.OnUnitHired -= UpdateHireCard;
    }

    private void OnEnable()
    {
        // The card stays hidden until a response arrives, so the previous hero's data is not shown
        // while the new search is pending.
        content.SetActive(false);
        FindUnits();
    }

    private void UpdateHireCard(Unit[] hireUnits, int cost)
    {
        content.SetActive(true);

        // Only the first unit of the response is shown and can be bought, even when more are sent.
        curHero = hireUnits[0];

        level.text = curHero.level.ToString();
        heroName.text = curHero.UnitName;
        heroType.text = string.Format("{0} - {1}", curHero.UnitGroupName, curHero.UnitDMGTypeName);
        heroType.color = MainStorage.Instance.GetHeroStorageByID(curHero.unitID).heroColor;

        // stats is indexed by the StatTypes values, so the order of the array in the inspector
        // must match that enum.
        stats[(int)PlayerData.StatTypes.STRENGTS].text = curHero.Strengts.ToString();
        stats[(int)PlayerData.StatTypes.AGILITY].text = curHero.Agility.ToString();
        stats[(int)PlayerData.StatTypes.INTELLIGENCE].text = curHero.Intelligence.ToString();
        hp.text = curHero.HP.ToString();
        damage.text = curHero.Damage.ToString();
        physArmor.text = curHero.GetArmorValue(true).ToString();
        magicArmor.text = curHero.GetArmorValue(false).ToString();
        MainStorage.Instance.GetHeroStorageByID(curHero.unitID).SetBigIcoWithAlign(unitBigIco, WindowNames.HERO_PROFILE);

        heavySkill.UpdateSkill(curHero, false);
        superSkill.UpdateSkill(curHero, true);

        buyCost.text = cost.ToString();
    }

    public void FindUnits()
    {
        ServerController.Instance.Get.HireSearchStart(1);
    }

    public void BuyCurrent()
    {
        // curHero is set only in UpdateHireCard, so calling this before any response has arrived
        // throws a NullReferenceException.
        ServerController.Instance.Get.BuyHireHero(curHero.ID);
    }
}
