/*
 * Opens the drop window and shows the player's new items, one per dropped-item slot. Slots beyond
 * the item count get ID 0 and hide, and items beyond the slot count are not shown.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ItemsDropWindow : MonoBehaviour {
    [SerializeField]
    private DroppedItem[] droppedItems;

    public void OpenWindow() {
        gameObject.SetActive(true);
        var items = PlayerData.Instance.itemsData.GetNewItems();
        for (int i = 0; i < this.droppedItems.Length; i++) {
            this.droppedItems[i].SetItem(items.Length > i ? items[i].item_id : 0);
        }
    }
}
