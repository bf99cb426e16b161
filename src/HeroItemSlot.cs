/*
 * An inventory slot in the hero item window. Pressing it makes the window select this slot's item,
 * which lights up the hero's equipment slots.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using HeroItems;

public class HeroItemSlot : ItemSlotBase {
    private HeroItemWindow heroItemWindow;
	
	void Awake () {
        this.heroItemWindow = GetComponentInParent<HeroItemWindow>();
	}

    public override void SetItem(ServerResponces.Item item, int placedCount = 0) {
        base.SetItem(item, placedCount);
    }

	public override void OnPress() {
        heroItemWindow.ActiveSlotState(this.CurItem);
	}
}
