/*
 * Shows one stat bonus as a card: SetSkillDescr makes it visible and fills the localized value
 * line and bonus name, while Deact hides it.
 */
using StaticClasses;
using TMPro;
using UnityEngine;

public class HeroClassBonusCard : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI descr;
    [SerializeField] private TextMeshProUGUI name;

    public void SetSkillDescr(Bonus bonus)
    {
        gameObject.SetActiveSafe(true);

        descr.text = LocalizationController.GetStatLabelWithVal(bonus.stat_id, bonus.stat_bonus);
        // The name key is the stat id appended to N_Bonus, so stat id 3 looks up N_Bonus3.
        name.text = LocalizationController.Instance.GetText("N_Bonus" + bonus.stat_id);


    }

    public void Deact() {
        gameObject.SetActiveSafe(false);
    }

}
