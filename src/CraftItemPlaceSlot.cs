/*
 * One of the three craft target slots. ActivateSlot picks its background state, 0 with no item
 * chosen, 1 when empty and 2 when filled or blocked, and reports whether it holds an item. A press
 * forwards its item, index and blocked flag to CraftRightContainer.
 */
using UnityEngine;

public class CraftItemPlaceSlot : ItemSlotBase {
    [SerializeField] private int slotIndex;

    private bool isBlockedSlot = false;

    private void Awake() {
        ItemCraftWindow.OnSlotDeact += DeactSlot;
    }

    private void OnDestroy() {
        ItemCraftWindow.OnSlotDeact -= DeactSlot;
    }

    public override void SetItem(ServerResponces.Item item, int placedCount = 0) {
        base.SetItem(item, placedCount);

    }

    public bool ActivateSlot(ServerResponces.Item activeItem, int pacedItemsCount) {
        // Slot 2 is blocked unless both earlier slots are filled; with only one filled, state
        // becomes 2 and the blocked state is kept.
        int state = slotIndex == 2 && pacedItemsCount != 2 ? 2 : 0;
        isBlockedSlot = state == 2;

        if (!isBlockedSlot) {
            state = activeItem == null ? 0 : CurItem == null ? 1 : 2;
        }

        SlotBG = MainSceneStorage.GetSlotBG(state);
        return IsStored();
    }

    public bool IsStored() {
        return CurItem != null;
    }

    private void DeactSlot() {
        SlotBG = MainSceneStorage.GetSlotBG(0);
    }

    public override void OnPress() {
        CraftRightContainer.OnPlaceSlotPressed(CurItem, slotIndex, isBlockedSlot);
    }
}
