/*
 * Shows the ending choice: Display fills the warning, reveals both buttons and wires them. Explore
 * stores a flag in PlayerPrefs and fades to the meta level. Leave deletes the save files and fades
 * to the opening scene.
 */
using UnityEngine;

public class EndingPanel : MonoBehaviour {

	public StringsFactory strFactory;
	public GameObject exploreButton;
	public GameObject leaveButton;
	public UILabel warningLabel;

	public void Display() {
		warningLabel.text = strFactory.GetString( "MSG_ENDING_WARNING");
		NGUITools.SetActiveSelf( warningLabel.gameObject, true);
		NGUITools.SetActiveSelf( exploreButton, true);
		NGUITools.SetActiveSelf( leaveButton, true);
		InitButtons();
	}

	public void InitButtons() {
		exploreButton.GetComponentInChildren< UILabel>().text = strFactory.GetString( "UI_EXPLORE");
		UIEventListener listener  = UIEventListener.Get( exploreButton);
		if ( listener) {
			listener.onClick = delegate( GameObject obj) {
				PlayerPrefs.SetString( "FromEnding", "true");
				GameManager.FadeTransition( "MetaLevel1", 2);
				// Both buttons are disabled after either choice, so a second click during the fade
				// cannot start another transition.
				exploreButton.GetComponent< UIButton>().isEnabled = false;
				leaveButton.GetComponent< UIButton>().isEnabled = false;
			};
		}
		leaveButton.GetComponentInChildren< UILabel>().text = strFactory.GetString( "UI_LEAVE");
		listener  = UIEventListener.Get( leaveButton);
		if ( listener) {
			listener.onClick = delegate( GameObject obj) {
				// Saves are removed before the fade starts.
				DeleteSaveFiles();
				GameManager.FadeTransition( "OpeningScene", 4);
				exploreButton.GetComponent< UIButton>().isEnabled = false;
				leaveButton.GetComponent< UIButton>().isEnabled = false;
			};
		}
	}

	/// <summary>
	/// Each of the four files in the persistent data folder is deleted only if it exists; missing
	/// files are skipped.
	/// </summary>
	public void DeleteSaveFiles() {
		string path = Application.persistentDataPath + "/player_temp.xml";
		if ( System.IO.File.Exists( path)) { // player_temp.xml
			System.IO.File.Delete( path);
		}
		path = Application.persistentDataPath + "/player.tempxml";
		if ( System.IO.File.Exists( path)) { // player.tempxml
			System.IO.File.Delete( path);
		}
		string copyToPath = Application.persistentDataPath + "/player.xml";
		if ( System.IO.File.Exists( copyToPath)) { // player.xml
			System.IO.File.Delete( copyToPath);
		}
		copyToPath = Application.persistentDataPath + "/player_title.xml";
		if ( System.IO.File.Exists( copyToPath)) { // player_title.xml
			System.IO.File.Delete( copyToPath);
		}
	}
}
