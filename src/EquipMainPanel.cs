using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The forge's panel. One row per slot, in the order of the slots list: the item held, the next
/// level's recipe and an upgrade button that is enabled while the inventory covers that recipe.
/// The lists are indexed alike and must each hold an entry per slot.
/// </summary>
public class EquipMainPanel : MonoBehaviour {

	public UILabel titleLabel;
	public GameObject closeButton;
	public List<EquipmentSlot> slots;
	public List<UILabel> itemLabels;
	public List<GameObject> upgradeButtons;
	public List<UISlider> progressBars;
	private Digger digger;

	private void Start() {
		digger = GameManager.Instance.CurrentDigger;
		titleLabel.text = GameManager.Instance.StrFactory.GetString("UI_UPGRADE");

		for (int i = 0; i < slots.Count; i++) {
			upgradeButtons[i].GetComponentInChildren<UILabel>().text = GameManager.Instance.StrFactory.GetString("UI_UPGRADE");
			UIEventListener listener = UIEventListener.Get(upgradeButtons[i]);
			// Copy of the loop variable, so each closure keeps its own slot.
			EquipmentSlot slot = slots[i];
			if (listener) {
				listener.onPress = delegate(GameObject go, bool pressed) {
					if (pressed) {
						GameManager.Instance.SfxManager.Play("ButtonPress");
					}
					else {
						// The recipe is paid from the inventory, coins included; the handler
						// equips the next level once its upgrade time is over.
						ItemData next = new ItemData();
						next.slot = slot;
						GameManager.Instance.InvFactory.GetItemByLevel(ref next, GetLevel(slot) + 1);
						foreach (KeyValuePair<string, int> resource in next.recipe) {
							digger.Inventory.UseItem(resource.Key, resource.Value);
						}
						if (InventoryFactory.IsTrap(slot)) {
							digger.Traps.UpgradeItem(slot);
						}
						else {
							digger.Equipment.UpgradeItem(slot);
						}
						GameManager.Instance.SfxManager.Play("ItemPurchase");
						GameManager.Instance.tutorialHandler.MarkAsDone(TutorialType.UPGRADE);
						RefreshPanel();
					}
				};
			}
		}

		RefreshPanel();
		InitCloseButton();
	}

	// The rows follow the upgrades as they finish.
	private void Update() {
		RefreshPanel();
	}

	public void RefreshPanel() {
		for (int i = 0; i < slots.Count; i++) {
			EquipmentSlot slot = slots[i];
			bool trap = InventoryFactory.IsTrap(slot);
			float progress = trap ? digger.Traps.PollUpgrade(slot) : digger.Equipment.PollUpgrade(slot);
			progressBars[i].value = progress;

			ItemData item = new ItemData();
			item.slot = slot;
			string text = "-";
			if (GetLevel(slot) >= 0 && GameManager.Instance.InvFactory.GetItemByLevel(ref item, GetLevel(slot))) {
				text = GameManager.Instance.StrFactory.GetString(item.name + " - Name");
			}
			ItemData next = new ItemData();
			next.slot = slot;
			if (GameManager.Instance.InvFactory.GetItemByLevel(ref next, GetLevel(slot) + 1)) {
				text += " > " + GameManager.Instance.StrFactory.GetString(next.name + " - Name") + ":";
				foreach (KeyValuePair<string, int> resource in next.recipe) {
					text += " " + resource.Value.ToString() + " " + GameManager.Instance.StrFactory.GetString(resource.Key + " - Name");
				}
			}
			itemLabels[i].text = text;

			// No second upgrade of a slot while one is under way.
			upgradeButtons[i].GetComponent<UIButton>().isEnabled = progress >= 1f &&
				(trap ? digger.Traps.HasResource(slot) : digger.Equipment.HasResource(slot));
		}
	}

	// Level -1 means nothing is held in the slot yet.
	private int GetLevel(EquipmentSlot slot) {
		return InventoryFactory.IsTrap(slot) ? digger.Traps.levels[slot] : digger.Equipment.levels[slot];
	}

	public void InitCloseButton() {
		closeButton.GetComponentInChildren<UILabel>().text = GameManager.Instance.StrFactory.GetString("UI_CLOSE");
		UIEventListener listener = UIEventListener.Get(closeButton);
		if (listener) {
			listener.onPress = delegate(GameObject go, bool pressed) {
				if (pressed) {
					GameManager.Instance.SfxManager.Play("ButtonPress");
				}
				else {
					// Releases the input mode and modal flag taken by the forge's button, and
					// shows that button again, before the panel destroys itself.
					StrataHUDManager.GUI_INPUT_MODE = false;
					GameManager.Instance.NotifyModal(false);
					UpgradeStructure forge = FindObjectOfType<UpgradeStructure>();
					GameManager.Instance.MetaHud.EnableUpgradeButton(forge.gameObject, forge.structName);
					NGUITools.Destroy(this.gameObject);
				}
			};
		}
	}
}
