/*
 * One level group of items, split over item lines and used by both the hero item window and the
 * craft window. Each CheckLevel writes the level heading, fetches the player's items of that level
 * and adds them to the lines. It then lets every line settle and hides the whole group when no
 * line received an item. The hero version filters by bonus stat, and the craft version leaves out
 * copies already placed in craft slots.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ItemLevel : MonoBehaviour {
    [SerializeField]
    private TextMeshProUGUI levelLabel;
    [SerializeField]
    private ItemsLine[] lines;

    #region HeroItemWindow

    public void CheckLevel(int level, int bonusFilter) {
        SetItemLevelText(level);
        var items = PlayerData.Instance.itemsData.GetItemsByLevel(level);
        if (items != null) {
            SetItemsToLines(items, bonusFilter);
        }
        // The group is also hidden when the player has no items of this level, because every line
        // stays empty.
        gameObject.SetActiveSafe(CheckLinesActive());
    }

    #endregion

    #region CraftItemWindow
    public void CheckLevel(int level, List<ServerResponces.Item> itemPlaced) {
        SetItemLevelText(level);
        var items = PlayerData.Instance.itemsData.GetItemsByLevel(level);
        if (items != null) {
            SetItemsToLines(items, itemPlaced);
        }
        gameObject.SetActiveSafe(CheckLinesActive());
    }
    #endregion

    void SetItemLevelText(int level) {
        levelLabel.text = MutableString.Start.Add(LocalizationController.Instance.GetText("L_Items", TextDecorator.TextMods.WITH_CAPITAL)).Add(" ").Add(level).Add(" ").Add(LocalizationController.Instance.GetText("Label_Lvl")).ToString();
    }


    bool CheckLinesActive() {
        bool res = false;
        for (int i = 0; i < this.lines.Length; i++) {
            // |= is used instead of || so that every line's SetActive runs and resets its counter.
            res |= lines[i].SetActive();
        }
        return res;
    }

    void SetItemsToLines(List<ItemInfo> items, int bonusFilter) {
        for (int i = 0; i < items.Count; i++) {
            // A filter of -1 lets every item through; each entry is shown once with a placed count
            // of 0.
            if (bonusFilter == -1 || bonusFilter == items[i].FreeServerItem.itemStatID) {
                AddToLine(items[i].FreeServerItem, 0);
            }
        }
    }


    void SetItemsToLines(List<ItemInfo> items, List<ServerResponces.Item> itemPlaced) {
        for (int i = 0; i < items.Count; i++) {
            // Counts the craft slots holding this item type. For example, with 3 owned and 2
            // placed, the next free copy is shown with count 2, so a count label reads 1.
            int countPlaced = 0;
            for (int j = 0; j < itemPlaced.Count; j++) {
                if(itemPlaced[j] != null && itemPlaced[j].item_id == items[i].ItemID) {
                    countPlaced++;
                }
            }
            // A type whose copies are all placed is skipped.
            if(countPlaced < items[i].ItemsCount) {
                AddToLine(items[i].GetFreeItem(countPlaced), countPlaced);
            }
        }
    }

    private void AddToLine(ServerResponces.Item item, int count) {
        // The first line takes four items, and later items go to the second line.
        if (lines[0].ActiveCount == 4)
            lines[1].AddItem(item, count);
        else
            lines[0].AddItem(item, count);
    }
}
