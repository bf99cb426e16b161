/*
 * One bonus stat row on the hero profile, bound to a stat by its position among its siblings; a
 * row whose value is zero is hidden.
 */
using TMPro;
using UnityEngine;

public class HeroProfileBonusStat : MonoBehaviour {

    [SerializeField] private TextMeshProUGUI amount;
    [SerializeField] private TextMeshProUGUI name;

    public void UpdateBonusStatCard(Unit unit) {
        // Sibling 0 reads stat 6 and the label N_Bonus7, because label keys run one above the stat
        // index.
        int index = transform.GetSiblingIndex() + 6; //индекс с бонуса 6 бонусом - полетели все остальные скилы.
        float value = unit.GetStat(index);

        gameObject.SetActiveSafe(value != 0);
        amount.text = string.Format("+{0}", value);
        name.text = LocalizationController.Instance.GetText(string.Format("N_Bonus{0}", index + 1));
    }

}
