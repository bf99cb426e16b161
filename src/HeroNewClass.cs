/*
 * One selectable next-class card: UpdateCard stores the class id and fills its bonus cards, and
 * SetActiveBG swaps the background to mark selection.
 */
using UnityEngine;
using StaticClasses;
using UnityEngine.UI;

public class HeroNewClass : MonoBehaviour {

    [SerializeField] private HeroClassBonusCard[] bonusCards;
    [SerializeField] private Image cardBG;
    [SerializeField]private Sprite[] bg;

    private int classID;
    public int ClassID { get { return classID; } }

    public void UpdateCard(UnitClass unitClass) {
        classID = unitClass.id;

        for (int i = 0; i < bonusCards.Length; i++) {
            // A bonus with stat_bonus of zero is hidden just like a missing one.
            if (unitClass.bonus.Length > i && unitClass.bonus[i].stat_bonus != 0) {
                bonusCards[i].SetSkillDescr(unitClass.bonus[i]);
            } else {
                bonusCards[i].Deact();
            }
        }
    }

    public void SetActiveBG(bool isActive) {
        // bg[1] is the selected background and bg[0] the normal one.
        cardBG.sprite = bg[isActive ? 1 : 0];
    }

}
