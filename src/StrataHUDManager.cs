/*
 * Runs the in-level HUD: zoom, pause, follow and trap buttons, life and durability bars, quest
 * progress slots, prompts and spawned panels. OnSpawned registers this instance with GameManager
 * and wires the buttons, and Start then reads the current digger and strata to fill quest slots
 * and open the restart or quest popup. Quest label changes are queued by ResolveQuestProgress and
 * started one per frame by Update through AnimateQuestProgress, which marks a slot busy until its
 * tween ends. The static flags are shared with other classes such as CustomMessageBox.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;

public class StrataHUDManager : MonoBehaviour {

	[SerializeField]
	private GameObject zoomInButton;
	[SerializeField]
	private GameObject zoomOutButton;
	[SerializeField]
	private GameObject pauseButton;
	[SerializeField]
	private GameObject followButton;

	public GameObject[] itemButtons;
	public GameObject[] questProgress;

	[SerializeField]
	private int itemNum;

	[SerializeField]
	private UIProgressBar lifeBar;
	[SerializeField]
	private UIProgressBar durabilityBar;

	[SerializeField]
	private GameObject panelContainer;
	[SerializeField]
	private GameObject mainPanel;

	[SerializeField]
	private Camera uiCamera;

	public bool showZoomButtons;
	private bool isZoomButtonVisible;

	/// <summary>
	/// Static so any script can read them: GUI_INPUT_MODE is raised while a HUD button is held or a
	/// message box is open, GUI_MODAL_PRESENT makes AddEnvObj and ShowPauseMenu do nothing, and
	/// SHOW_RESTART_MESSAGE asks Start for the restart prompt.
	/// </summary>
	public static bool GUI_INPUT_MODE;
	public static bool GUI_MODAL_PRESENT;
	public static bool SHOW_RESTART_MESSAGE;

	[SerializeField]
	private UILabel diggerPrompt;
	[SerializeField]
	private UISprite diggerPromptIcon;

	[SerializeField]
	private PromptFader gamePrompt;
	public PromptFader tutorialPrompt;

	public NotificationHandler notifHandler;
	public GameObject resourcePrefab;
	public GameObject mainPanelPrefab;

	private Digger digger;
	public GameObject lootBag;

	/// <summary>
	/// Pairs of quest slot index and new label text waiting to animate; animFlags holds one busy
	/// flag per slot.
	/// </summary>
	private List<KeyValuePair<int, string>> questAnims;
	private bool[] animFlags;

	private void OnSpawned()
	{
        Singleton<GameManager>.Instance.StrataHud = this;

		InitZoomButtons();
		InitPauseButton();
		InitFollowButton();
		PlaceLootBag();
		
		// Initialize indicators
		NGUITools.SetActiveSelf(diggerPrompt.gameObject, false);
		NGUITools.SetActiveSelf(diggerPromptIcon.gameObject, false);

		// Starting with the two flags unequal makes the first Update hide both zoom buttons and
		// record them as hidden.
		showZoomButtons = false;
		isZoomButtonVisible = true;

		// Initialize quest progress and animations
		questAnims = new List<KeyValuePair<int, string>>();
		// One flag per slot, all cleared, so the first queued change for any slot can start at
		// once.
		animFlags = new bool[questProgress.Length];
		for (int i=0; i<animFlags.Length; i++)
			animFlags[i] = false;

		// initialize buttons
		for (int i=0; i<itemButtons.Length; i++)
			itemButtons[i].SetActive(false);

		if (Constants.HIDE_STRATA_HUD)
			mainPanel.GetComponent<UIPanel>().alpha = 0.01f;

	}

	private void Start()
	{
		digger = Singleton<GameManager>.Instance.CurrentDigger;
		Strata strata = Singleton<GameManager>.Instance.CurrentStrata;

		// Initialize quest portraits
		if (strata.Quests != null && strata.Quests.Length > 0)
		{
			// Initialize icons
			for (int i=0; i<strata.Quests.Length; i++)
			{		
				// Slot i shows quest i, so questProgress needs at least as many entries as the
				// strata has quests.
				Transform icon = questProgress[i].transform.FindChild("Icon");
				icon.GetComponentInChildren<UISprite>().spriteName = 
					Singleton<GameManager>.Instance.IconManager.GetSprite(strata.Quests[i].iconSprite);
			}

			// Without animation the starting progress is written straight into the labels instead
			// of being queued.
			ResolveQuestProgress(strata.Quests, false);
		}
		else
			foreach(GameObject item in questProgress)
				NGUITools.SetActiveSelf(item, false);
		
		if (Application.loadedLevelName == "TitleScreen")
			ScaleDownMainPanel();

		// Add quest popup by default.
		if (SHOW_RESTART_MESSAGE)
		{
			// The quest popup opens only from the restart prompt's close callback, so it waits
			// until the prompt is dismissed.
			StrataHUDManager strataHud = Singleton<GameManager>.Instance.StrataHud;
			GameObject restartPanel = strataHud.AddNewPanel(Resources.Load("Prefabs/HUD/ModalPrompt") as GameObject);
			ModalPrompt modalPrompt = restartPanel.GetComponent<ModalPrompt>();
			modalPrompt.Init(Singleton<GameManager>.Instance.StrFactory.GetRestartString(), delegate() 
                {
					if (strata.Quests != null && strata.Quests.Length > 0 && !strata.AllQuestsResolved())
	                    ShowQuests();
                }
            );
		}
		else
		{
			if (strata.Quests != null && strata.Quests.Length > 0 && !strata.AllQuestsResolved())
				ShowQuests();
		}

		// Just incase we didn't toggle SHOW_RESTART_MESSAGE back to false
		SHOW_RESTART_MESSAGE = false;
	}
	
	private void Update()
	{
		// Check for zoom visibility
		if (showZoomButtons != isZoomButtonVisible)
		{
			// SetActive runs only when showZoomButtons differs from the last applied state.
			zoomInButton.SetActive(showZoomButtons);
			zoomOutButton.SetActive(showZoomButtons);
			isZoomButtonVisible = showZoomButtons;
		}

		// Check for animation requests
		if (questAnims != null && questAnims.Count > 0)
		{
			// Only the head of the queue is checked: while its slot is busy the whole queue waits,
			// so changes start in queued order, at most one per frame.
			var item = questAnims[0];

			// Cancel animation mode for that item is buzzy
			if (animFlags[item.Key] == false)
			{
				AnimateQuestProgress(item.Key, item.Value);
				questAnims.RemoveAt(0);
			}
		}
	}

#region STRATA_HUD

	public void ScaleDownMainPanel()
	{
		// Zero scale hides the panel while leaving it active, so ResolveQuestProgress, which
		// checks activeSelf, still updates it.
		mainPanel.transform.localScale = Vector3.zero;
	}

	public void ScaleUpMainPanel()
	{
		mainPanel.transform.localScale = new Vector3(1f, 1f, 1f);
	}

	// Shows a quest GUI
	public void ShowQuests()
	{
		AddNewPanel(Resources.Load("Prefabs/HUD/QuestPopup") as GameObject);
	}

	// Gets the HUD Camera
	public Camera HudCamera
	{
		get { return uiCamera; }
	}

	// Hide the main panel
	public void HideMainPanel()
	{
		NGUITools.SetActiveSelf(mainPanel.gameObject, false);
	}

	public void ShowMainPanel()
	{
		NGUITools.SetActiveSelf(mainPanel.gameObject, true);
	}

	// Updates digger durability GUI
	public void UpdateDurability(float percentage)
	{
		durabilityBar.value = percentage;
	}

	public void RefreshTrapButtons()
	{
		// Buttons are filled in the order trapHandler.traps yields its entries.
		int index = 0;
		TrapHandler trapHandler = Singleton<GameManager>.Instance.CurrentDigger.Traps;
		foreach (KeyValuePair<EquipmentSlot, string> trap in trapHandler.traps)
		{
			// Only traps with stock get a button; with traps A (2 left), B (0) and C (1), button 0
			// gets A, button 1 gets C, and the loop below hides every button from 2 on.
			if (trapHandler.GetItemList()[trap.Value] > 0)
			{
				itemButtons[index].gameObject.SetActive(true);
				AddTrapButtonEvent(index, TrapDeployer.GetTileTrap(trap.Key), trap.Key, trap.Value);
				index++;
			}

			// Stops once every button is used, so further stocked traps get no button.
			if (index >= itemButtons.Length)
				break;
		}

		for (int i=index; i<itemButtons.Length; i++)
			itemButtons[i].gameObject.SetActive(false);
	}

	public void AddTrapButtonEvent(int index, TileTrap type, EquipmentSlot slot, string label)
	{
		// Fetched here because this can run before Start has cached the digger.
		if (digger == null)
			digger = Singleton<GameManager>.Instance.CurrentDigger;

		// This local hides the itemNum field; it is the stock count shown on the button.
		int itemNum = digger.Traps.GetItemNum(label);
		itemButtons[index].SetActive(true);
		itemButtons[index].GetComponentInChildren<UILabel>().text = itemNum.ToString();

		// Initialize sprites
		UISprite sprite = itemButtons[index].GetComponent<UISprite>();
		UIButton button = itemButtons[index].GetComponent<UIButton>();
		button.normalSprite = Singleton<GameManager>.Instance.IconManager.GetSprite(digger.Traps.GetTrapLabel(slot));
		sprite.spriteName = button.normalSprite;

		UIEventListener listener = UIEventListener.Get(itemButtons[index]);
		if (listener)
		{
			// Assignment replaces the handler from an earlier refresh, so a reused button acts
			// only for its newest trap. Press raises GUI_INPUT_MODE; release lowers it and, unless
			// the digger is in free fall, requests TrapState and stores the chosen label and slot
			// in TrapState's static fields.
			listener.onPress = delegate(GameObject obj, bool pressed) {
				if (pressed)
				{
					GUI_INPUT_MODE = true;
					Singleton<GameManager>.Instance.SfxManager.Play("ButtonPress", 1f);
				}
				else
				{
					GUI_INPUT_MODE = false;
					if (digger.IsFreeFall() == true)
						return;

					Singleton<GameManager>.Instance.CurrentDigger.CurrentState.SetNextState(new TrapState());
					TrapState.label = label;
					TrapState.slot = slot;
	            }
            };
        }
	}

	public void InitFollowButton()
	{
		UIEventListener listener = UIEventListener.Get(followButton);
		if (listener)
		{
			// Press makes the camera follow the digger; release hides the button, which stays
			// hidden until ShowFollowButton.
			listener.onPress = delegate(GameObject obj, bool pressed) {
				if (pressed)
				{
					GUI_INPUT_MODE = true;
					Singleton<GameManager>.Instance.CurrentDigger.CamHandler.FollowDigger();
				}
				else
				{
					GUI_INPUT_MODE = false;
					HideFollowButton();
				}
			};
		}

		HideFollowButton();
	}

	public void InitZoomButtons()
	{
		// Zoom Out
		UIEventListener listener = UIEventListener.Get(zoomOutButton);
		if (listener)
		{
			// Each press changes the main camera's orthographic size by 0.5; a larger size shows
			// more of the scene, so zoom out adds and zoom in subtracts.
			listener.onPress = delegate(GameObject obj, bool pressed) {
				if (pressed)
					Camera.main.orthographicSize += 0.5f;
			};
		}	

		// Zoom In
		listener = UIEventListener.Get(zoomInButton);
		if (listener)
		{
			listener.onPress = delegate(GameObject obj, bool pressed) {
				if (pressed)
					Camera.main.orthographicSize -= 0.5f;
			};
		}	
	}

	public void InitPauseButton()
	{
		UIEventListener listener = UIEventListener.Get(pauseButton);
		if (listener)
		{
			// Press only plays a sound; pausing happens on release, and the pause menu opens only
			// if the toggle left the game paused.
			listener.onPress = delegate(GameObject obj, bool pressed) {
				if (pressed)
				{
					GUI_INPUT_MODE = true;
					Singleton<GameManager>.Instance.SfxManager.Play("ButtonPress", 1f);
				}
				else
				{	
					GUI_INPUT_MODE = false;
					Singleton<GameManager>.Instance.SfxManager.Play("Beep", 1f);
					Singleton<GameManager>.Instance.TogglePause();
					
					if (Singleton<GameManager>.Instance.Paused)
						ShowPauseMenu();

					// Resume function exists in PausePanel
				}
			};
		}
	}

	// Add Environment GUI
	public GameObject AddEnvObj(GameObject targetObj, string prefab)
	{	
		// Returns null without loading anything while a modal is present, so callers must accept a
		// null result.
		if (GUI_MODAL_PRESENT)
			return null;

		// The prefab is looked up by name under Prefabs/HUD/ and parented to panelContainer before
		// being attached.
		GameObject newObj = AddNewPanel(Resources.Load ("Prefabs/HUD/" + prefab) as GameObject);
		return AddEnvObj(targetObj, newObj);
	}

	// Add Environment GUI
	public GameObject AddEnvObj(GameObject targetObj, GameObject envObj)
	{
		if (GUI_MODAL_PRESENT)
			return null;

		// A null or destroyed target leaves the panel unattached; otherwise envObj must carry a
		// UIAttacher, which then tracks the target through the HUD camera.
		if (targetObj)
		{
			UIAttacher attache = envObj.GetComponent<UIAttacher>();
			attache.TargetObj = targetObj;
			attache.UICamera = uiCamera;
		}

		return envObj;
	}

	// Update Life Bar
	public void UpdateLifeBar(float percentage)
	{
		lifeBar.value = percentage;
	}

	public GameObject AddNewPanel(GameObject panel)
	{
		// Every panel this class opens is instantiated here as a child of panelContainer.
		return NGUITools.AddChild(panelContainer, panel);
	}

	// Shows pause menu
	public void ShowPauseMenu()
	{
		// When no modal is present, the menu's quest panel lists the current strata's quests and
		// its pause panel gets this object as parent manager.
		if (GUI_MODAL_PRESENT)
			return;

		GameObject mainPausePanel = AddNewPanel(Resources.Load ("Prefabs/HUD/MainPausePanel") as GameObject);
		MainPausePanel mainPausePanelScript = mainPausePanel.GetComponent<MainPausePanel>();
		mainPausePanelScript.Init(true, true, false);
	
		// Initialize quest and pause panel
		QuestPanel quest = mainPausePanelScript.questPanel;
		quest.ResolveEntries(Singleton<GameManager>.Instance.CurrentStrata.Quests);

		PausePanel pausePanel = mainPausePanelScript.pausePanel;
		pausePanel.SetParentManager(this.gameObject);
	}

	public void ResolveQuestProgress(GameQuest[] quests, bool animate = true)
	{
		// While the main panel is inactive, no slot or reward progress is touched.
		if (!mainPanel.gameObject.activeSelf)
			return;

		int questIndex = 0;
		foreach (var quest in quests)
		{
			NGUITools.SetActiveSelf(questProgress[questIndex], true);
			UILabel label = questProgress[questIndex].GetComponentInChildren<UILabel>();

			string prevLabel = label.text;
			string currentLabel = quest.GetProgressMessage();

			// Reward progress is updated for every quest on each call, whether or not its label
			// changed.
			Singleton<GameManager>.Instance.UpdateRewardProgress(quest);

			// Queue that shit
			if (prevLabel != currentLabel)
			{
				// A slot can be queued more than once; AnimateQuestProgress skips any entry whose
				// text the label already shows.
				if (animate)
					questAnims.Add(new KeyValuePair<int, string>(questIndex, currentLabel));
				else
					label.text = currentLabel;
			}

			// questIndex ends at the quest count, so with 2 quests and 4 slots the loop below
			// hides slots 2 and 3.
			questIndex++;
		}

		// Hide other quests.
		for (int i=questIndex; i<questProgress.Length; i++)
			NGUITools.SetActiveSelf(questProgress[i], false);
	}

	// Sets quest animation flags
	public void AnimateQuestProgress(int count, string newText)
	{		
		Transform icon = questProgress[count].transform.FindChild("Icon");
		UILabel label = questProgress[count].GetComponentInChildren<UILabel>();

		// Returning here leaves the busy flag unset, so a duplicate entry costs nothing.
		if (label == null || label.text == newText)
			return;

		// Stays set until the label tween completes, so Update starts nothing else for this slot
		// meanwhile.
		animFlags[count] = true;

		// Each tween runs 0.25 seconds and loops twice in yoyo, out to the target and back, so a
		// pulse lasts 0.5 seconds and ends at the starting scale and color.
		HOTween.To(icon,
			0.25f,
			new TweenParms()
				.Prop("localScale", new Vector3(1.5f, 1.5f, 1f))
				.Ease(EaseType.Linear)
				.Loops(2, LoopType.Yoyo));

		HOTween.To(icon.GetComponent<UISprite>(),
			0.25f,
			new TweenParms()
				.Prop("color", Color.white)
				.Ease(EaseType.Linear)
				.Loops(2, LoopType.Yoyo));

		// hardcoded shit for this
		HOTween.To(label,
			0.25f,
			new TweenParms()
				.Prop("fontSize", 25)
				.Prop("color", new Color(0.51f, 0.8f, 1f))
				.Ease(EaseType.Linear)
				.Loops(2, LoopType.Yoyo)
				.OnUpdate(delegate() {
					// The text is swapped on an update where the font size sits at its peak of 25,
					// mid-pulse, not before the pulse starts.
					if (label.fontSize == 25)
					label.text = newText;
				})
				.OnComplete(delegate() {
					// Clearing the flag lets Update start the next queued change for this slot.
					animFlags[count] = false;
				}));
	}

	public void ShowFollowButton()
	{
		NGUITools.SetActiveSelf(followButton, true);
	}

	public void HideFollowButton()
	{
		NGUITools.SetActiveSelf(followButton, false);
	}

	public void ShowDiggerTimer(CountdownTimer timer, string spriteName, bool showIcon = true)
	{
		NGUITools.SetActive(diggerPrompt.gameObject, true);
		// The prompt is reattached to the digger on each call and raised 0.15 above it.
		AddEnvObj(digger.gameObject, diggerPrompt.gameObject);

		UIAttacher attacher = diggerPrompt.GetComponent<UIAttacher>();
		attacher.offset = new Vector3(0f, 0.15f, 0f);

		// Adds a TimerLabel that counts down the given timer, with disableAfter set before Init.
		TimerLabel timeLabel = diggerPrompt.gameObject.AddComponent<TimerLabel>();
		timeLabel.disableAfter = true;
		timeLabel.Init(timer);

		// Do intricate tweens
		if (showIcon)
		{
			diggerPromptIcon.spriteName = spriteName;
			// The icon starts at zero scale and grows to full size over 1.5 seconds.
			diggerPromptIcon.transform.localScale = Vector3.zero;
			NGUITools.SetActiveSelf(diggerPromptIcon.gameObject, true);
			HOTween.To(diggerPromptIcon.transform, 
				1.5f,
				new TweenParms()
					.Prop("localScale", new Vector3(1f, 1f, 1f)));
		}
	}

	// Places the loot bag at its HUD position.
	public void PlaceLootBag()
	{
		Camera cam = Camera.main;
		// A fixed point of the main camera's viewport is turned into screen pixels and then into
		// the UI camera's world space, so the bag keeps its place on screen at any resolution
		// before being moved 0.1 down.
		Vector3 screenPos = cam.ViewportToScreenPoint(new Vector3(0.085f, 0.98f, 0f));
		Vector3 worldUIPosRight = uiCamera.ScreenToWorldPoint(screenPos);

		lootBag.transform.position = worldUIPosRight + new Vector3(0f, -0.1f, 0f);
	}

	public void DisplayGamePrompt(string text, float fadeInTime = 0.1f, float fadeOutTime = 1.5f, float delay = 0f)
	{
		// The defaults give a 0.1 second fade in and a 1.5 second fade out with no delay.
		gamePrompt.StartTween(text, fadeInTime, fadeOutTime, delay);
	}

	public void DisplayTutorialPrompt(string text, float fadeInTime, float fadeOutTime, float delay)
	{
		tutorialPrompt.StartTween(text, fadeInTime, fadeOutTime, delay);
	}

#endregion

	public void SpawnIconRepeat(StrataTile tile, float duration, VoidDelegate postRoutine)
	{
		Singleton<GameManager>.Instance.SfxManager.Play("Spark", 1f);	
		// The tile's world position goes through the main camera to screen pixels and then into
		// HUD space, so the icon appears over the tile.
		Vector3 screenPos = Camera.main.WorldToScreenPoint(tile.GetWorldPos());
		Vector3 inPosRef = HudCamera.ScreenToWorldPoint(screenPos);

		// The icon is parented to the durability bar and FlyObject gets Vector3.zero as flyPos; on
		// completion postRoutine runs and the icon is destroyed, so postRoutine must not be null.
		GameObject iconObj = NGUITools.AddChild(durabilityBar.gameObject, 
			Resources.Load("Prefabs/HUD/LightIconAnim") as GameObject);

		iconObj.transform.position = inPosRef;

		Hashtable param = new Hashtable();
        param.Add("flyPos", Vector3.zero);
        FlyObject flyObj = iconObj.AddComponent<FlyObject>();
        flyObj.Init(param, duration, delegate() {
			postRoutine.Invoke();
			Destroy(iconObj);
		}, false);
	}
}
