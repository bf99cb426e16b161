/*
 * Manages the hero's equipment slots. It holds the item selected from the inventory and the slot
 * number marked for take-off, refreshes the slots from player data on each DataParser item update,
 * and sends put-on and take-off requests to the server. The first press on a filled slot only
 * marks it, and a second press on the same slot takes its item off. Any click outside objects
 * tagged HeroItemSlot while something is selected resets everything through UpdateSlots.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using HeroItems;

public class HeroItemSlotController : MonoBehaviour {
    [SerializeField]
    private HeroItemPlacedSlot[] placedSlots;
    [SerializeField]
    private GameObject itemInfoContainer;
    [SerializeField]
    private TextMeshProUGUI itemName;
    [SerializeField]
    private TextMeshProUGUI itemDescr;

    private HeroItemWindow heroitemWindow;

    private ServerResponces.Item curItem;
    /// <summary>
    /// -1 means no slot is marked for take-off; otherwise it holds a 1-based slot number.
    /// </summary>
    private int putOffSlotIndex = -1;

    public ServerResponces.Item CurItem { get { return curItem; } }

    void Awake() {
        heroitemWindow = GetComponent<HeroItemWindow>();
        DataParser.OnItemsUpdate += UpdateSlots;
    }

    void OnDestroy() {
        DataParser.OnItemsUpdate -= UpdateSlots;
    }

    public void ActivateSlots(ServerResponces.Item item, bool isDeact = false) {
        curItem = item;
        for (int i = 0; i < this.placedSlots.Length; i++) {
            this.placedSlots[i].SetActiveSlot(isDeact);
        }
        UpdateItemInfo(item);
    }

    public void PreparePutOff(int slotIndex) {
        // A second press on the marked slot takes its item off; slot numbers are 1-based, so slot
        // 2 reads placedSlots[1].
        if (slotIndex == putOffSlotIndex) {
            SetToSlot(placedSlots[putOffSlotIndex - 1].CurItem , putOffSlotIndex, false);
        }
        else {
            putOffSlotIndex = slotIndex;
            // ActivateSlots(null) clears curItem, so the item is saved first to keep its info
            // panel showing.
            ServerResponces.Item item = curItem;
            ActivateSlots(null);
            UpdateItemInfo(item);
        }
    }

    public void UpdateSlots() {
        // Every slot is emptied before refilling, so slots whose item was taken off end up empty.
        putOffSlotIndex = -1;
        for (int i = 0; i < this.placedSlots.Length; i++) {
            this.placedSlots[i].SetItem(null);
        }
        var items = PlayerData.Instance.itemsData.GetUnitItems(heroitemWindow.ActiveUnit.ID);
        if (items != null) {
            for (int i = 0; i < items.Count; i++) {
                // user_unit_slot is 1-based, and each equipped item goes to index slot - 1.
                this.placedSlots[items[i].user_unit_slot - 1].SetItem(items[i]);
            }
        }
        ActivateSlots(null, true);
    }

    public void SetToSlot(ServerResponces.Item item, int slotNumber, bool isPutOn) {
        ServerController.Instance.Get.SetItemToSlot(heroitemWindow.ActiveUnit.ID, item.id, slotNumber, isPutOn);
    }

    void UpdateItemInfo(ServerResponces.Item item) {
        itemInfoContainer.SetActiveSafe(item != null);
        if(item != null) {
            this.itemName.text = LocalizationController.Instance.GetText("N_Item" + item.item_id);
            this.itemDescr.text = TextController.ReplaceWith('x', LocalizationController.Instance.GetText("D_Bonus" + item.itemStatID), TextController.ToPercents(item.itemStatVal));
        }
    }

    void Update() {
        // Runs only while an item is selected or a slot is marked. A press whose UI raycast hits
        // any object tagged HeroItemSlot is left to that slot; any other press resets the slots.
        if(this.curItem != null || this.putOffSlotIndex != -1)
        if (Input.GetMouseButtonDown(0)) {
            var raycastes = UIController.RaycastedUI();
            for (int i = 0; i < raycastes.Count; i++) {
                if(raycastes[i].gameObject.tag.CompareTo("HeroItemSlot") == 0) {
                    return;
                }
            }
            UpdateSlots();
        }
    }
}
