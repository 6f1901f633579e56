using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The shop's receipt. Each time it is shown it sells every treasure the digger holds for its coin
/// price and lists the sale; equipment, traps and items with no price are kept.
/// </summary>
public class ReceiptPanel : MonoBehaviour {

	public UILabel titleLabel;
	public UILabel itemsLabel;
	public UILabel totalLabel;
	public GameObject closeButton;

	private void Awake() {
		titleLabel.text = GameManager.Instance.StrFactory.GetString("UI_SELL");
		InitCloseButton();
	}

	private void OnEnable() {
		InventoryHandler inventory = GameManager.Instance.CurrentDigger.Inventory;
		InventoryFactory factory = GameManager.Instance.InvFactory;
		int total = 0;
		itemsLabel.text = "";
		foreach (KeyValuePair<string, int> item in inventory.GetItemList().ToList()) {
			ItemData data = new ItemData();
			int price = factory.GetPrice(item.Key);
			if (item.Key == "Coins" || item.Value == 0 || price == 0)
				continue;
			if (!factory.GetItemData(ref data, item.Key) || data.slot != EquipmentSlot.NONE)
				continue;

			inventory.RemoveItemEntry(item.Key, item.Value);
			total += price * item.Value;
			itemsLabel.text += GameManager.Instance.StrFactory.GetString(item.Key + " - Name") + " x" + item.Value.ToString() + ": " + (price * item.Value).ToString() + "\n";
		}
		inventory.AddCoins(total);
		totalLabel.text = GameManager.Instance.StrFactory.GetString("UI_COINS") + ": " + total.ToString();
		if (total > 0)
			GameManager.Instance.SfxManager.Play("ItemPurchase");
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
					// Releases the input mode and modal flag taken by the sell button, and shows
					// Home's buttons again.
					StrataHUDManager.GUI_INPUT_MODE = false;
					GameManager.Instance.NotifyModal(false);
					GameObject home = GameObject.FindGameObjectWithTag("Home");
					GameManager.Instance.MetaHud.EnableSellButton(home);
					GameManager.Instance.MetaHud.EnableRestoreButtons(home);
					gameObject.SetActive(false);
				}
			};
		}
	}
}
