/*
 * Hero item window that lists the player's units as pooled cards and shows the active unit's
 * stats. It also lists free items grouped by level, with an optional bonus filter, and counts
 * unequipped items per bonus type. OnEnable resets the filter and rebuilds both the window and the
 * equipment slots, and each DataParser items update rebuilds the window again. Selecting a hero
 * stores it as ActiveUnit, which the slot controller uses for its server requests.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using HeroItems;

public class HeroItemWindow : MonoBehaviour {
    [SerializeField]
    private GameObject heroesPrefab;
    [SerializeField]
    private Transform heroesContainer;
    [SerializeField]
    private UnitData unitData;
    [SerializeField]
    private ItemLevel[] levels;
    [SerializeField]
    private TextMeshProUGUI[] itemsFilterCount;

    private HeroItemSlotController placedSlotsController;

    private AutoPool<InventoryUnitCard> autoPool;
    private Unit activeUnit;
    /// <summary>
    /// Raised with the unit ID each time a hero is selected.
    /// </summary>
    public static System.Action<int> OnSelectUpdate;

    /// <summary>
    /// -1 means no bonus filter; otherwise it holds an item stat ID that ItemLevel compares
    /// against.
    /// </summary>
    private int curFilter = -1;

    public Unit ActiveUnit { get { return this.activeUnit; } }
	
	void Awake() {
        placedSlotsController = GetComponent<HeroItemSlotController>();
        // The pool callback fills pool entry i with the player's unit i.
        this.autoPool = new AutoPool<InventoryUnitCard>(() => {
            for (int i = 0; i < PlayerData.Instance.unitsData.UnitsCount; i++) {
                this.autoPool[i].SetUnit(PlayerData.Instance.unitsData.GetUnit(i));
            }
        }, heroesPrefab, heroesContainer, 10);
        DataParser.OnItemsUpdate += UpdateWindow;
	}

    void OnDestroy() {
        DataParser.OnItemsUpdate -= UpdateWindow;
    }

    void OnEnable() {
        this.curFilter = -1;
        UpdateWindow();
        this.placedSlotsController.UpdateSlots();
    }

    public void SetActiveHero(Unit unit) {
        activeUnit = unit;
        OnSelectUpdate.InvokeSafe(activeUnit.ID);
    }

    void UpdateWindow() {
        this.autoPool.UpdatePool(true);
        this.unitData.SetUnit(activeUnit);
        for (int i = 0; i < this.levels.Length; i++) {
            // Levels are 1-based, so levels[0] shows level 1.
            this.levels[i].CheckLevel(i + 1, this.curFilter);
        }
        UpdateItemFilters();
    }

    public void ActiveSlotState(ServerResponces.Item item) {
      this.placedSlotsController.ActivateSlots(item);
    }

    void UpdateItemFilters() {
        // One counter is made for each stat ID among the level-1 static items, starting at 0.
        var filtCount = new Dictionary<int, int>();
        var itemLevel1 = StaticData.Instance.Get.GetItemsLevel(1);
        for (int i = 0; i < itemLevel1.Count; i++) {
            filtCount.Add(itemLevel1[i].stats.item_stat_id, 0);
        }
        var items = PlayerData.Instance.itemsData.UserItems;
        for (int i = 0; i < items.Length; i++) {
            if (filtCount.ContainsKey(items[i].itemStatID)) {
                // Only unequipped items (user_unit_id 0) whose stat ID has a counter are counted.
                if (items[i].user_unit_id == 0)
                    filtCount[items[i].itemStatID]++;
            }
        }
        int j = 0;
        foreach (KeyValuePair<int, int> pair in filtCount) {
            // The j-th counter met while enumerating is written to label j.
            this.itemsFilterCount[j].text = pair.Value.ToString();
            j++;
        }
    }

    public void SetFilter(int filter) {
        this.curFilter = filter;
        UpdateWindow();
    }
}
