/*
 * Base class for item slots. It holds the current item, shows its icon, optionally shows how many
 * copies remain, and leaves the press behavior to subclasses. SetItem always activates the slot,
 * and Deact hides it.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;

public abstract class ItemSlotBase : MonoBehaviour {
    [SerializeField]
    private Image slotBG;
    [SerializeField]
    private Image itemIco;
    [SerializeField]
    private TextMeshProUGUI countText;

    private ServerResponces.Item curItem;

    public Sprite SlotBG { set { slotBG.sprite = value; } }

    public ServerResponces.Item CurItem { get { return curItem; } }

    public virtual void SetItem(ServerResponces.Item item, int placedCount = 0) {
        curItem = item;
        bool notNull = item != null;
        // A null item hides the icon while the slot itself stays active.
        itemIco.enabled = notNull;
        if (notNull) {
            itemIco.sprite = MainSceneStorage.GetItemIco(item.item_id);
        }
        //Only Hero item window
        if (countText != null) {
            countText.text = (PlayerData.Instance.itemsData.GetItem(item.item_id).ItemsCount - placedCount).ToString();
        }
        gameObject.SetActiveSafe(true);
    }

    public void Deact() {
        gameObject.SetActiveSafe(false);
    }

    public abstract void OnPress();
}
