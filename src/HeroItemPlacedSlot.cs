/*
 * A hero equipment slot with a fixed slot number. Pressing it while empty and while the controller
 * holds a selected item asks the server to put that item on here. Pressing it while filled hands
 * the slot number to the controller's two-press take-off flow.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using HeroItems;

public class HeroItemPlacedSlot : ItemSlotBase {
    [SerializeField]
    private int curSlotNumber;

    private HeroItemSlotController controller;

    void Awake() {
        this.controller = GetComponentInParent<HeroItemSlotController>();
    }

    public override void OnPress() {
        if(CurItem == null) {
            if(controller.CurItem != null) {
                controller.SetToSlot(controller.CurItem, curSlotNumber, true);
                // The selection is cleared and all slots are drawn deactivated right after the
                // request is sent.
                controller.ActivateSlots(null, true);
            }
        }
        else {
            controller.PreparePutOff(this.curSlotNumber);
        }
    }

    public void SetActiveSlot(bool isDeact) {
        // Background sprite index: 0 when deactivated, 1 when empty, 2 when occupied.
        SlotBG = MainSceneStorage.GetSlotBG(isDeact ? 0 : (CurItem == null ? 1 : 2));
    }

    public override void SetItem(ServerResponces.Item item, int placedCount = 0) {
        base.SetItem(item, placedCount);
    }
}
