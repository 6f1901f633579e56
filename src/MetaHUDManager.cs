/*
 * Runs the meta-level HUD. It holds serialized references to buttons and panels, wires NGUI press
 * handlers when spawned, and exposes Enable and Disable pairs that other code calls to show
 * context buttons over world objects through a UIAttacher. The handlers share static flags in
 * StrataHUDManager: GUI_INPUT_MODE is set while a button is held down, and most Enable methods
 * return early while GUI_MODAL_PRESENT is set. Opening a panel reports a modal through
 * GameManager.NotifyModal. Labels and charges for the restore buttons depend on the order of the
 * group's children.
 */
using UnityEngine;

public class MetaHUDManager :  MonoBehaviour
{	
	[SerializeField]
	private UILabel coinLabel;
	
	/* Receipt Panel properties */
	[SerializeField]
	private UIPanel receiptPanel;
	
	/* Button Group 1 */
	[SerializeField]
	private GameObject sellButton;
	
	public GameObject upgradeButton;
	
	[SerializeField]
	private GameObject equipButton;
	
	[SerializeField]
	private GameObject portalButton;		
	
	[SerializeField]
	private GameObject pauseButton;
	
	/* Button Group 2 */		
	
	[SerializeField]
	private GameObject followButton;
	
	public PromptFader tutorialPrompt;

	[SerializeField]
	private GameObject wipeButton;

	public NotificationHandler notifHandler;

	/// <summary>
	/// The children are read in order: the first restores hp, the second repairs durability and the
	/// third restores light. Both labels and costs depend on this order.
	/// </summary>
	[SerializeField]
	private GameObject restoreButtonGroup;
	
	/// <summary>
	/// Parent of every panel created by AddNewPanel.
	/// </summary>
	[SerializeField]
	private GameObject panelContainer;
	
	/// <summary>
	/// Passed to each UIAttacher so it can place a button over its world target.
	/// </summary>
	[SerializeField]
	private Camera uiCamera;
	
	[SerializeField]
	private GameObject mainPanel;
	
	public GameObject upgradePanelPrefab;
	
	public GameObject equipMainPrefab;
	
	public GameObject resourcePrefab;
	
	public GameObject rewardsPanelPrefab;

	/// <summary>
	/// Static flag that the wipe button resets to false.
	/// </summary>
	public static bool blockSave = false;
	
	/// <summary>
	/// Runs when the HUD is spawned. It first registers itself as GameManager.MetaHud, then wires
	/// every button, and several of the Init methods end by hiding their own buttons. The receipt
	/// panel starts hidden.
	/// </summary>
	private void OnSpawned()
	{
		Singleton<GameManager>.Instance.MetaHud = this;
		
		InitSellButton();
		
		InitEquipButton();
		
		InitUpgradeButton();
		
		InitPortalButton();
		
		InitPauseButton();
		
		InitFollowButton();

		InitWipeButton();
		
		InitRestoreButtons();
		
		/* Disable Receipt Panel */
		receiptPanel.gameObject.SetActive(false);
	}
	
	/********************/
	/* Update HUD Value */
	/********************/
		
	public void UpdateCoinValue(int coins)
	{
		// The text is the localized UI_COINS string, a colon and the coin count.
		coinLabel.text = Singleton<GameManager>.Instance.StrFactory.GetString("UI_COINS") +": " +coins.ToString();
	}
	
	/// <summary>
	/// Recomputes the price on each restore button from the digger's current stats, using the same
	/// formulas ResolveRestoreCost charges, so the labels match what a press costs.
	/// </summary>
	public void UpdateRestoreButtonLabels()
	{
		int count = 0;
		foreach (Transform button in restoreButtonGroup.transform)
		{					
			UILabel label = button.GetComponentInChildren<UILabel>();
			if (count == 0)
			{
				int dif = Singleton<GameManager>.Instance.CurrentDigger.MaxHp - Singleton<GameManager>.Instance.CurrentDigger.Hp;
				label.text = Singleton<GameManager>.Instance.StrFactory.GetString("UI_RESTORE_HP")+" ("+dif.ToString() +" Coins)";
			}
			else if (count == 1)
			{
				int dif = Singleton<GameManager>.Instance.CurrentDigger.MaxDurability - Singleton<GameManager>.Instance.CurrentDigger.Durability;
				label.text = Singleton<GameManager>.Instance.StrFactory.GetString("UI_REPAIR_DIGGING_TOOL")+" ("+dif.ToString() +" Coins)";
			}
			else if (count == 2)
			{
				// The light cost is the missing percentage rounded down: 73.5% light left gives
				// 26.5 and costs 26.
				int dif = Mathf.FloorToInt((1f-Singleton<GameManager>.Instance.CurrentDigger.LightStat.GetLightPercentage())*100f);
				label.text = Singleton<GameManager>.Instance.StrFactory.GetString("UI_RESTORE_LIGHT")+" ("+dif.ToString() +" Coins)";
			}
			count++;
		}
	}
	
	/***********************/
	/* Wipe Save Data Button */
	/***********************/
	public void InitWipeButton()
	{
		// NGUI's UIEventListener.Get adds a listener to the object if it has none.
		UIEventListener listener = UIEventListener.Get(wipeButton);
		
		if (listener)
		{									
			listener.onPress = delegate(GameObject obj, bool pressed)
			{		
				// A press wipes save data, tutorial markers, quest progress and completed strata,
				// marks the game uninitialized and warps to MetaLevel1. Saving is switched off
				// through Constants.SAVE_ENABLED before the clear.
				if (pressed)
				{
					StrataHUDManager.GUI_INPUT_MODE = true;
                    blockSave = false;
                    Constants.SAVE_ENABLED = false;
					Singleton<GameManager>.Instance.SaveUtil.ClearSaveData();
					Singleton<GameManager>.Instance.tutorialHandler.ClearMarkers();
					Singleton<GameManager>.Instance.QuestsProgress.Clear();
					Strata.completedStrata.Clear();
					Singleton<GameManager>.Instance.UnmarkAsInitialized();
					StaticCoroutine.DoCoroutine(StrataPortal.Warp("MetaLevel1"));

				}
				else
				{
					StrataHUDManager.GUI_INPUT_MODE = false;
				}
			};			
		}	
		
		// The handler is wired either way; the flag only hides the button.
		if (!Constants.WIPE_BUTTON_ENABLED)
		{
			NGUITools.SetActiveSelf(wipeButton, false);
		}
	}
	
	/***********************/
	/* Follow Button 		*/
	/***********************/
	
	public void InitFollowButton()
	{
		UIEventListener listener = UIEventListener.Get(followButton);
		
		if (listener)
		{			
			listener.onPress = delegate(GameObject obj, bool pressed)
			{		
				if (pressed)
				{
					StrataHUDManager.GUI_INPUT_MODE = true;
					Singleton<GameManager>.Instance.CurrentDigger.CamHandler.FollowDigger();
				}
				else
				{
					StrataHUDManager.GUI_INPUT_MODE = false;
					// Release hides the follow button itself, so it shows again only after
					// ShowFollowButton is called.
					this.HideFollowButton();
				}
			};			
		}	
		
		this.HideFollowButton();
	}
	
	/***********************/
	/* Pause Button 		*/
	/***********************/
	
	public void InitPauseButton()
	{
		UIEventListener listener = UIEventListener.Get(pauseButton);
		
		if (listener)
		{
			listener.onPress = delegate(GameObject obj, bool pressed)
			{			
				
				if (pressed) //on press down
				{
					Singleton<GameManager>.Instance.SfxManager.Play("ButtonPress");
				}
				else
				{
					Singleton<GameManager>.Instance.SfxManager.Play("Beep");
					Singleton<GameManager>.Instance.TogglePause();
					if (Singleton<GameManager>.Instance.Paused)
					{
					    ShowPauseMenu();
				    }
				}
			};			
		}	
	}
	
	/***********************/
	/* Restore Button 		*/
	/***********************/
	
	public void InitRestoreButtons()
	{		
		// The digger is captured once here, and the handlers keep using it even if CurrentDigger
		// changes later.
		Digger digger = Singleton<GameManager>.Instance.CurrentDigger;
		
		int count = 0;
		foreach (Transform button in restoreButtonGroup.transform)
		{
			UIEventListener listener = UIEventListener.Get(button.gameObject);
			
			// Copies the loop counter because the delegate captures variables, not values.
			// Capturing count itself would give every button the value count holds after the loop,
			// e.g. 3 for three buttons.
			int bShift = count;
			
			if (listener)
			{
				listener.onPress = delegate(GameObject obj, bool pressed)
				{			

					if (pressed)
					{
						Singleton<GameManager>.Instance.SfxManager.Play("ButtonPress");
						StrataHUDManager.GUI_INPUT_MODE = true;
						
						// Charges and restores first, then refreshes the labels so they show the
						// new cost.
						ResolveRestoreCost(digger, bShift);
						
						UpdateRestoreButtonLabels();
					}
					else
					{
						StrataHUDManager.GUI_INPUT_MODE = false;
					}
				};
			}
			count++;
		}
	}
	
	public void DisableRestoreButtons()
	{
		// Removes the attacher added by EnableRestoreButtons so a later call can attach the group
		// to a new target.
		Destroy(restoreButtonGroup.GetComponent<UIAttacher>());
		
		restoreButtonGroup.SetActive(false);
	}
	
	public void EnableRestoreButtons(GameObject targetObj = null)
	{	
		// The group stays hidden while a modal is present.
		if (StrataHUDManager.GUI_MODAL_PRESENT)
		{
		    return;
		}
		
		restoreButtonGroup.SetActive(true);
		UpdateRestoreButtonLabels();
		
		if (targetObj)
		{
			UIAttacher attacher = restoreButtonGroup.AddComponent<UIAttacher>();
			attacher.TargetObj = targetObj;
			// The 0.6 offset places the group higher over its target than the other buttons sit.
			attacher.offset = new Vector2(0f, .6f);
			attacher.UICamera = uiCamera;
		}
	}
	
	/// <summary>
	/// Restores the stat chosen by index to full and charges the difference in coins, e.g. hp 70 of
	/// 100 costs 30. Without the coins to cover it nothing is restored.
	/// </summary>
	private void ResolveRestoreCost(Digger digger, int count)
	{
		int cost = 0;
		// Coins are read before anything is spent, and this one value decides both whether the
		// stat is restored and whether the purchase sound plays.
		int coins = digger.Inventory.GetItemNum("Coins");
		
		if (count == 0)
		{
			cost = digger.MaxHp - digger.Hp;
			if (cost <= coins)
				digger.Hp = digger.MaxHp;
		}
		else if (count == 1)
		{
			cost = digger.MaxDurability - digger.Durability;
			if (cost <= coins)
				digger.Durability = digger.MaxDurability;
		}
		else if (count == 2)
		{
			cost = Mathf.FloorToInt((1f-digger.LightStat.GetLightPercentage())*100f);
			
			if (cost <= coins)
				digger.LightStat.RestoreLight(100f);
		}
		
		//subtract coins
		digger.Inventory.UseItem("Coins", cost);
		// The sound needs a nonzero, affordable cost, so a press at full hp plays nothing.
		if (cost > 0 && cost <= coins){
			Singleton<GameManager>.Instance.SfxManager.Play("ItemPurchase");
		}
	}
	
	/***********************/
	/* Sell Button 		*/
	/***********************/
	
	private void InitSellButton()
	{
		UILabel label = sellButton.GetComponentInChildren<UILabel>();
		// The label text comes from the string factory and replaces the prefab's text.
		label.text = Singleton<GameManager>.Instance.StrFactory.GetString("UI_SELL");
		
		UIEventListener listener = UIEventListener.Get(sellButton);
		
		if (listener)
		{
			listener.onPress = delegate(GameObject obj, bool pressed)
			{			
				
				if (pressed) //on press down
				{				
					Singleton<GameManager>.Instance.SfxManager.Play("ButtonPress");					
					// A press swaps the sell and restore buttons for the receipt panel, sets input
					// mode and reports a modal to GameManager.
					sellButton.SetActive(false);
					DisableRestoreButtons();
					receiptPanel.gameObject.SetActive(true);		
					StrataHUDManager.GUI_INPUT_MODE = true;
					Singleton<GameManager>.Instance.NotifyModal(true);
				}					
			};			
		}
		
		this.DisableSellButton();
	}
	
	/***********************/
	/* Portal Button 		*/
	/***********************/
	
	private void InitPortalButton()
	{		
		UILabel label = portalButton.GetComponentInChildren<UILabel>();
		label.text = Singleton<GameManager>.Instance.StrFactory.GetString("UI_PORTAL");
		
		UIEventListener listener = UIEventListener.Get(portalButton);
		
		if (listener)
		{
			listener.onPress = delegate(GameObject obj, bool pressed)
			{			
				
				if (pressed) //on press down
				{
					Singleton<GameManager>.Instance.SfxManager.Play("ButtonPress");
					// The panel prefab, title, content and target scene come from the
					// ExitPortalStructure found in the scene at press time, so one must exist
					// then.
					ExitPortalStructure portal = GameObject.FindObjectOfType<ExitPortalStructure>();	
					PortalPanel panel = AddNewPanel(portal.panelPrefab).GetComponent<PortalPanel>();
					panel.SetTitle(portal.title);
					panel.SetContent(portal.content);
					panel.TargetScene = portal.targetScene;
				}					
			};			
		}	
		
		this.DisablePortalButton();
	}
	
	/***********************/
	/* Equip Button 		*/
	/***********************/
	
	private void InitEquipButton()
	{		
		UILabel label = equipButton.GetComponentInChildren<UILabel>();
		label.text = Singleton<GameManager>.Instance.StrFactory.GetString("UI_EQUIP");
		
		UIEventListener listener = UIEventListener.Get(equipButton);
		
		if (listener)
		{
			listener.onPress = delegate(GameObject obj, bool pressed)
			{			
				
				if (pressed) //on press down
				{
					Singleton<GameManager>.Instance.SfxManager.Play("ButtonPress");
                    // Hides both the equip and upgrade buttons and opens the equip main panel; the
                    // upgrade button's handler does the same.
                    upgradeButton.SetActive(false);
                    equipButton.SetActive(false);
					AddNewPanel(equipMainPrefab);
					StrataHUDManager.GUI_INPUT_MODE = true;
                    Singleton<GameManager>.Instance.NotifyModal(true);
				}					
			};			
		}	
		this.DisableEquipButton();
	}
	
	/***********************/
	/* Upgrade Button 		*/
	/***********************/
	
	private void InitUpgradeButton()
	{
		UILabel label = upgradeButton.GetComponentInChildren<UILabel>();
		label.text = Singleton<GameManager>.Instance.StrFactory.GetString("UI_UPGRADE");
		
		UIEventListener listener = UIEventListener.Get(upgradeButton);
		
		if (listener)
		{
			listener.onPress = delegate(GameObject obj, bool pressed)
			{			
				
				if (pressed) //on press down
				{			
					Singleton<GameManager>.Instance.SfxManager.Play("ButtonPress");
					 upgradeButton.SetActive(false);
                    equipButton.SetActive(false);
					AddNewPanel(equipMainPrefab);
					StrataHUDManager.GUI_INPUT_MODE = true;
                    Singleton<GameManager>.Instance.NotifyModal(true);
				}					
			};			
		}	
		this.DisableUpgradeButton();
	}
	
	/***********************/
	/* Sell Behavior 		*/
	/***********************/
	
	public void EnableSellButton(GameObject targetObj = null)
	{
		// Returns without showing the button while a modal is present.
		if (StrataHUDManager.GUI_MODAL_PRESENT)
		{
		    return;
		}
		
		sellButton.SetActive(true);
		
		if (targetObj)
		{
			// The attacher keeps the button over targetObj, and DisableSellButton removes it
			// again.
			UIAttacher attacher = sellButton.AddComponent<UIAttacher>();
			attacher.TargetObj = targetObj;
			attacher.offset = new Vector2(0f, .3f);
			attacher.UICamera = uiCamera;
		}
	}
	
	public void DisableSellButton()
	{
		Destroy(sellButton.GetComponent<UIAttacher>());
		sellButton.SetActive(false);
	}
	
	/***********************/
	/* Portal Behavior 		*/
	/***********************/
	
	public void EnablePortalButton(GameObject targetObj = null)
	{
		if (StrataHUDManager.GUI_MODAL_PRESENT)
		{
		    return;
		}
		
		portalButton.SetActive(true);
		
		if (targetObj)
		{
			UIAttacher attacher = portalButton.AddComponent<UIAttacher>();
			attacher.TargetObj = targetObj;
			attacher.offset = new Vector2(0f, .4f);
			attacher.UICamera = uiCamera;
		}
	}
	
	public void DisablePortalButton()
	{
		Destroy(portalButton.GetComponent<UIAttacher>());
		portalButton.SetActive(false);
	}
	
	/***********************/
	/* Equip Behavior 		*/
	/***********************/
	
	public void EnableEquipButton(GameObject targetObj = null)
	{
		if (StrataHUDManager.GUI_MODAL_PRESENT)
		{
		    return;
		}
		
		equipButton.SetActive(true);
		
		if (targetObj)
		{
			UIAttacher attacher = equipButton.AddComponent<UIAttacher>();
			attacher.TargetObj = targetObj;
			attacher.offset = new Vector2(0f, .1f);
			attacher.UICamera = uiCamera;
		}
	}
	
	public void DisableEquipButton()
	{
		Destroy(equipButton.GetComponent<UIAttacher>());
		equipButton.SetActive(false);
	}
	
	/***********************/
	/* Upgrade Behavior 	*/
	/***********************/
	
	public void EnableUpgradeButton(GameObject targetObj = null, string name = "")
	{
		// Unlike the other Enable methods, this one shows its button even while a modal is
		// present.
		upgradeButton.SetActive(true);
		
		if (targetObj)
		{
			UIAttacher attacher = upgradeButton.AddComponent<UIAttacher>();
			attacher.TargetObj = targetObj;
			attacher.offset = new Vector2(0f, .3f);
			attacher.UICamera = uiCamera;
		}
	}
	
	public void DisableUpgradeButton()
	{
		Destroy(upgradeButton.GetComponent<UIAttacher>());
		upgradeButton.SetActive(false);
	}
	
	/***********************/
	/* Env Obj Button Behavior 	*/
	/***********************/
	
	public GameObject AddEnvObj(GameObject targetObj, string prefab)
	{
	  	// Loads the prefab from Resources under Prefabs/HUD, adds it under the panel container and
	  	// attaches it through the other overload. It returns null during a modal.
	  	if (StrataHUDManager.GUI_MODAL_PRESENT)
		{
		    return null;
		}
		GameObject newPanel = AddNewPanel((GameObject)Resources.Load("Prefabs/HUD/"+prefab));
		return AddEnvObj(targetObj, newPanel);
	}
	
	public GameObject AddEnvObj(GameObject targetObj, GameObject envObj)
	{
		if (StrataHUDManager.GUI_MODAL_PRESENT)
		{
		    return null;
		}
		
		if (targetObj)
		{
			// The panel must already carry a UIAttacher; this code only points it at the target
			// and the UI camera. Without a target the panel is returned where it was placed.
			UIAttacher attacher = envObj.GetComponent<UIAttacher>();
			attacher.TargetObj = targetObj;
			attacher.UICamera = uiCamera;
		}
		return envObj;
	}
	
	public GameObject AddNewPanel(GameObject panel)
	{
		// NGUITools.AddChild instantiates the prefab under the container and returns the new
		// object.
		return NGUITools.AddChild(panelContainer, panel);
	}

	public void ShowPauseMenu()
	{
		if (StrataHUDManager.GUI_MODAL_PRESENT)
		{
		    return;
		}

		// Skipped while a modal is present; otherwise the pause panel is loaded from Resources and
		// added under the container.
		GameObject newPanel = AddNewPanel((GameObject)Resources.Load("Prefabs/HUD/MainPausePanel"));
		MainPausePanel mainPausePanel = newPanel.GetComponent<MainPausePanel>();
		mainPausePanel.Init(true, false, true);
		PausePanel pausePanel = mainPausePanel.pausePanel;
		// Gives the pause panel this HUD's GameObject as its parent manager.
		pausePanel.SetParentManager(this.gameObject);
	
	}
	
	public void HideMainPanel()
	{
		NGUITools.SetActiveSelf(mainPanel.gameObject, false);
	}
	
	public void ShowMainPanel()
	{		
		NGUITools.SetActiveSelf(mainPanel.gameObject, true);
	}
	
	public void ShowFollowButton()
	{
		NGUITools.SetActiveSelf(followButton, true);
	}
	
	public void HideFollowButton()
	{
		NGUITools.SetActiveSelf(followButton, false);
	}
	
	public void DisplayTutorialPrompt(string text, float fadeInTime, float fadeOutTime, float delay)
	{
		// Forwards the text and timings to the PromptFader.
		tutorialPrompt.StartTween(text,fadeInTime, fadeOutTime, delay);
	}

}
