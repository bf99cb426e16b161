/*
 * Shows one unit's card in the hero item window: the big icon from its hero storage entry, plus
 * its level, name, damage and HP.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace HeroItems {
    public class UnitData : MonoBehaviour {
        [SerializeField]
        private Image unitIco;
        [SerializeField]
        private TextMeshProUGUI level;
        [SerializeField]
        private TextMeshProUGUI unitName;
        [SerializeField]
        private TextMeshProUGUI unitDMG;
        [SerializeField]
        private TextMeshProUGUI unitHP;
        [SerializeField]
        private TextMeshProUGUI unitRarity;

        public void SetUnit(Unit unit) {
            // The icon is looked up by unitID, which is a different field from the ID used for
            // server requests.
            MainStorage.Instance.GetHeroStorageByID(unit.unitID).SetBigIcoWithAlign(unitIco, WindowNames.UNIT_ITEMS);
            this.level.text = unit.level.ToString();
            this.unitName.text = unit.UnitName;
            this.unitDMG.text = unit.Damage.ToString();
            this.unitHP.text = unit.HP.ToString();
        }
    }
}
