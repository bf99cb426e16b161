/*
 * Item crafting window that tracks three craft slots, keeps the level lists in step with what is
 * placed, and sends a craft request when the slots allow it. Item selections and slot changes
 * arrive through the static OnItemSelect and OnItemSlotChangeState actions. A finished craft or
 * re-enabling the window clears the slots and rebuilds. A static reference to the last awakened
 * instance lets CheckSameTwoItems read the slots.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ItemCraftWindow : MonoBehaviour {
	[SerializeField]
	private ItemLevel[] levels;
	[SerializeField]
	private CraftRightContainer craftRight;

	private static ItemCraftWindow THIS;

	public static Action<ServerResponces.Item> OnItemSelect;
	public static Action OnSlotDeact;
	public static Action<ServerResponces.Item, int> OnItemSlotChangeState; //Положили или Убрали предмет из ячейки

	private List<ServerResponces.Item> itemsInSlots;


	void Awake() {
		ItemCraftWindow.OnItemSelect += ItemPressed;
		ItemCraftWindow.OnItemSlotChangeState += SetItemInSlot;
		ServerController.OnItemCrafted += UpdateWindow;
		THIS = this;
	}

	void OnDestroy() {
		ItemCraftWindow.OnItemSelect -= ItemPressed;
		ItemCraftWindow.OnItemSlotChangeState -= SetItemInSlot;
		ServerController.OnItemCrafted -= UpdateWindow;
	}

	void OnEnable() {
		UpdateWindow();
	}

	void UpdateWindow() {
		// Three empty slots: slots 0 and 1 are required for a craft, and slot 2 is optional.
		this.itemsInSlots = new List<ServerResponces.Item>() {null, null, null};
		this.craftRight.ClearAll();
		UpdateLevels();
	}

	void UpdateLevels() {
		for (int i = 0; i < this.levels.Length; i++) {
			this.levels[i].CheckLevel(i+1, this.itemsInSlots);
		}
	}

	void SetItemInSlot(ServerResponces.Item item, int slotID) {
		// The levels are rebuilt after each change so placed copies are left out of the free
		// counts.
		this.itemsInSlots[slotID] = item;
		UpdateLevels();
	}

	void ItemPressed(ServerResponces.Item item) {
		this.craftRight.ActivateForPlace(item, false);
	}

	public void TryCraft() {
        // Both first slots must be filled and all filled slots must share a level. With slot 2
        // empty, the two items must also share item_id, and -1 is sent as the third ID. With slot
        // 2 filled, the request is sent without the same-ID check.
        if(itemsInSlots[0] == null || itemsInSlots[1] == null) return;
        if (!HasSameLevel(false)) return;
		if (itemsInSlots[2] == null) {
            int itemID = CheckSameTwoItems();
            if (itemID != -1) {
                ServerController.Instance.Get.CraftItem(itemsInSlots[0].id, itemsInSlots[1].id, -1);
            }
        } else
            ServerController.Instance.Get.CraftItem(itemsInSlots[0].id, itemsInSlots[1].id, itemsInSlots[2].id);
	}

	public static int CheckSameTwoItems() {
		var items = THIS.itemsInSlots;
		// Returns the shared item_id of slots 0 and 1, or -1 when they differ.
		if (items[0].item_id == items[1].item_id)
			return items[0].item_id;
		return -1;
	}

    public bool HasSameLevel(bool checkOnlyTwoItems) {
        var items = this.itemsInSlots;
        bool res = true;
        int itemLevl = ItemsData.GetItemLevel(items[0].item_id);
        res &= itemLevl == ItemsData.GetItemLevel(items[1].item_id);
        // Slot 2 is compared only when checkOnlyTwoItems is false and the slot holds an item.
        if (!checkOnlyTwoItems && items[2] != null)
            res &= itemLevl == ItemsData.GetItemLevel(items[2].item_id);
        return res;
    }
}
