/*
 * Hero list panel that fills pooled slots with every unit in PlayerData, once on Start and again
 * whenever unit data is updated; the pool then deactivates slots left without a unit.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI .Extensions;

public class HeroesPanel : MonoBehaviour {
    public GameObject slotPrefab;
    public RectTransform contaner;

    [SerializeField] private HeroSlot[] array;
    private Pool<HeroSlot> heroesPool;

    private int MAX_POOL_LENGTH = 10;

    private void Start() {
        DataParser.OnUnitsUpdated += UpdateSlots;

        heroesPool = new Pool<HeroSlot>(ref array);

        UpdateSlots();
    }

    private void OnDestroy() {
        DataParser.OnUnitsUpdated -= UpdateSlots;
    }

    private void UpdateSlots() {
        // Slot i always shows unit i, so the list follows the order of the units data.
        for(int i = 0; i < PlayerData.Instance.unitsData.UnitsCount; i++) {
            heroesPool[i].UpdateSlot(PlayerData.Instance.unitsData.GetUnit(i));
        }

        heroesPool.DeactNonActive();
    }


}
