/*
 * Runs a modal panel that converts Star Ore one unit at a time into one of three resources. Init
 * must be called after Awake: it stores the digger and the rating trigger, wires the three convert
 * buttons and the close button, and draws the first state. Each conversion changes the digger's
 * inventory, spawns floating "-1"/"+1" texts and calls RefresPanel to redraw. Awake turns the
 * modal flags on and the close button turns them off again before destroying the panel.
 */
using UnityEngine;
using System.Collections.Generic;

public class ConvertPanel : MonoBehaviour {

	public UILabel titleLabel;
	public UILabel countLabel;
	public GameObject closeButton;
	public List< UISprite> resourceIcons;
	public List< UISprite> oreSprites;
	public List< GameObject> convertButtons;
	/// <summary>
	/// Set only by Init; the close button's release handler calls ShowButtons on it, so closing
	/// before Init would fail.
	/// </summary>
	private RatingTrigger ratingTrigger;
	private Digger digger;

	private void Awake() {
		StrataHUDManager.GUI_INPUT_MODE = true;
		GameManager.Instance.NotifyModal( true);
	}

	public void Init( RatingTrigger ratingTrigger) {
		this.ratingTrigger = ratingTrigger;
		digger = GameManager.Instance.CurrentDigger;
		titleLabel.text = GameManager.Instance.StrFactory.GetString("UI_CONVERT_RESOURCES");

		// Three slots are assumed: convertButtons, resourceIcons and oreSprites must each hold at
		// least three entries, in the order fossil, osirium, crystal.
		for ( int i = 0; i < 3; i++) {
			convertButtons[i].GetComponentInChildren< UILabel>().text = GameManager.Instance.StrFactory.GetString("UI_CONVERT");
			UIEventListener listener = UIEventListener.Get( convertButtons[i]);
			// The closures below must not capture the shared loop variable i, which would read 3
			// once the loop ends; this per-iteration copy keeps each button on its own icon slot.
			int index = i;
			if ( i == 0) { // fossil
				resourceIcons[i].spriteName = GameManager.Instance.IconManager.GetSprite("Fossil");
				if ( listener) {
					listener.onPress = delegate( GameObject go, bool pressed) {
						if ( pressed) { // press
							GameManager.Instance.SfxManager.Play( "ButtonPress");
						}
						else { // release
							// On release, one Star Ore is spent and one Fossil is added. For
							// example, with 2 Star Ore the count label reads ": 1" after
							// RefresPanel.
							digger.Inventory.UseItem( "Star Ore", 1);
							digger.Inventory.AddItem( "Fossil", 1, false, null);
							AddFloatingText( "-1", oreSprites[index].gameObject);
							AddFloatingText( "+1", resourceIcons[index].gameObject);
							RefresPanel();
						}
					};
				}
			}
			else if ( i == 1) { // osirium
				resourceIcons[i].spriteName = GameManager.Instance.IconManager.GetSprite("Osirium");
				if ( listener) {
					listener.onPress = delegate( GameObject go, bool pressed) {
						if ( pressed) { // press
							GameManager.Instance.SfxManager.Play( "ButtonPress");
						}
						else { // release
							digger.Inventory.UseItem( "Star Ore", 1);
							digger.Inventory.AddItem( "Osirium", 1, false, null);
							AddFloatingText( "-1", oreSprites[index].gameObject);
							AddFloatingText( "+1", resourceIcons[index].gameObject);
							RefresPanel();
						}
					};
				}
			}
			else if ( i == 2) { // crystal
				resourceIcons[i].spriteName = GameManager.Instance.IconManager.GetSprite("Crystal");
				if ( listener) {
					listener.onPress = delegate( GameObject go, bool pressed) {
						if ( pressed) { // press
							GameManager.Instance.SfxManager.Play( "ButtonPress");
						}
						else { // release
							digger.Inventory.UseItem( "Star Ore", 1);
							digger.Inventory.AddItem( "Crystal", 1, false, null);
							AddFloatingText( "-1", oreSprites[index].gameObject);
							AddFloatingText( "+1", resourceIcons[index].gameObject);
							RefresPanel();
						}
					};
				}
			}
		}

		RefresPanel();
		InitCloseButton();
	}

	/// <summary>
	/// Redraws the Star Ore count and disables buttons, reading the inventory dictionary directly;
	/// a missing key is treated the same as a count of zero.
	/// </summary>
	public void RefresPanel() {
		InventoryHandler invHandler = digger.Inventory;

		if ( invHandler.GetItemList().ContainsKey("Star Ore")) {
			countLabel.text = ": " + invHandler.GetItemList()[ "Star Ore"].ToString();
		}
		else {
			countLabel.text = ": 0";
		}

		// With no Star Ore, all three buttons are disabled and the per-resource checks below are
		// skipped.
		if ( !invHandler.GetItemList().ContainsKey("Star Ore") || invHandler.GetItemList()[ "Star Ore"] == 0) {
			for ( int i = 0; i < 3; i++) {
				convertButtons[i].GetComponent< UIButton>().isEnabled = false;
			}
			return;
		}

		// Each remaining check disables one button when the digger holds none of the resource that
		// button produces; no path here sets isEnabled back to true.
		if ( !invHandler.GetItemList().ContainsKey("Fossil") || invHandler.GetItemList()[ "Fossil"] == 0) {
			convertButtons[0].GetComponent< UIButton>().isEnabled = false;
		}
		if ( !invHandler.GetItemList().ContainsKey("Osirium") || invHandler.GetItemList()[ "Osirium"] == 0) {
			convertButtons[1].GetComponent< UIButton>().isEnabled = false;
		}
		if ( !invHandler.GetItemList().ContainsKey("Crystal") || invHandler.GetItemList()[ "Crystal"] == 0) {
			convertButtons[2].GetComponent< UIButton>().isEnabled = false;
		}
	}

	public void InitCloseButton() {
		closeButton.GetComponentInChildren< UILabel>().text = GameManager.Instance.StrFactory.GetString("UI_CLOSE");
		UIEventListener listener = UIEventListener.Get( closeButton);
		if ( listener) {
			listener.onPress = delegate( GameObject go, bool pressed) {
				if ( pressed) { // press
					GameManager.Instance.SfxManager.Play( "ButtonPress");
				}
				else { // release
					// Undoes what Awake set, then shows the rating trigger's buttons, so the panel
					// is destroyed last.
					StrataHUDManager.GUI_INPUT_MODE = false;
					GameManager.Instance.NotifyModal( false);
					ratingTrigger.ShowButtons();
					NGUITools.Destroy( this.gameObject);
				}
			};
		}
	}

	public void AddFloatingText( string text, GameObject gameObject) {
		// The prefab is loaded from Resources on each call and parented under the given object, so
		// the text appears at that icon.
		GameObject floatingText = NGUITools.AddChild( gameObject, Resources.Load("Prefabs/HUD/FloatingText") as GameObject);
		// Passes 4.0 and a vector of 80 on the y axis to FloatingText.Init.
		floatingText.GetComponent< FloatingText>().Init( text, 4.0f, new Vector3( 0.0f, 80.0f, 0.0f));
	}
}
