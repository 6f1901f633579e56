/*
 * Runs the pause menu. Awake puts the game into modal GUI input mode, gives each button its text
 * and click handler, matches the music and sound sprites to the current volumes, and disables
 * give-up in the meta level. Give-up and restart leave modal mode and open a shared confirmation
 * box through parentManager. Its yes and not-yet handlers then either end or restart the strata,
 * or reopen the pause menu. Resume, credits, give-up and restart all close the panel, but the two
 * audio toggles leave it open and save after each change.
 */
using UnityEngine;

public class PausePanel : MonoBehaviour {
	public GameObject musicButton;
	public GameObject soundButton;
	public GameObject giveUpButton;
	public GameObject restartButton;
	public GameObject cancelButton;
	public GameObject creditsButton;
	
	public UILabel optionLabel;
	
	/// <summary>
	/// Must be assigned through SetParentManager before give-up or restart is clicked, because
	/// SetupConfirmationBox calls GetComponent on it. It is checked for StrataHUDManager first,
	/// then MetaHUDManager.
	/// </summary>
	private GameObject parentManager;
	
	void Awake() {
		// Every handler that closes this panel sets GUI_INPUT_MODE false and calls
		// NotifyModal(false), which undoes these two calls.
		StrataHUDManager.GUI_INPUT_MODE = true;
		Singleton<GameManager>.Instance.NotifyModal(true);
		
		InitGiveUpButton();
		InitRestartButton();
		InitCancelButton();
		InitMusicButton();
		InitSoundButton();
		InitCreditsButton();
		// The Init methods only attach click handlers that flip the sprites, so these two calls
		// set the starting sprites from the volumes already in effect.
		UpdateMusciButton();
		UpdateSoundButton();
		
		optionLabel.text = Singleton<GameManager>.Instance.StrFactory.GetString("UI_OPTIONS")+": ";
		
		// Meta-level panels keep give-up visible but not clickable; AdjustForMetaLevel hides it
		// instead.
		if (Singleton<GameManager>.Instance.CurrentStrata.metaLevel) {
			giveUpButton.GetComponent<UIButton>().isEnabled = false;
		}
	}
	
	private void InitGiveUpButton() {
		giveUpButton.GetComponentInChildren<UILabel>().text = 
			Singleton<GameManager>.Instance.StrFactory.GetString("UI_QUIT");
		
		UIEventListener listener = UIEventListener.Get(giveUpButton);
		if (listener) {
			listener.onClick += delegate(GameObject obj) {
				Singleton<GameManager>.Instance.SfxManager.Play("ButtonPress", 1f);
				StrataHUDManager.GUI_INPUT_MODE = false;
				Singleton<GameManager>.Instance.NotifyModal(false);
				// The box is created before this panel is destroyed below. The give-up and restart
				// handlers differ only in the flag passed here, which picks the message and the
				// yes action.
				SetupConfirmationBox(true);
				
				// The quit event is sent on this first click, so it is recorded even if the player
				// then answers not yet.
				GAHelper.PushQuitEvent(Singleton<GameManager>.Instance.CurrentStrata.SceneName);
				
				// When this panel sits under a MainPausePanel, destroying the parent also removes
				// this panel as its child, so the whole pause screen closes.
				if (transform.parent.GetComponent<MainPausePanel>() != null) {
			    	NGUITools.Destroy(transform.parent.gameObject);
				} else {
					NGUITools.Destroy(gameObject);
				}
			};
		}
	}
	
	private void InitRestartButton() {
		restartButton.GetComponentInChildren<UILabel>().text = 
			Singleton<GameManager>.Instance.StrFactory.GetString("UI_RESTART");
		
		UIEventListener listener = UIEventListener.Get(restartButton);
		if (listener) {
			listener.onClick += delegate(GameObject obj) {
				Singleton<GameManager>.Instance.SfxManager.Play("ButtonPress", 1f);
				StrataHUDManager.GUI_INPUT_MODE = false;
				Singleton<GameManager>.Instance.NotifyModal(false);
				// Unlike resume, this does not unpause the game; only the confirmation box's yes
				// button calls PauseGame(false).
				SetupConfirmationBox(false);
				
				GAHelper.PushQuitEvent(Singleton<GameManager>.Instance.CurrentStrata.SceneName);
				
				if (transform.parent.GetComponent<MainPausePanel>() != null) {
			    	NGUITools.Destroy(transform.parent.gameObject);
				} else {
					NGUITools.Destroy(gameObject);
				}
			};
		}
	}
	
	private void InitCancelButton() {
		cancelButton.GetComponentInChildren<UILabel>().text = 
			Singleton<GameManager>.Instance.StrFactory.GetString("UI_RESUME");
		
		UIEventListener listener = UIEventListener.Get(cancelButton);
		if (listener) {
			listener.onClick += delegate(GameObject obj) {
				Singleton<GameManager>.Instance.SfxManager.Play("ButtonPress", 1f);
				StrataHUDManager.GUI_INPUT_MODE = false;
				Singleton<GameManager>.Instance.NotifyModal(false);
			    // StrataHud is checked because it can be absent, and only the main panel is shown
			    // again when it exists.
			    if(Singleton<GameManager>.Instance.StrataHud) {
					Singleton<GameManager>.Instance.StrataHud.ShowMainPanel();
				}
			    Singleton<GameManager>.Instance.PauseGame(false);
				
				if (transform.parent.GetComponent<MainPausePanel>() != null) {
			    	NGUITools.Destroy(transform.parent.gameObject);
				} else {
					NGUITools.Destroy(gameObject);
				}
			};
		}
	}
	
	private void InitMusicButton() {
		UIButton button = musicButton.GetComponent<UIButton>();
		UIEventListener listener = UIEventListener.Get(musicButton);
		if (listener) {
			listener.onClick += delegate(GameObject obj) {
				// Any nonzero volume counts as on, so a press sets OFF; only exactly 0 goes back
				// to MED. SaveData is called after either branch.
				if(Singleton<GameManager>.Instance.BgmManager.Volume == 0) {
					button.GetComponent<UISprite>().spriteName = "ui_musicbutton_on";
					button.normalSprite = "ui_musicbutton_on";
					Singleton<GameManager>.Instance.BgmManager.Volume = VolumeLevel.MED;
				} else {
					button.GetComponent<UISprite>().spriteName = "ui_musicbutton_off";
					button.normalSprite = "ui_musicbutton_off";
					Singleton<GameManager>.Instance.BgmManager.Volume = VolumeLevel.OFF;
				}
				Singleton<GameManager>.Instance.SaveUtil.SaveData();
			};
		}
	}
	
	private void InitSoundButton() {
		UIButton button = soundButton.GetComponent<UIButton>();
		UIEventListener listener = UIEventListener.Get(soundButton);
		if (listener) {
			listener.onClick += delegate(GameObject obj) {
				// Only the effects volume decides the toggle direction, and the ambient manager is
				// then forced to the same level and muted or unmuted to match.
				if(Singleton<GameManager>.Instance.SfxManager.Volume == 0) {
					button.GetComponent<UISprite>().spriteName = "ui_soundbutton_on";
					button.normalSprite = "ui_soundbutton_on";
					Singleton<GameManager>.Instance.SfxManager.Volume = VolumeLevel.MED;
					Singleton<GameManager>.Instance.AmbientManager.Volume = VolumeLevel.MED;
					Singleton<GameManager>.Instance.AmbientManager.Unmute();
				} else {
					button.GetComponent<UISprite>().spriteName = "ui_soundbutton_off";
					button.normalSprite = "ui_soundbutton_off";
					Singleton<GameManager>.Instance.SfxManager.Volume = VolumeLevel.OFF;
					Singleton<GameManager>.Instance.AmbientManager.Volume = VolumeLevel.OFF;
					Singleton<GameManager>.Instance.AmbientManager.Mute();
				}
				Singleton<GameManager>.Instance.SaveUtil.SaveData();
			};
		}
	}
	
	private void InitCreditsButton() {
		UILabel label = creditsButton.GetComponentInChildren<UILabel>();
		label.text = Singleton<GameManager>.Instance.StrFactory.GetString("UI_CREDITS");
		
		UIEventListener listener = UIEventListener.Get(creditsButton);
		if (listener) {
			listener.onClick += delegate(GameObject obj) {
				Singleton<GameManager>.Instance.SfxManager.Play("ButtonPress", 1f);
				StrataHUDManager.GUI_INPUT_MODE = false;
				Singleton<GameManager>.Instance.NotifyModal(false);
				
				// The credits panel goes to the meta HUD in the meta level and to the strata HUD
				// otherwise.
				if (Singleton<GameManager>.Instance.CurrentStrata.metaLevel) {
					Singleton<GameManager>.Instance.MetaHud.AddNewPanel
						((GameObject)Resources.Load("Prefabs/HUD/CreditsPanel"));
				} else {
					Singleton<GameManager>.Instance.StrataHud.AddNewPanel
						((GameObject)Resources.Load("Prefabs/HUD/CreditsPanel"));
				}
				
				if (transform.parent.GetComponent<MainPausePanel>() != null) {
			    	NGUITools.Destroy(transform.parent.gameObject);
				} else {
					NGUITools.Destroy(gameObject);
				}
			};
		}
	}
	
	/// <summary>
	/// Uses the opposite mapping from the click handler: it shows the current state, with 0 showing
	/// off, rather than flipping it.
	/// </summary>
	private void UpdateMusciButton() {
		UIButton button = musicButton.GetComponent<UIButton>();
		if(Singleton<GameManager>.Instance.BgmManager.Volume == 0) {
			button.GetComponent<UISprite>().spriteName = "ui_musicbutton_off";
			button.normalSprite = "ui_musicbutton_off";
		} else {
			button.GetComponent<UISprite>().spriteName = "ui_musicbutton_on";
			button.normalSprite = "ui_musicbutton_on";
		}
	}
	
	private void UpdateSoundButton() {
		UIButton button = soundButton.GetComponent<UIButton>();
		if(Singleton<GameManager>.Instance.SfxManager.Volume == 0) {
			button.GetComponent<UISprite>().spriteName = "ui_soundbutton_off";
			button.normalSprite = "ui_soundbutton_off";
		} else {
			button.GetComponent<UISprite>().spriteName = "ui_soundbutton_on";
			button.normalSprite = "ui_soundbutton_on";
		}
	}
	
	/// <summary>
	/// If parentManager has neither HUD component, cb stays null and no box appears.
	/// </summary>
	private void SetupConfirmationBox(bool quitStrata) {
		ConfirmationBox cb = null;
		MetaHUDManager metaManager = null;
		StrataHUDManager hudManager = parentManager.GetComponent<StrataHUDManager>();
		if(hudManager) {
			GameObject cbObj = hudManager.AddNewPanel
				((GameObject)Resources.Load("Prefabs/HUD/ConfirmationBox"));
			cb = cbObj.GetComponent<ConfirmationBox>();
		} else {
			metaManager = parentManager.GetComponent<MetaHUDManager>();
			if(metaManager) {
				GameObject cbObj = metaManager.AddNewPanel
					((GameObject)Resources.Load("Prefabs/HUD/ConfirmationBox"));
				cb = cbObj.GetComponent<ConfirmationBox>();
			}
		}
			
		if(cb) {
			// The title is cleared, and the flag picks only the message key; both cases use the
			// same yes and not-yet texts.
			cb.title.text = string.Empty;
			if (quitStrata) {
				cb.label.text = Singleton<GameManager>.Instance.StrFactory.GetString("MSG_STRATA_GIVEUP");
				cb.button1.GetComponentInChildren<UILabel>().text = 
					Singleton<GameManager>.Instance.StrFactory.GetString("UI_YES");
				cb.button2.GetComponentInChildren<UILabel>().text = 
					Singleton<GameManager>.Instance.StrFactory.GetString("UI_NOT_YET");
					
			} else {
				cb.label.text = Singleton<GameManager>.Instance.StrFactory.GetString("MSG_RESTART_STRATA");
				cb.button1.GetComponentInChildren<UILabel>().text = 
					Singleton<GameManager>.Instance.StrFactory.GetString("UI_YES");
				cb.button2.GetComponentInChildren<UILabel>().text = 
					Singleton<GameManager>.Instance.StrFactory.GetString("UI_NOT_YET");	
			}
			
			UIEventListener listener = UIEventListener.Get(cb.button1);
			if (listener) {
				// quitStrata is captured by this closure. Quitting clears the initialized mark,
				// acquired items and traps, and the rewards, saves, and fades to MetaLevel1 over
				// 1.5 seconds; restarting calls CurrentDigger.Restart.
				listener.onClick += delegate(GameObject obj) {
					Singleton<GameManager>.Instance.SfxManager.Play("ButtonPress", 1f);
					StrataHUDManager.GUI_INPUT_MODE = false;
					Singleton<GameManager>.Instance.NotifyModal(false);
					Singleton<GameManager>.Instance.PauseGame(false);
					
					if (quitStrata) {
						Singleton<GameManager>.Instance.UnmarkAsInitialized();
						Singleton<GameManager>.Instance.CurrentStrata.RemoveAcquiredItems();
						Singleton<GameManager>.Instance.CurrentStrata.RemoveAcquiredTraps();
						Singleton<GameManager>.Instance.ClearRewards();
						Singleton<GameManager>.Instance.SaveUtil.SaveData();
						GAHelper.PushReturnMetaLevelEvent();
						GameManager.FadeTransition("MetaLevel1", 1.5f, false);
					} else {
						Singleton<GameManager>.Instance.CurrentDigger.Restart();
					}
				};
			}
			
			listener = UIEventListener.Get(cb.button2);
			if (listener) {
				// metaManager is only looked up when hudManager is missing, so at most one is set
				// and this branch reopens the pause menu of the HUD that created the box.
				listener.onClick += delegate(GameObject obj) {
					Singleton<GameManager>.Instance.SfxManager.Play("ButtonPress", 1f);
					StrataHUDManager.GUI_INPUT_MODE = false;
					Singleton<GameManager>.Instance.NotifyModal(false);
					if(hudManager) {
						hudManager.ShowPauseMenu();
					} else if(metaManager) {
						metaManager.ShowPauseMenu();
					}
					NGUITools.Destroy(cb.gameObject);
				};
			}
		}
	}
	
	/// <summary>
	/// Stores the HUD object used later by SetupConfirmationBox.
	/// </summary>
	public void SetParentManager(GameObject parent) {
		parentManager = parent;
	}
	
	/// <summary>
	/// The options label and audio buttons are placed in local space. Resume is moved in world
	/// space to the credits button's x, keeping its own y and z. Restart and give-up are hidden.
	/// </summary>
	public void AdjustForMetaLevel() {
		optionLabel.transform.localPosition = new Vector3(-99f, 93f, 0f);
		musicButton.transform.localPosition = new Vector3(31f, 115f, 0f);
		soundButton.transform.localPosition = new Vector3(122f, 115f, 0f);
		Vector3 pos = cancelButton.transform.position;
		cancelButton.transform.position = new Vector3(creditsButton.transform.position.x, pos.y, pos.z);
		NGUITools.SetActiveSelf(restartButton, false);
		NGUITools.SetActiveSelf(giveUpButton, false);
	}
}
