/*
 * Right side of the item-combining panel: three place slots, info for the chosen item and a
 * preview of the result. Selecting an inventory item calls ActivateForPlace, which stores it as
 * curItem and restyles the slots. Pressing a place slot then puts that item in; with nothing
 * chosen, the first press marks the slot's item for removal and a second press clears it. Every
 * finished action fires OnSlotDeact, which drops the selection, empties slot 2 unless slots 0 and
 * 1 are both filled, and redraws the preview.
 */
using StaticClasses;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CraftRightContainer : MonoBehaviour {

    /// <summary>
    /// Static press channel: each CraftItemPlaceSlot invokes it with its item, index and blocked
    /// flag, and this container subscribes in Awake.
    /// </summary>
    public static Action<ServerResponces.Item, int, bool> OnPlaceSlotPressed;


    [SerializeField] private CraftItemPlaceSlot[] craftSlots;
    [SerializeField] private ItemInfo choosenItemInfo;
    [SerializeField] private CraftedItemInfo nextItemInfo;

    private ServerResponces.Item curItem;

    /// <summary>
    /// Index of the slot marked for removal, or -1 when none is marked.
    /// </summary>
    private int putOffSlotID = -1;

    private void Awake() {
        OnPlaceSlotPressed += PlaceSlotPressed;

        ItemCraftWindow.OnSlotDeact += DeactSlot;
    }

    private void OnDestroy() {
        OnPlaceSlotPressed -= PlaceSlotPressed;
        ItemCraftWindow.OnSlotDeact -= DeactSlot;
    }

    /// <summary>
    /// Slots are emptied through SetToSlot, so each change is also reported through
    /// OnItemSlotChangeState before the preview and selection are reset.
    /// </summary>
    public void ClearAll() {
        for (int i = 0; i < craftSlots.Length; i++) {
            SetToSlot(null, i);
        }

        nextItemInfo.UpdateLines(PlacedSlotsCount());
        UpdateItemInfo();
        DeactSlot();
    }

    public void ActivateForPlace(ServerResponces.Item item, bool isDeact = false) {
        int count = 0;
        curItem = item;

        for (int i = 0; i < craftSlots.Length; i++) {
            // count is the number of earlier slots holding an item, so slot 2 sees how many of
            // slots 0 and 1 are filled; both filled gives 2 and unblocks it.
            count += craftSlots[i].ActivateSlot(item, count) ? 1 : 0;
        }

        UpdateItemInfo();
    }

    private void PlaceSlotPressed (ServerResponces.Item item, int id, bool isSlotBlocked) {
        // A blocked slot ignores presses unless a removal is already marked.
        if (putOffSlotID == -1 && isSlotBlocked) return;

        if (curItem != null) {
            SetToSlot(curItem, id);
        }
        else if (putOffSlotID != -1) {
            // A second press while a removal is marked clears the marked slot, whichever slot was
            // pressed this time.
            SetToSlot(null, putOffSlotID);
        }
        else {
            // The first press with nothing chosen only marks and highlights the slot; returning
            // early skips the reset below so the mark survives.
            putOffSlotID = id;
            craftSlots[id].ActivateSlot(item, 0);
            return;
        }
            
        ItemCraftWindow.OnSlotDeact.InvokeSafe();
    }

    private void UpdateItemInfo() {
        if(curItem != null) {
            choosenItemInfo.SetItemData(curItem.item_id, StaticData.Instance.Get.GetItem(curItem.item_id));
        }
        else {
            choosenItemInfo.SetLabels(LocalizationController.Instance.GetText("L_ChooseItem"), string.Empty);
        }
    }

    private void SetToSlot(ServerResponces.Item item, int index) {
        craftSlots[index].SetItem(item);
        // Each slot change is reported with its index, and null means the slot was emptied.
        ItemCraftWindow.OnItemSlotChangeState(item, index);
    }

    private void UpdateLastSlot() {
        // Slot 2 may hold an item only while both lower slots are filled.
        if(!craftSlots[0].IsStored() || !craftSlots[1].IsStored()) {
            SetToSlot(null, 2);
        }
    }

    /// <summary>
    /// Runs for every OnSlotDeact, including presses on inventory slots, so any marked removal and
    /// chosen item are dropped there too.
    /// </summary>
    private void DeactSlot() {
        putOffSlotID = -1;
        curItem = null;
        UpdateItemInfo();
        UpdateLastSlot();
        nextItemInfo.UpdateLines(PlacedSlotsCount());
    }

    /// <summary>
    /// Assumes exactly three place slots.
    /// </summary>
    private int PlacedSlotsCount() {
        int count = 0;
        count += craftSlots[0].IsStored() ? 1 : 0;
        count += craftSlots[1].IsStored() ? 1 : 0;
        count += craftSlots[2].IsStored() ? 1 : 0;

        return count;
    }

    private void Update() {
        // While an item is chosen, a click whose UI raycast hits nothing tagged HeroItemSlot
        // cancels the choice through OnSlotDeact.
        if (curItem != null && Input.GetMouseButtonDown(0)) {
            List<RaycastResult> pointerCheckResults = UIController.RaycastedUI();
            for (int i = 0; i < pointerCheckResults.Count; i++) {
                if (pointerCheckResults[i].gameObject.tag.CompareTo("HeroItemSlot") == 0) {
                    return;
                }
            }

            ItemCraftWindow.OnSlotDeact.InvokeSafe();
        }
    }

    [Serializable]
    public struct ItemInfo {
        [SerializeField] private TextMeshProUGUI itemName;
        [SerializeField] private TextMeshProUGUI itemDescr;

        public void SetItemData (int id, Item item) {
            itemName.text = LocalizationController.Instance.GetText("N_Item" + id);
            itemDescr.text = LocalizationController.GetStatLabelWithVal(item.stats.item_stat_id, item.stats.value);
        }

        public void SetLabels(string name, string descr) {
            itemName.text = name;
            itemDescr.text = descr;
        }
    }

    [Serializable]
    private class CraftedItemInfo {
        [SerializeField] private Sprite randomItemSprite;
        [SerializeField] private ItemInfo itemInfo;

        [SerializeField] private Image ico;

        [SerializeField] private GameObject twoItemsLine;
        [SerializeField] private GameObject threeItemsLine;
        [SerializeField] private GameObject arrowConnectLine;
        [SerializeField] private GameObject arrow;

        /// <summary>
        /// Fewer than two items show the two-item line and arrow; two or more show the connecting
        /// line; three show the three-item line. Two items craft only when CheckSameTwoItems
        /// returns an id, and the preview shows that id plus 8, e.g. 2 gives item 10.
        /// </summary>
        public void UpdateLines(int itemsCount) {
            twoItemsLine.SetActiveSafe(itemsCount < 3);
            arrow.SetActiveSafe(itemsCount < 2);
            threeItemsLine.SetActiveSafe(itemsCount == 3);
            arrowConnectLine.SetActiveSafe(itemsCount >= 2);

            bool isCraftCondition = itemsCount == 3;
            // -1 means the two items make nothing, so the default craft labels show and the icon
            // is hidden.
            if (itemsCount == 2) {
                int resultItem = ItemCraftWindow.CheckSameTwoItems();
                isCraftCondition = resultItem != -1;

                if (isCraftCondition) {
                    ico.sprite = MainSceneStorage.GetItemIco(resultItem + 8);
                    itemInfo.SetItemData(resultItem + 8, StaticData.Instance.Get.GetItem(resultItem + 8));
                }
            }
            else if (itemsCount == 3) {
                // Three items give a random result: a fixed sprite and label, with an empty
                // description.
                ico.sprite = randomItemSprite;
                itemInfo.SetLabels(LocalizationController.Instance.GetText("L_NextItemRandom"), string.Empty);
            }

            if(!isCraftCondition) {
                itemInfo.SetLabels(LocalizationController.Instance.GetText("L_CragtPanel"), LocalizationController.Instance.GetText("L_CraftInfo"));
            }

            // The icon is hidden whenever no craft is possible, including with zero or one item.
            ico.enabled = isCraftCondition;
        }



    }
}
