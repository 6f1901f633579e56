/*
 * Shows a modal credits screen: Awake turns the input and modal flags on, fills the localized
 * headings, wires the back button and builds the long sound credits text. The back button clears
 * both flags, reopens whichever pause menu matches the current level type, and destroys the panel.
 * The sound list is written into a single label inside a table, and the table is laid out again
 * only after all the text is set.
 */
using UnityEngine;

public class CreditsPanel : MonoBehaviour {

	public GameObject backButton;
	public UILabel titleLabel;
	public UILabel codeLabel;
	public UILabel artLabel;
	public UILabel designLabel;
	public UILabel musicLabel;
	public UILabel thanksLabel;
	public UILabel soundLabel;
	public UIScrollView soundScroll;
	public UITable soundTable;

	/// <summary>
	/// All setup happens in Awake, so the credit texts are in place as soon as the panel is
	/// instantiated, and no separate Init call is needed.
	/// </summary>
	private void Awake() {
		StrataHUDManager.GUI_INPUT_MODE = true;
		GameManager.Instance.NotifyModal( true);
		InitLabels();
		InitBackButton();
		InitSoundLabels();
	}

	public void InitLabels() {
		titleLabel.text = GameManager.Instance.StrFactory.GetString("UI_CREDITS");
		codeLabel.text = GameManager.Instance.StrFactory.GetString("UI_CODE");
		artLabel.text = GameManager.Instance.StrFactory.GetString("UI_ART");
		designLabel.text = GameManager.Instance.StrFactory.GetString("UI_DESIGN");
		musicLabel.text = GameManager.Instance.StrFactory.GetString("UI_MUSIC");
		// Only the thanks heading gets a trailing colon appended after lookup.
		thanksLabel.text = GameManager.Instance.StrFactory.GetString("UI_THANKS") + ":";
	}

	/// <summary>
	/// The button label is localized here, next to the click wiring, rather than in InitLabels.
	/// </summary>
	public void InitBackButton() {
		UILabel buttonLabel = backButton.GetComponentInChildren< UILabel>();
		buttonLabel.text = GameManager.Instance.StrFactory.GetString("UI_BACK");

		UIEventListener listener = UIEventListener.Get( backButton);
		if ( listener) {
			// Uses onClick, so only a completed click closes the credits.
			listener.onClick = delegate( GameObject obj) {
				GameManager.Instance.SfxManager.Play("ButtonPress");
				StrataHUDManager.GUI_INPUT_MODE = false;
				GameManager.Instance.NotifyModal( false);
				// The level's metaLevel flag selects the HUD: the meta HUD's pause menu on meta
				// levels and the strata HUD's pause menu otherwise, so the player returns to the
				// menu the credits were opened from.
				if ( GameManager.Instance.CurrentStrata.metaLevel) {
					GameManager.Instance.MetaHud.ShowPauseMenu();
				}
				else {
					GameManager.Instance.StrataHud.ShowPauseMenu();
				}
				// The pause menu is shown before the panel destroys itself.
				NGUITools.Destroy( this.gameObject);
			};
		}
	}

	/// <summary>
	/// Builds the whole credits text by repeated appends to the label. The first line resets it, so
	/// calling this again rebuilds the list rather than doubling it.
	/// </summary>
	public void InitSoundLabels() {
		// The translation credits are fixed text and are not looked up through the strings
		// factory.
		soundLabel.text = "Translations\n\n";
		soundLabel.text += "Traduction par Anne Martin\n\n";
		soundLabel.text += "Übersetzt von Jonas Keller\n\n";
		soundLabel.text += "Traduzido por Pedro Lima\n\n\n\n";

		// The only localized part of the sound credits is this notice, which sits between the
		// translators and the list of sound entries.
		soundLabel.text += GameManager.Instance.StrFactory.GetString( "MSG_SOUND_NOTICE") + "\n\n";

		// Each entry has a quoted title and author on one line, then its source in parentheses,
		// then a blank line.
		soundLabel.text += "\"Powerup\" by sounduser01\n";
		soundLabel.text += "(http://www.freesound.org/people/sounduser01/)\n\n";

		soundLabel.text += "\"ELECTRIC_ZAP_001.wav\" by sounduser02\n";
		soundLabel.text += "(http://www.freesound.org/people/sounduser02/)\n\n";

		soundLabel.text += "\"Clank1.wav\" by sounduser03\n";
		soundLabel.text += "(http://www.freesound.org/people/sounduser03/)\n\n";

		soundLabel.text += "\"Running On Dirt.wav\" by sounduser04\n";
		soundLabel.text += "(http://www.freesound.org/people/sounduser04/)\n\n";

		soundLabel.text += "\"MarteauPiqueur.wav\" by sounduser05\n";
		soundLabel.text += "(http://www.freesound.org/people/sounduser05/)\n\n";

		soundLabel.text += "\"Water dripping in cave\" by sounduser06\n";
		soundLabel.text += "(http://www.freesound.org/people/sounduser06/)\n\n";

		soundLabel.text += "\"Computer-bleep-Nora_v.wav\" by sounduser07\n";
		soundLabel.text += "(http://www.freesound.org/people/sounduser07/)\n\n";

		soundLabel.text += "\"laser beam\" by sounduser08\n";
		soundLabel.text += "(http://www.freesound.org/people/sounduser08/)\n\n";

		soundLabel.text += "\"Cave Drips\" by sounduser09\n";
		soundLabel.text += "(http://www.freesound.org/people/sounduser09/)\n\n";

		soundLabel.text += "\"Footsteps_Water_Light_008.wav\" by sounduser10\n";
		soundLabel.text += "(http://www.freesound.org/people/sounduser10/)\n\n";

		soundLabel.text += "\"Growl\" by sounduser11\n";
		soundLabel.text += "(http://www.freesound.org/people/sounduser11/)\n\n";

		soundLabel.text += "\"Button Confirm Spacey\" by sounduser12\n";
		soundLabel.text += "(http://www.freesound.org/people/sounduser12/)\n\n";

		soundLabel.text += "\"Collected Item\" by sounduser13\n";
		soundLabel.text += "(http://www.freesound.org/people/sounduser13/)\n\n";

		soundLabel.text += "\"Rolling Wind - looping\" by sounduser14\n";
		soundLabel.text += "(http://www.freesound.org/people/sounduser14/)\n\n";

		soundLabel.text += "\"High wind01.wav\" by sounduser15\n";
		soundLabel.text += "(http://www.freesound.org/people/sounduser15/)\n\n";

		soundLabel.text += "\"studsboll sug v3.wav\" by sounduser16\n";
		soundLabel.text += "(http://www.freesound.org/people/sounduser16/)\n\n";

		soundLabel.text += "\"Engine-Starter Grind.wav\" by sounduser17\n";
		soundLabel.text += "(http://www.freesound.org/people/sounduser17/)\n\n";

		soundLabel.text += "\"Dream exit.wav\" by sounduser18\n";
		soundLabel.text += "(http://www.freesound.org/people/sounduser18/)\n\n";

		soundLabel.text += "\"Clanks.wav\" by sounduser19\n";
		soundLabel.text += "(http://www.freesound.org/people/sounduser19/)\n\n";

		// This title is long, so the author is on a separate line, giving a three-line entry.
		soundLabel.text += "\"Aquatic sound of some bubble in a swimming pool (underwater recording)\"\n";
		soundLabel.text += "by sounduser20\n";
		soundLabel.text += "(http://www.freesound.org/people/sounduser20/)\n\n";

		soundLabel.text += "\"die_11.wav\" by sounduser21\n";
		soundLabel.text += "(http://www.freesound.org/people/sounduser21/)\n\n";

		soundLabel.text += "\"steek 1.wav\" by sounduser22\n";
		soundLabel.text += "(http://freesound.org/people/sounduser22/)\n\n";

		soundLabel.text += "\"Pop 2\" by sounduser23\n";
		soundLabel.text += "(http://freesound.org/people/sounduser23/)\n\n";

		soundLabel.text += "\"Laser_Falling.wav\" by sounduser24\n";
		soundLabel.text += "(http://freesound.org/people/sounduser24/)\n\n";

		soundLabel.text += "\"Metal Glass Objects Rattling 2.aif\" by sounduser25\n";
		soundLabel.text += "(http://freesound.org/people/sounduser25/)\n\n";

		soundLabel.text += "\"Retro Jump SFX\" by sounduser26\n";
		soundLabel.text += "(http://freesound.org/people/sounduser26/)\n\n";

		soundLabel.text += "\"lightsaber3.mp3\" by sounduser27\n";
		soundLabel.text += "(http://freesound.org/people/sounduser27/)\n\n";

		soundLabel.text += "\"Hover 2\" by sounduser28\n";
		soundLabel.text += "(http://freesound.org/people/sounduser28/)\n\n";

		// This entry also splits title and author, and the author line carries an extra website
		// note.
		soundLabel.text += "\"cartoon poppyup appearances -0001.aiff\"\n";
		soundLabel.text += "by sounduser29 (www.sample-studio.example)\n";
		soundLabel.text += "(http://freesound.org/people/sounduser29/)\n\n";

		soundLabel.text += "\"Skydive.wav\" by sounduser30\n";
		soundLabel.text += "(http://freesound.org/people/sounduser30/)\n\n";

		soundLabel.text += "\"Body Fall Over.wav\" by sounduser31\n";
		soundLabel.text += "(http://freesound.org/people/sounduser31/)\n\n";

		soundLabel.text += "\"exp_obj_large05.wav\" by sounduser32\n";
		soundLabel.text += "(http://freesound.org/people/sounduser32/)\n\n";

		soundLabel.text += "\"Puff blow 01.MP3\" by sounduser33\n";
		soundLabel.text += "(http://freesound.org/people/sounduser33/)\n\n";

		// The label's size changed after the table was laid out; Reposition lays the table out
		// again so the scroll area fits the full text.
		soundTable.Reposition();
	}
}
