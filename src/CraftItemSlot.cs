using UnityEngine;

public class CraftItemSlot : ItemSlotBase {

    private void Awake() {
        ItemCraftWindow.OnSlotDeact += DeactSlot;
    }

    private void OnDestroy() {
        ItemCraftWindow.OnSlotDeact -= DeactSlot;
    }

    public override void SetItem(ServerResponces.Item item, int placedCount = 0) {
        base.SetItem(item, placedCount);
        
    }

    private void DeactSlot() {
        SlotBG = MainSceneStorage.GetSlotBG(0);
    }

    public override void OnPress() {
        ItemCraftWindow.OnSlotDeact();
        SlotBG = MainSceneStorage.GetSlotBG(1);
        ItemCraftWindow.OnItemSelect(CurItem);
    }
}
