/*
 * Displays one dropped item with its icon, localized name and level. An item ID of 0 means an
 * empty slot and hides the object.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class DroppedItem : MonoBehaviour {
    [SerializeField]
    private Image ico;
    [SerializeField]
    private TextMeshProUGUI itemName;
    [SerializeField]
    private TextMeshProUGUI itemLVL;

    public void SetItem(int itemID) {
        // For ID 0 the object is hidden and every lookup is skipped, so GetItem is never called
        // with 0.
        gameObject.SetActiveSafe(itemID != 0);
        if (itemID != 0) {
            ico.sprite = MainSceneStorage.GetItemIco(itemID);
            itemName.text = LocalizationController.Instance.GetText(LocalizationController.GetItemLabel(itemID, false));
            itemLVL.text = string.Format("{0}:{1}", LocalizationController.Instance.GetText("Label_Lvl", TextDecorator.TextMods.FIRST_WORD), StaticData.Instance.Get.GetItem(itemID).level);
        }
    }
}
