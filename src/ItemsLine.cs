/*
 * A row of item slots filled left to right, where elemIndex is the last filled slot and -1 means
 * the row is empty. SetActive ends a filling pass. It hides the row if empty; otherwise it hides
 * unused slots and sets right padding from ItemsController for the filled count. It then resets
 * the counter for the next pass.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ItemsLine : MonoBehaviour {
    [SerializeField]
    private ItemSlotBase[] lineSlots;
    [SerializeField]
    private HorizontalLayoutGroup layout;

    private int elemIndex = -1;

    void Awake() {
        // Reads ItemsController's spacing, which is set in that component's Awake.
        this.layout.spacing = ItemsController.SpaceAmount;
    }

    public void AddItem(ServerResponces.Item item, int count) {
        elemIndex++;
        gameObject.SetActiveSafe(true);
        lineSlots[elemIndex].SetItem(item, count);
    }

    //Returns true if line have active slots
    public bool SetActive() {
        if(elemIndex == -1) {
            gameObject.SetActiveSafe(false);
            return false;
        }
        for (int i = elemIndex + 1; i < lineSlots.Length; i++) {
            lineSlots[i].Deact();
        }
        // Two filled slots, for example, ask for GetRightOffset(2), which reads padding entry 2.
        layout.padding.right = ItemsController.GetRightOffset(this.elemIndex + 1);
        elemIndex = -1;
        return true;
    }

    public int ActiveCount { get { return elemIndex + 1; } }
}
