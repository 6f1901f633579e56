/*
 * Shows an enter button over this object through the meta or strata HUD. When the button is
 * released, it saves progress and runs Warp to leave the scene. Warp posts achievement progress,
 * clears temporary save data, and fades either to the ending scene, if the boss level's first
 * quest is complete, or to the target scene.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Handles a strata portal. 
/// Upon having the player inside the trigger, player can enter the target by pressing a button using StrataHUD.
/// </summary>
public class StrataPortal : MonoBehaviour {

	public string targetScene;
	public Digger digger;

	private GameObject portalButton;

	private void Start() {
		digger = Singleton<GameManager>.Instance.CurrentDigger;
	}

	public void ShowPortalButton() {
		if (Singleton<GameManager>.Instance.CurrentStrata.metaLevel) {
			portalButton = Singleton<GameManager>.Instance.MetaHud.AddEnvObj(gameObject, "EnvironmentButton");
		} else {
			portalButton = Singleton<GameManager>.Instance.StrataHud.AddEnvObj(gameObject, "EnvironmentButton");
		}
		portalButton.GetComponent<UIAttacher>().offset = new Vector3(0, 0.2f, 0);
		UILabel label = portalButton.GetComponentInChildren<UILabel>();
		label.text = Singleton<GameManager>.Instance.StrFactory.GetString("UI_ENTER");
		UIEventListener listener = UIEventListener.Get(portalButton);
		if (listener) {
			// A press only sets GUI input mode. The release runs the save and warp steps and
			// clears the mode before starting Warp.
			listener.onPress += (GameObject obj, bool pressed) => {
				if (pressed) {
					StrataHUDManager.GUI_INPUT_MODE = true;
				} else {
					Singleton<GameManager>.Instance.CurrentStrata.CopyAcquiredTreasures();
					Singleton<GameManager>.Instance.SfxManager.Play("ButtonPress");

					// save strata
					Strata.SaveCompletedStrata();
					// Leaving the title screen moves the digger's items into
					// InventoryFactory.titleItems and empties its inventory before the save.
					if (Singleton<GameManager>.Instance.CurrentStrata.SceneName == "TitleScreen") {
						foreach (var item in digger.Inventory.GetItemList()) {
							InventoryFactory.titleItems.Add(item);
						}
						digger.Inventory.ClearItems();
					}
					Singleton<GameManager>.Instance.SaveUtil.SaveData();
					StrataHUDManager.GUI_INPUT_MODE = false;

					StartCoroutine(Warp(targetScene));
				}
			};
		}
	}

	public void HidePortalButton() {
		if (portalButton) {
			NGUITools.Destroy(portalButton);
		}
	}

	public static IEnumerator Warp(string targetScene) {
		Singleton<GameManager>.Instance.CurrentStrata.UpdateItemAchievements();
		Digger digger = Singleton<GameManager>.Instance.CurrentDigger;
		// Ratio of remaining to maximum durability; for example, 30 of 120 posts 0.25. The float
		// casts keep integer operands from dividing to 0.
		AchievementManager.PostBatteryProgress((float)digger.Durability / (float)digger.MaxDurability);
		AchievementManager.PostPortalProgress();
		Singleton<GameManager>.Instance.SaveUtil.ClearTempData();

		Singleton<GameManager>.Instance.SfxManager.Play("Portal");

		bool lastLevel = false;
		// if it's the atlan boss level and you're transitioning to a new level
		// it means we beat the boss
		if (Application.loadedLevelName == "AtlanLevel10") {
			Strata currentStrata = Singleton<GameManager>.Instance.CurrentStrata;

			// Progress 1 on the first quest takes the ending route. lastLevel then stops the
			// normal transition below from also running.
			if (currentStrata.Quests[0].GetProgress() == 1) {
				// if we beat the atlan boss, go the ending
				lastLevel = true;
				GameManager.FadeTransition("EndingScene", 2.5f, true);
				yield return null;
			}
		}

		if (!lastLevel) {
			Singleton<GameManager>.Instance.UnmarkAsInitialized();

			if (Application.loadedLevelName == "TitleScreen") {
				Singleton<GameManager>.Instance.tutorialHandler.MarkAsDone(TutorialType.DYNAMITE_BUTTON);
				Singleton<GameManager>.Instance.tutorialHandler.MarkAsDone(TutorialType.DYNAMITE_RUN);
				// loadScene is true only when leaving the title screen and false for every other
				// normal warp.
				GameManager.loadScene = true;
			} else {
				GameManager.loadScene = false;
			}


			GameManager.FadeTransition(targetScene, 2f);
			// Waits the same 2 seconds as the fade before the coroutine ends.
			yield return new WaitForSeconds(2f);
		}
	}
}
