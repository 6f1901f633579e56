/*
 * Saves the game state to an XML file under Application.persistentDataPath and reads it back one
 * section at a time. SaveData writes every section to a temporary file and copies it over the real
 * save only when all sections were written without a SystemException. The file name depends on the
 * scene: the title and opening scenes use player_title.xml and every other scene uses player.xml,
 * where GetSceneName prefers the current strata's scene name. Each loader opens the file again,
 * finds its section with ReadToFollowing and reads forward with subtree readers, so fields must be
 * read in the order they were written. A separate backup copy, player.tempxml, can be made and
 * restored.
 */
using UnityEngine;
using System.Collections;
using System.Xml;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// Has no fields. All state it reads or writes lives in the GameManager singleton, in static
/// members of Strata and TravelQuest, in scene objects, or in the files on disk.
/// </summary>
public class SaveManager {

    /***************************************
     * Functions for writing of data to XML
     ***************************************/

	public void SaveData(){
        // Returns before any file is touched, so with saving disabled the previous save file stays
        // as it is.
        if (!Constants.SAVE_ENABLED) return;

        // This temp name differs from player.tempxml, which BackUpSaveData uses, so a save in
        // progress never overwrites the backup.
        string tempPath = Application.persistentDataPath + "/" + "player_temp.xml";
		// The target is chosen by scene: a strata scene saves to player.xml, and the title or
		// opening scene saves to player_title.xml.
		string savePath = Application.persistentDataPath + "/" + ((GetSceneName() == "TitleScreen" || GetSceneName() == "OpeningScene") ? "player_title.xml" : "player.xml");
        bool saveSuccess = false;

        // Removes any temp file left by an earlier run, so the new save starts from an empty file.
        if (File.Exists(tempPath)){
            File.Delete(tempPath);
		}

		// XmlTextWriter allows specified encoding.
		using (XmlTextWriter writer = new XmlTextWriter (tempPath, System.Text.Encoding.UTF8)) {

            // Indentation is only for readability. Every loader sets IgnoreWhitespace, so this
            // whitespace is skipped when the file is read.
            writer.Formatting = Formatting.Indented;
            writer.Indentation = 4;

            // Start descriptor
            writer.WriteStartDocument ();

            // The root element wraps every section. Loaders find sections by name with
            // ReadToFollowing, not by their position under the root.
            writer.WriteStartElement ("SaveData");

            // Keep this order. LoadMonsters and LoadBoulders first seek Strata and then search
            // forward for Monsters or Boulders, so those sections must come after SaveStrata.
            // LoadDigger expects Traps, Equipment and Inventory inside Digger in the order
            // SaveDigger writes them.
            try {
                SaveDigger(writer);
                SaveParallaxPositions(writer);
                SaveStrata(writer);
                SaveMonsters(writer);
                SaveBoulders(writer);
                SaveUnlockStrata(writer);
                SaveAcquiredTreasures(writer);
                SaveCompletedStrata(writer);
                SaveGameSettings(writer);
                SaveTutorial(writer);
                SaveQuestsProgress(writer);

                // Save the rewards only if player exits in meta level.
                if (Singleton<GameManager>.Instance.CurrentStrata.metaLevel)
                    SaveRewards(writer);

                // Closes SaveData. The optional Rewards section written just above stays inside
                // the root.
                writer.WriteEndElement ();

                // Close file.
                writer.WriteEndDocument ();
                // Close flushes the file and releases it, so File.Copy below can read it. The
                // using block disposes the writer again at its end.
                writer.Close ();

                // Set only when every section was written without an exception. It is the only
                // thing that lets the real save file be replaced.
                saveSuccess = true;
            } catch (System.SystemException e) {
                // Only System.SystemException is caught here. Any other exception type leaves this
                // method without cleanup.
                Debug.Log (e.ToString () + " " + e.Message);
                // WriteEndDocument closes any elements still open, so the writer can be closed
                // before the partial temp file is deleted.
                writer.WriteEndDocument ();
                writer.Close ();

                // save fail, do not save.
                File.Delete(tempPath);

            }
        }

        // if save file exists, replace it with new file.
        if (saveSuccess){
            // File.Copy without the overwrite flag throws when the target exists, so the old save
            // is deleted first. If saving failed, this whole block is skipped and the old save
            // stays.
            if (File.Exists(savePath)){
                File.Delete(savePath);
            }

            // Copies rather than moves, then deletes the temp file. The save file exists again as
            // soon as this copy finishes.
            File.Copy(tempPath, savePath);
            File.Delete(tempPath);
        }
		
	}

	/// <summary>
	/// Writes one Marker for every entry of the tutorial handler's markers, with the enum name and
	/// the flag. When there is no handler, an empty TutorialMarkers element is still written, so
	/// LoadTutorial finds the section.
	/// </summary>
	public void SaveTutorial(XmlTextWriter writer) {
		writer.WriteStartElement ("TutorialMarkers");
		TutorialHandler tutorialHandler = Singleton<GameManager>.Instance.tutorialHandler;
		if (tutorialHandler != null) {
			// bool.ToString gives "True" or "False", which bool.Parse in LoadTutorial accepts.
			foreach(KeyValuePair<TutorialType, bool> kv in tutorialHandler.markers) {
				writer.WriteStartElement("Marker");
				writer.WriteAttributeString("Type", kv.Key.ToString());
				writer.WriteAttributeString("Marked", kv.Value.ToString());
				writer.WriteEndElement();
			}
		}
		writer.WriteEndElement();
	}

	/// <summary>
	/// Only ever marks tutorials as done. Markers saved as false are skipped, so a tutorial already
	/// done in memory is never reset by loading.
	/// </summary>
	public void LoadTutorial() {

        if (!HasSaveData() || !Constants.SAVE_ENABLED) return;

        // The handler comes from GameManager and is used for every marker that was saved as done.
        TutorialHandler tutorialHandler = Singleton<GameManager>.Instance.tutorialHandler;

        // Load file as reader
        XmlReaderSettings settings = new XmlReaderSettings ();
		settings.IgnoreWhitespace = true;

        // Uses the same scene-based file choice as SaveData, so it reads whichever file the
        // current scene would write.
        string path = Application.persistentDataPath + "/" + ((GetSceneName() == "TitleScreen" || GetSceneName() == "OpeningScene") ? "player_title.xml" : "player.xml");

        using (XmlReader reader = XmlReader.Create(path, settings)){

            reader.ReadToFollowing("TutorialMarkers");

			// The subtree reader confines the Marker search to the TutorialMarkers element, so it
			// stops at the end of the section.
			XmlReader subReader = reader.ReadSubtree();
			while (subReader.ReadToFollowing("Marker")) {
				// Enum.Parse throws ArgumentException when the saved name is not a TutorialType
				// member, for example after an enum member is renamed.
				TutorialType type = (TutorialType)System.Enum.Parse(typeof(TutorialType), subReader.GetAttribute("Type"));
				bool marked = bool.Parse(subReader.GetAttribute("Marked"));
				if (marked) {
					tutorialHandler.MarkAsDone(type);
				}
			}
			// Closing the subtree reader moves the parent reader to the end of TutorialMarkers
			// before the file is closed.
			subReader.Close();

            reader.Close();
		}
	}

    /// <summary>
    /// Writes the world position of each parallax background, in array order. When the scene has no
    /// BackgroundParallax, an empty Parallax element is written.
    /// </summary>
    public void SaveParallaxPositions(XmlTextWriter writer)
    {
        writer.WriteStartElement("Parallax");

        BackgroundParallax parallax = Object.FindObjectOfType<BackgroundParallax>();
        if (parallax != null)
        {
            for (int i = 0; i < parallax.backgrounds.Length; ++i)
            {
                Transform bg = parallax.backgrounds[i];
                writer.WriteStartElement("Background");
                // Floats use the default ToString formatting and are read back with float.Parse,
                // both under the current culture.
                writer.WriteAttributeString("x", bg.position.x.ToString());
                writer.WriteAttributeString("y", bg.position.y.ToString());
                writer.WriteAttributeString("z", bg.position.z.ToString());
                writer.WriteEndElement();
            }
        }

        writer.WriteEndElement();
    }

    /// <summary>
    /// Runs only when the save belongs to the current scene (SameScene), because positions from
    /// another scene's backgrounds would not line up.
    /// </summary>
    public void LoadParallaxPositions(BackgroundParallax parallax)
    {
        if (!HasSaveData() || !SameScene() || !Constants.SAVE_ENABLED) return;

        // Load file as reader
        XmlReaderSettings settings = new XmlReaderSettings ();
		settings.IgnoreWhitespace = true;

        string path = Application.persistentDataPath + "/" + ((GetSceneName() == "TitleScreen" || GetSceneName() == "OpeningScene") ? "player_title.xml" : "player.xml");

        using (XmlReader reader = XmlReader.Create(path, settings))
        {

            reader.ReadToFollowing("Parallax");
            var subReader = reader.ReadSubtree();
            // Maps the nth Background element to backgrounds[n]. This assumes the same array order
            // and length as at save time. For example, the third element sets backgrounds[2].
            int counter = 0;
            while (subReader.ReadToFollowing("Background"))
            {

                float x = float.Parse(subReader.GetAttribute("x"));
                float y = float.Parse(subReader.GetAttribute("y"));
                float z = float.Parse(subReader.GetAttribute("z"));
                parallax.backgrounds[counter].position = new Vector3(x, y, z);

                counter++;
            }

            subReader.Close();

            reader.Close();
        }
    }

	/// <summary>
	/// Volumes are stored as VolumeLevel enum names inside the XML, in the order BGM, SFX, Ambient.
	/// </summary>
	public void SaveGameSettings (XmlTextWriter writer) {
		writer.WriteStartElement ("GameSettings");
		AddDataElement (writer, "BGMVolume", Singleton<GameManager>.Instance.BgmManager.Volume.ToString());
        AddDataElement(writer, "SFXVolume", Singleton<GameManager>.Instance.SfxManager.Volume.ToString());
        AddDataElement(writer, "AmbientVolume", Singleton<GameManager>.Instance.AmbientManager.Volume.ToString());
        writer.WriteEndElement ();

        // Also stores the SFX level in PlayerPrefs under SfxVolume as the enum's integer value,
        // separate from the XML file. This is written even if the XML save later fails.
        PlayerPrefs.SetInt("SfxVolume", (int)Singleton<GameManager>.Instance.SfxManager.Volume);
    }

    /// <summary>
    /// With no save file, or with saving disabled, all three volume managers are set to HIGH.
    /// </summary>
    public void LoadGameSettings () {

        if (!HasSaveData() || !Constants.SAVE_ENABLED){
            Singleton<GameManager>.Instance.BgmManager.Volume = VolumeLevel.HIGH;
            Singleton<GameManager>.Instance.SfxManager.Volume = VolumeLevel.HIGH;
            Singleton<GameManager>.Instance.AmbientManager.Volume = VolumeLevel.HIGH;
			return;
		}

        // Load file as reader
        XmlReaderSettings settings = new XmlReaderSettings ();
		settings.IgnoreWhitespace = true;

        string path = Application.persistentDataPath + "/" + ((GetSceneName() == "TitleScreen" || GetSceneName() == "OpeningScene") ? "player_title.xml" : "player.xml");

        using (XmlReader reader = XmlReader.Create(path, settings)){

            reader.ReadToFollowing("GameSettings");

			XmlReader subReader = reader.ReadSubtree ();

			// ReadDataElement only moves forward, so BGM, SFX and Ambient must be read in the
			// order SaveGameSettings wrote them.
			Singleton<GameManager>.Instance.BgmManager.Volume = (VolumeLevel) System.Enum.Parse(typeof(VolumeLevel), ReadDataElement (subReader, "BGMVolume"));
            Singleton<GameManager>.Instance.SfxManager.Volume = (VolumeLevel) System.Enum.Parse(typeof(VolumeLevel), ReadDataElement (subReader, "SFXVolume"));
            Singleton<GameManager>.Instance.AmbientManager.Volume = (VolumeLevel)System.Enum.Parse(typeof(VolumeLevel), ReadDataElement(subReader, "AmbientVolume"));

            // Only the ambient manager gets an explicit Mute when its level is NONE. The other two
            // managers only receive the level.
            if (Singleton<GameManager>.Instance.AmbientManager.Volume == VolumeLevel.NONE) {
                Singleton<GameManager>.Instance.AmbientManager.Mute();
            }

            subReader.Close ();
			reader.Close ();
		}
	}

	/// <summary>
	/// Writes only the keys of UnlockedList, as text elements. The StrataData values are not saved.
	/// </summary>
	public void SaveUnlockStrata (XmlTextWriter writer) {
		writer.WriteStartElement ("UnlockedStrataList");
		foreach (KeyValuePair<string, StrataData> kv in Singleton<GameManager>.Instance.Stages.UnlockedList) {
			AddDataElement (writer, "UnlockedStrata", kv.Key);
		}
		writer.WriteEndElement ();
	}

	/// <summary>
	/// Passes each saved stage name to UnlockStage with true as the second argument.
	/// </summary>
	public void LoadUnlockStrata (){
		if (!HasSaveData() || !Constants.SAVE_ENABLED) return;

		// Load file as reader
		XmlReaderSettings settings = new XmlReaderSettings ();
		settings.IgnoreWhitespace = true;

        string path = Application.persistentDataPath + "/" + ((GetSceneName() == "TitleScreen" || GetSceneName() == "OpeningScene") ? "player_title.xml" : "player.xml");

        using (XmlReader reader = XmlReader.Create(path, settings)){

            reader.ReadToFollowing("UnlockedStrataList");

			XmlReader subReader = reader.ReadSubtree ();

			// After each UnlockedStrata start tag, Read steps onto its text node, whose Value is
			// the stage name.
			while (reader.ReadToFollowing ("UnlockedStrata")) {
				reader.Read ();
				Singleton<GameManager>.Instance.Stages.UnlockStage (reader.Value, true);
			}
				
			subReader.Close ();
			reader.Close ();
		}
	}

	/// <summary>
	/// When the static list is null, the whole section is left out. LoadAcquiredTreasures then
	/// finds no section and leaves an empty list.
	/// </summary>
	public void SaveAcquiredTreasures (XmlTextWriter writer) {

        if (Strata.acquiredTreasures == null) return;
        writer.WriteStartElement ("AcquiredTreasures");
		foreach (TreasureData data in Strata.acquiredTreasures) {
			writer.WriteStartElement ("AcquiredTreasure");
			writer.WriteAttributeString ("Strata", data.sceneName);
			writer.WriteAttributeString("Item", data.itemName);
			writer.WriteAttributeString ("Row", data.row.ToString ());
			writer.WriteAttributeString ("Col", data.col.ToString ());
			writer.WriteEndElement ();
		}
		writer.WriteEndElement ();
	}

	public void LoadAcquiredTreasures (){
		// The list is replaced before the early return, so after this call it is never null: it is
		// empty when there is no save.
		Strata.acquiredTreasures = new List<TreasureData> ();
		if (!HasSaveData() || !Constants.SAVE_ENABLED) return;

		// Load file as reader
		XmlReaderSettings settings = new XmlReaderSettings ();
		settings.IgnoreWhitespace = true;

        string path = Application.persistentDataPath + "/" + ((GetSceneName() == "TitleScreen" || GetSceneName() == "OpeningScene") ? "player_title.xml" : "player.xml");

        using (XmlReader reader = XmlReader.Create(path, settings)) {

			reader.ReadToFollowing("AcquiredTreasures");
			// ReadToFollowing returns false at end of file and leaves NodeType None. That means
			// the section is absent, for example because the list was null when the game was
			// saved.
			if (reader.NodeType == XmlNodeType.None) {
				reader.Close ();
				return;
			}

			XmlReader subReader = reader.ReadSubtree ();

			while (subReader.ReadToFollowing ("AcquiredTreasure")) {
				TreasureData data = new TreasureData ();
				data.sceneName = reader.GetAttribute ("Strata");
				data.itemName = reader.GetAttribute ("Item");
				// int.Parse throws FormatException on non-numeric text and ArgumentNullException
				// when the attribute is missing.
				data.row = int.Parse (reader.GetAttribute ("Row"));
				data.col = int.Parse (reader.GetAttribute ("Col"));

				Strata.acquiredTreasures.Add (data);
			}

			subReader.Close ();
			reader.Close ();
		}
	}


	/// <summary>
	/// Writes one StrataStats element per dictionary entry. The dictionary key itself is not
	/// written, and the loader keys each entry by its SceneName attribute.
	/// </summary>
	public void SaveCompletedStrata (XmlTextWriter writer) {

        if (Strata.completedStrata == null) return;
		writer.WriteStartElement ("CompletedStrata");
		foreach (KeyValuePair<string, StrataStats> kv in Strata.completedStrata) {
			writer.WriteStartElement ("StrataStats");
			writer.WriteAttributeString ("SceneName", kv.Value.sceneName.ToString());
			writer.WriteAttributeString("QuestComplete", kv.Value.questComplete.ToString());
			writer.WriteAttributeString ("QuestNum", kv.Value.questNum.ToString ());
			writer.WriteAttributeString ("TreasureFound", kv.Value.treasureFound.ToString());
			writer.WriteAttributeString ("TreasureNum", kv.Value.treasureNum.ToString());
			writer.WriteEndElement ();
		}
		writer.WriteEndElement ();
	}

	public void LoadCompletedStrata () {
		// Unlike LoadAcquiredTreasures, the dictionary is replaced only after the save check, so
		// with no save the existing dictionary is kept, whatever it holds.
		if (!HasSaveData() || !Constants.SAVE_ENABLED) return;

		Strata.completedStrata = new Dictionary<string, StrataStats> ();

		// Load file as reader
		XmlReaderSettings settings = new XmlReaderSettings ();
		settings.IgnoreWhitespace = true;

        string path = Application.persistentDataPath + "/" + ((GetSceneName() == "TitleScreen" || GetSceneName() == "OpeningScene") ? "player_title.xml" : "player.xml");

        using (XmlReader reader = XmlReader.Create(path, settings)) {

			reader.ReadToFollowing("CompletedStrata");
			// When the section is missing, the dictionary stays new and empty.
			if (reader.NodeType == XmlNodeType.None) {
				reader.Close ();
				return;
			}

			XmlReader subReader = reader.ReadSubtree ();

			while (subReader.ReadToFollowing ("StrataStats")) {
				StrataStats stats = new StrataStats ();
				stats.sceneName = reader.GetAttribute ("SceneName");
				stats.questComplete = int.Parse (reader.GetAttribute ("QuestComplete"));
				stats.questNum = int.Parse (reader.GetAttribute ("QuestNum"));
				stats.treasureFound = int.Parse (reader.GetAttribute ("TreasureFound"));
				stats.treasureNum = int.Parse (reader.GetAttribute ("TreasureNum"));

				// Dictionary.Add throws ArgumentException if two StrataStats elements share a
				// SceneName.
				Strata.completedStrata.Add (stats.sceneName, stats);
			}

			subReader.Close ();
			reader.Close ();
		}
	}

	/// <summary>
	/// Writes the player's light, Hp, durability and tile coordinates, then nests Traps, Equipment
	/// and Inventory in that order. LoadDigger depends on both orders.
	/// </summary>
	public void SaveDigger (XmlTextWriter writer) {
		Digger digger = Singleton<GameManager>.Instance.CurrentDigger;
		writer.WriteStartElement ("Digger");
		// The light percentage and spot angle are floats, read back with float.Parse.
		AddDataElement (writer, "LightPercentage", digger.LightStat.GetLightPercentage ().ToString ());
		AddDataElement (writer, "LightAngle", digger.LightStat.GetSpotAngle ().ToString ());
		AddDataElement (writer, "Hp", digger.Hp.ToString ());
		AddDataElement (writer, "Durability", digger.Durability.ToString ());
		AddDataElement (writer, "Row", digger.CurrentTile.Row.ToString ());
		AddDataElement (writer, "Column", digger.CurrentTile.Col.ToString ());
		SaveTraps (writer, digger.Traps);
		SaveEquipment (writer, digger.Equipment);
		SaveInventory (writer, digger.Inventory);
		writer.WriteEndElement ();
	}

	/// <summary>
	/// Restores the digger from the Digger section. Position is restored only for a save of this
	/// scene, while stats, traps, equipment and inventory are always restored.
	/// </summary>
	public void LoadDigger (Digger digger) {
		if (!HasSaveData() || !Constants.SAVE_ENABLED) return;

		// Load file as reader
		XmlReaderSettings settings = new XmlReaderSettings ();
		settings.IgnoreWhitespace = true;

        string path = Application.persistentDataPath + "/" + ((GetSceneName() == "TitleScreen" || GetSceneName() == "OpeningScene") ? "player_title.xml" : "player.xml");

        using (XmlReader reader = XmlReader.Create(path, settings)) {

			reader.ReadToFollowing ("Digger");

			XmlReader subReader = reader.ReadSubtree ();

			// The reads must follow the write order LightPercentage, LightAngle, Hp, Durability,
			// because each ReadDataElement continues from where the previous one stopped.
			digger.LightStat.SetLightPercentage (float.Parse (ReadDataElement (subReader, "LightPercentage")));
			digger.LightStat.SetSpotAngle (float.Parse (ReadDataElement (subReader, "LightAngle")));
            digger.Hp = int.Parse (ReadDataElement (subReader, "Hp"));
			digger.Durability = int.Parse (ReadDataElement (subReader, "Durability"));

            // Outside the saved scene, or on the title screen, Row and Column are left unread. The
            // following search for Traps simply skips over them.
            if (SameScene() && Application.loadedLevelName != "TitleScreen")
            {
                int row = int.Parse(ReadDataElement(subReader, "Row"));
                int col = int.Parse(ReadDataElement(subReader, "Column"));
                StrataTile tile = Singleton<GameManager>.Instance.CurrentStrata.GetTile(row, col);
                // Keeps the digger's current z and takes x and y from the saved tile's world
                // position.
                digger.transform.position = new Vector3(tile.GetWorldPos().x, tile.GetWorldPos().y, digger.transform.position.z);
                digger.UpdateCurrentTile(tile);
            }

			subReader.ReadToFollowing ("Traps");
			// The upgrade_count attribute is read while the reader is on the Traps start tag,
			// before its subtree is handed to LoadTraps.
			digger.Traps.upgradeCount = int.Parse (subReader.GetAttribute ("upgrade_count"));
			// LoadTraps closes the subtree it is given, which moves subReader to the end of Traps
			// so the next search starts after it.
			LoadTraps (subReader.ReadSubtree (), digger.Traps);

			subReader.ReadToFollowing ("Equipment");
			digger.Equipment.upgradeCount = int.Parse (subReader.GetAttribute ("upgrade_count"));
			LoadEquipment (subReader.ReadSubtree (), digger.Equipment);

			subReader.ReadToFollowing ("Inventory");
			LoadInventory (subReader.ReadSubtree (), digger.Inventory);

			subReader.Close ();
			reader.Close ();
		}

		// After the stats are restored, the camera position is reset and the visible tiles are
		// exposed. This happens even when the position was not restored.
		digger.CamHandler.InitPos ();
		digger.ExposeVisibleTiles ();
	}

	/// <summary>
	/// Saves every object tagged Monster. SaveMonster reads both a Monster and a Digger component
	/// from each object.
	/// </summary>
	public void SaveMonsters (XmlTextWriter writer) {
		GameObject[] monsters = GameObject.FindGameObjectsWithTag ("Monster");
		writer.WriteStartElement ("Monsters");
		foreach (GameObject o in monsters) {
			Monster monster = o.GetComponent<Monster>();
			Digger digger = o.GetComponent<Digger>();
			SaveMonster (writer, monster, digger);
		}
		writer.WriteEndElement ();
	}

    /// <summary>
    /// Saves every object tagged Boulder through its TileBoulder component.
    /// </summary>
    public void SaveBoulders(XmlTextWriter writer)
    {
        GameObject[] boulders = GameObject.FindGameObjectsWithTag("Boulder");
        writer.WriteStartElement("Boulders");
        foreach (GameObject o in boulders)
        {
            TileBoulder boulder = o.GetComponent<TileBoulder>();
            SaveBoulder(writer, boulder);
        }
        writer.WriteEndElement();
    }

    /// <summary>
    /// Existing monsters are removed through GameManager's Creatures group before the saved scene
    /// is checked, so they are removed even when the save belongs to another scene.
    /// </summary>
    public void LoadMonsters (Strata strata) {

		if (!HasSaveData() || !Constants.SAVE_ENABLED) return;

		// destroy monsters that were active in case you die.
		GameObject[] monsters = GameObject.FindGameObjectsWithTag ("Monster");
		foreach(GameObject o in monsters) {
            Singleton<GameManager>.Instance.DestroyInstance("Creatures", o, 0);
		}

		// Load file as reader
		XmlReaderSettings settings = new XmlReaderSettings ();
		settings.IgnoreWhitespace = true;

        string path = Application.persistentDataPath + "/" + ((GetSceneName() == "TitleScreen" || GetSceneName() == "OpeningScene") ? "player_title.xml" : "player.xml");

        using (XmlReader reader = XmlReader.Create(path, settings)) {

			// The Strata element is read to compare the saved scene. Monsters is written after
			// Strata, so a forward search from here finds it.
			reader.ReadToFollowing ("Strata");

			string sceneName = Application.loadedLevelName;
			string strataName = reader.GetAttribute ("Scene");
			if (strataName != sceneName) {
				reader.Close ();
				return;
			}

			reader.ReadToFollowing ("Monsters");

			XmlReader subReader = reader.ReadSubtree ();

			while (subReader.ReadToFollowing ("Monster")) {
				// Each Monster subtree goes to LoadMonster, which closes it. That advances
				// subReader past that Monster before the next search.
				LoadMonster (subReader.ReadSubtree (), strata);
			}
		}
	}

    /// <summary>
    /// Works like LoadMonsters: it clears current boulders, checks the saved scene, then rebuilds
    /// each saved Boulder.
    /// </summary>
    public void LoadBoulders(Strata strata)
    {

        if (!HasSaveData() || !Constants.SAVE_ENABLED) return;

        // destroy boulders that were active in case you die.
        GameObject[] boulders = GameObject.FindGameObjectsWithTag("Boulder");
        foreach (GameObject o in boulders)
        {
            // Object.Destroy is deferred to the end of the frame, so the old boulders still exist
            // when the new ones are created below.
            Object.Destroy(o);
        }

        // Load file as reader
        XmlReaderSettings settings = new XmlReaderSettings();
        settings.IgnoreWhitespace = true;

        string path = Application.persistentDataPath + "/" + ((GetSceneName() == "TitleScreen" || GetSceneName() == "OpeningScene") ? "player_title.xml" : "player.xml");

        using (XmlReader reader = XmlReader.Create(path, settings))
        {

            reader.ReadToFollowing("Strata");

            string sceneName = Application.loadedLevelName;
            string strataName = reader.GetAttribute("Scene");
            if (strataName != sceneName)
            {
                reader.Close();
                return;
            }

            reader.ReadToFollowing("Boulders");

            XmlReader subReader = reader.ReadSubtree();

            while (subReader.ReadToFollowing("Boulder"))
            {
                LoadBoulder(subReader.ReadSubtree(), strata);
            }
        }
    }

    /// <summary>
    /// Type and AI fields come from the Monster component, and movement, combat and tile data come
    /// from the Digger component on the same object.
    /// </summary>
    public void SaveMonster (XmlTextWriter writer, Monster monster, Digger digger) {
		writer.WriteStartElement ("Monster");
        AddDataElement(writer, "MonsterType", monster.MType.ToString());
        AddDataElement(writer, "Personality", monster.PType.ToString());
		AddDataElement (writer, "Aggression", monster.Atype.ToString ());
		AddDataElement (writer, "DetectRange", monster.DetectRange.ToString ());
		AddDataElement (writer, "Jump", digger.Jump.ToString ());
		AddDataElement (writer, "DigSpeed", digger.DigSpeed.ToString ());
		AddDataElement (writer, "DigPower", digger.DigPower.ToString ());
		AddDataElement (writer, "MoveSpeed", digger.MoveSpeed.ToString ());
		AddDataElement (writer, "MaxHp", digger.MaxHp.ToString ());
		AddDataElement (writer, "Hp", digger.Hp.ToString ());
		AddDataElement (writer, "Row", digger.CurrentTile.Row.ToString ());
		AddDataElement (writer, "Column", digger.CurrentTile.Col.ToString ());
		writer.WriteEndElement ();
	}

	/// <summary>
	/// Picks the prefab from the saved MonsterType. For a type not listed in the switch, monsterObj
	/// stays null and the rest of this monster's data is skipped.
	/// </summary>
	public void LoadMonster (XmlReader reader, Strata strata) {
        // MonsterType comes first in the file, so it is read before the prefab is chosen. The
        // other fields follow in the write order.
        MonsterType monsterType = (MonsterType)System.Enum.Parse(typeof(MonsterType), ReadDataElement(reader, "MonsterType"));
        GameObject monsterObj = null;

        switch (monsterType)
        {
            case MonsterType.GOBLIN:
                monsterObj = Singleton<GameManager>.Instance.InstantiatePrefab("Creatures", Resources.Load("Prefabs/Monsters/Goblin") as GameObject);
                break;
            case MonsterType.MUDMONSTER:
                monsterObj = Singleton<GameManager>.Instance.InstantiatePrefab("Creatures", Resources.Load("Prefabs/Monsters/MudMonster") as GameObject);
                break;
            case MonsterType.SCORPION:
                monsterObj = Singleton<GameManager>.Instance.InstantiatePrefab("Creatures", Resources.Load("Prefabs/Monsters/Scorpion") as GameObject);
                break;
            case MonsterType.MUMMY:
                monsterObj = Singleton<GameManager>.Instance.InstantiatePrefab("Creatures", Resources.Load("Prefabs/Monsters/Mummy") as GameObject);
                break;
            case MonsterType.MOLEGRA:
                monsterObj = Singleton<GameManager>.Instance.InstantiatePrefab("Creatures", Resources.Load("Prefabs/Monsters/Molegra") as GameObject);
                break;
            case MonsterType.FISHMAN:
                monsterObj = Singleton<GameManager>.Instance.InstantiatePrefab("Creatures", Resources.Load("Prefabs/Monsters/Fishman") as GameObject);
                break;
            case MonsterType.JELLYFISH:
                monsterObj = Singleton<GameManager>.Instance.InstantiatePrefab("Creatures", Resources.Load("Prefabs/Monsters/Jellyfish") as GameObject);
                break;
        }

		// Unity's object truth test is false for a missing or destroyed object, which covers both
		// an unlisted type and a prefab that failed to load.
		if (monsterObj) {
			Monster monster = monsterObj.GetComponent<Monster> ();
			Digger digger = monsterObj.GetComponent<Digger> ();

            monster.MType = monsterType;
            monster.PType = (PersonalityType) System.Enum.Parse (typeof(PersonalityType), ReadDataElement (reader, "Personality"));
			monster.Atype = (AggressionType)System.Enum.Parse (typeof(AggressionType), ReadDataElement (reader, "Aggression"));
			monster.DetectRange = int.Parse(ReadDataElement (reader, "DetectRange"));
			digger.Jump = int.Parse (ReadDataElement (reader, "Jump"));
			digger.DigSpeed = int.Parse (ReadDataElement (reader, "DigSpeed"));
			digger.DigPower = int.Parse (ReadDataElement (reader, "DigPower"));
			digger.MoveSpeed = int.Parse (ReadDataElement (reader, "MoveSpeed"));
			digger.MaxHp = int.Parse (ReadDataElement (reader, "MaxHp"));
			digger.Hp = int.Parse (ReadDataElement (reader, "Hp"));
			int row = int.Parse (ReadDataElement (reader, "Row"));
			int col = int.Parse (ReadDataElement (reader, "Column"));

			StrataTile tile = strata.GetTile (row, col);
			// The z coordinate is always Constants.MONSTER_Z_POS rather than a saved value. Only x
			// and y come from the tile.
			digger.transform.position = new Vector3 (tile.GetWorldPos ().x, tile.GetWorldPos ().y, Constants.MONSTER_Z_POS);
			digger.UpdateCurrentTile (tile);
		}
		// Closing the subtree moves the parent reader past this Monster element, even when its
		// fields were not read.
		reader.Close ();
	}

    /// <summary>
    /// Stores the move direction, the current and trigger tile coordinates, Hp, the move flag and
    /// speed, in the order LoadBoulder reads them.
    /// </summary>
    public void SaveBoulder(XmlTextWriter writer, TileBoulder boulder)
    {
        writer.WriteStartElement("Boulder");
        AddDataElement(writer, "MoveDirection", boulder.moveDirection.ToString());
        AddDataElement(writer, "CurrentRow", boulder.currentTile.Row.ToString());
        AddDataElement(writer, "CurrentCol", boulder.currentTile.Col.ToString());
        AddDataElement(writer, "TriggerRow", boulder.trigger.Row.ToString());
        AddDataElement(writer, "TriggerCol", boulder.trigger.Col.ToString());
        AddDataElement(writer, "Hp", boulder.hp.ToString());
        AddDataElement(writer, "Move", boulder.move.ToString());
        AddDataElement(writer, "Speed", boulder.speed.ToString());

        writer.WriteEndElement();
    }

    /// <summary>
    /// Always instantiates the boulder prefab under Prefabs/Strata-Atlantis, whatever the current
    /// strata is.
    /// </summary>
    public void LoadBoulder(XmlReader reader, Strata strata)
    {
        TileDirection moveDirection = (TileDirection)System.Enum.Parse(typeof(TileDirection), ReadDataElement(reader, "MoveDirection"));

        GameObject boulderObj = null;
        boulderObj = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Strata-Atlantis/Boulder"));

        if (boulderObj)
        {
            TileBoulder boulder = boulderObj.GetComponent<TileBoulder>();
            boulder.moveDirection = moveDirection;
            int row = int.Parse(ReadDataElement(reader, "CurrentRow"));
            int col = int.Parse(ReadDataElement(reader, "CurrentCol"));
            StrataTile tile = strata.GetTile(row, col);
            // Unlike monsters, the boulder takes the tile's full world position, including z.
            boulder._transform.position = tile.GetWorldPos();
            boulder.UpdateCurrentTile(tile);
            // row and col are reused for the trigger tile, which is stored on the boulder without
            // being moved to.
            row = int.Parse(ReadDataElement(reader, "TriggerRow"));
            col = int.Parse(ReadDataElement(reader, "TriggerCol"));
            tile = strata.GetTile(row, col);
            boulder.trigger = tile;
            boulder.hp = int.Parse(ReadDataElement(reader, "Hp"));
            boulder.move = bool.Parse(ReadDataElement(reader, "Move"));
            boulder.speed = float.Parse(ReadDataElement(reader, "Speed"));

        }
        reader.Close();
    }

	/// <summary>
	/// Only items with a positive count are written, so items at zero disappear from the save.
	/// </summary>
	public void SaveInventory (XmlTextWriter writer, InventoryHandler inventory) {
		writer.WriteStartElement ("Inventory");
		foreach (KeyValuePair<string, int> kv in inventory.GetItemList()) {
			if (kv.Value > 0) {
				writer.WriteStartElement ("Item");
				writer.WriteAttributeString ("name", kv.Key);
				writer.WriteAttributeString ("num", kv.Value.ToString ());
				writer.WriteEndElement ();
			}
		}
		writer.WriteEndElement ();
	}

	/// <summary>
	/// Empties the inventory first, so after loading it holds exactly the saved items, added
	/// through AddItem.
	/// </summary>
	public void LoadInventory (XmlReader reader, InventoryHandler inventory) {
		inventory.GetItemList ().Clear ();
		while (reader.ReadToFollowing ("Item")) {
			string itemName = reader.GetAttribute ("name");
			int num = int.Parse (reader.GetAttribute ("num"));
			inventory.AddItem (itemName, num);
		}
		reader.Close ();
	}

	public void SaveEquipment (XmlTextWriter writer, EquipmentHandler equipment) {
		writer.WriteStartElement ("Equipment");
		writer.WriteAttributeString ("upgrade_count", equipment.upgradeCount.ToString ());

		writer.WriteStartElement ("Equipped");
		// Upgrades still in progress are finished before saving: the slot is equipped at the next
		// level, or at level 0 if it has none yet, its bonus is given and its timer ends. Saving
		// therefore changes live equipment state.
		foreach (KeyValuePair<EquipmentSlot, float> kv in new List<KeyValuePair<EquipmentSlot, float>> (equipment.upgradeTimers)) {
			// Entries whose PollUpgrade value is 1 or more are left in upgradeTimers untouched and
			// are not saved as timers.
			if (equipment.PollUpgrade (kv.Key) < 1) {
				if (equipment.levels.ContainsKey (kv.Key))
					equipment.EquipByLevel (kv.Key, equipment.levels [kv.Key] + 1);
				else
					equipment.EquipByLevel (kv.Key, 0);
				equipment.ResolveEquipment (kv.Key);
				equipment.upgradeTimers.Remove (kv.Key);
			}
		}

		// Writes each equipped slot with its item name. A level attribute is added only when the
		// slot has a level entry, and LoadEquipment uses that to choose between equipping by level
		// and by name.
		foreach (KeyValuePair<EquipmentSlot, string> kv in equipment.EquipmentList) {
			writer.WriteStartElement ("Item");
			writer.WriteAttributeString ("slot", kv.Key.ToString ());
			writer.WriteAttributeString ("name", kv.Value);
			if (equipment.levels.ContainsKey (kv.Key)) {
				writer.WriteAttributeString ("level", equipment.levels [kv.Key].ToString ());
			}
			writer.WriteEndElement ();
		}
		writer.WriteEndElement ();

		writer.WriteStartElement ("Upgrades");
		// Upgrade names are saved as Item elements under Upgrades and are restored with
		// AddUpgrade.
		foreach (string upgrade in equipment.Upgrades) {
			writer.WriteStartElement ("Item");
			writer.WriteAttributeString ("name", upgrade);
			writer.WriteEndElement ();
		}
		writer.WriteEndElement ();

		writer.WriteStartElement ("Stash");
		// The stash keeps item counts. Each entry is written with its name and count.
		foreach (KeyValuePair<string, int> kv in equipment.Stash) {
			writer.WriteStartElement ("Item");
			writer.WriteAttributeString ("name", kv.Key);
			writer.WriteAttributeString ("num", kv.Value.ToString ());
			writer.WriteEndElement ();
		}
		writer.WriteEndElement ();

		writer.WriteEndElement ();
	}

	/// <summary>
	/// The reader here is the Equipment subtree from LoadDigger. Equipped, Upgrades and Stash must
	/// be read in the order SaveEquipment wrote them.
	/// </summary>
	public void LoadEquipment (XmlReader reader, EquipmentHandler equipment) {
		reader.ReadToFollowing ("Equipped");
		XmlReader subReader = reader.ReadSubtree ();
		while (subReader.ReadToFollowing ("Item")) {
			string level = subReader.GetAttribute ("level");
			EquipmentSlot slot = (EquipmentSlot)System.Enum.Parse (typeof(EquipmentSlot), subReader.GetAttribute ("slot"));
			// With no level attribute the item is equipped by name, otherwise by level. For
			// example, slot="Helmet" level="2" gives EquipByLevel(Helmet, 2).
			if (string.IsNullOrEmpty (level)) {
				equipment.AddEquipment (slot, subReader.GetAttribute ("name"), true);
			} else {
				equipment.EquipByLevel (slot, int.Parse (level));
			}
		}
		// Closing the Equipped subtree moves the reader past it, so the Upgrades search starts
		// after the equipped items.
		subReader.Close ();

		reader.ReadToFollowing ("Upgrades");
		XmlReader upgradeReader = reader.ReadSubtree ();
		while (upgradeReader.ReadToFollowing ("Item")) {
			equipment.AddUpgrade (upgradeReader.GetAttribute ("name"));
		}
		upgradeReader.Close ();

		reader.ReadToFollowing ("Stash");
		XmlReader stashReader = reader.ReadSubtree ();
		// The saved stash already counts what the equips above put in it.
		equipment.Stash.Clear ();
		while (stashReader.ReadToFollowing ("Item")) {
			equipment.AddToStash (stashReader.GetAttribute ("name"), int.Parse (stashReader.GetAttribute ("num")));
		}
		stashReader.Close ();
        // The HUD trap buttons are refreshed only when GameManager has a StrataHud.
        StrataHUDManager hud = Singleton<GameManager>.Instance.StrataHud;
        if (hud)
        {
            hud.RefreshTrapButtons();
        }
	}

	/// <summary>
	/// Finishes pending trap upgrades the same way SaveEquipment does, but equips with a count of 1
	/// and does not call a resolve step.
	/// </summary>
	public void SaveTraps (XmlTextWriter writer, TrapHandler traps) {
		writer.WriteStartElement ("Traps");
		writer.WriteAttributeString ("upgrade_count", traps.upgradeCount.ToString ());

		// Iterates over a copy, because upgradeTimers entries are removed inside the loop.
		foreach (KeyValuePair<EquipmentSlot, float> kv in new List<KeyValuePair<EquipmentSlot, float>> (traps.upgradeTimers)) {
			if (traps.PollUpgrade (kv.Key) < 1) {
				if (traps.levels.ContainsKey (kv.Key))
					traps.EquipByLevel (kv.Key, traps.levels [kv.Key] + 1, 1);
				else
					traps.EquipByLevel (kv.Key, 0, 1);
				traps.upgradeTimers.Remove (kv.Key);
			}
		}

		// Writes one Trap per slot: its name, its count looked up in the item list by trap name,
		// its slot and its level.
		foreach (KeyValuePair<EquipmentSlot, string> kv in traps.traps) {
			writer.WriteStartElement ("Trap");
			writer.WriteAttributeString ("name", kv.Value);
			writer.WriteAttributeString ("num", traps.GetItemList () [kv.Value].ToString ());
			writer.WriteAttributeString ("slot", kv.Key.ToString ());
			writer.WriteAttributeString ("level", traps.levels [kv.Key].ToString ());
			writer.WriteEndElement ();
		}
		writer.WriteEndElement ();
	}

	/// <summary>
	/// Clears the item list, runs InitTraps and clears the slot map before the saved traps are
	/// restored, so the saved set replaces the current one.
	/// </summary>
	public void LoadTraps (XmlReader reader, TrapHandler traps) {
		traps.GetItemList ().Clear ();
		traps.InitTraps ();
		traps.traps.Clear ();
		while (reader.ReadToFollowing ("Trap")) {
			int num = int.Parse (reader.GetAttribute ("num"));
			EquipmentSlot slot = (EquipmentSlot)System.Enum.Parse (typeof(EquipmentSlot), reader.GetAttribute ("slot"));
			int level = int.Parse (reader.GetAttribute ("level"));
			// A trap picked up by name has no level, so it is equipped by name, as LoadEquipment does.
			if (level < 0)
				traps.EquipTrap (slot, reader.GetAttribute ("name"), num);
			else
				traps.EquipByLevel (slot, level, num);
		}
		reader.Close ();
	}

	/// <summary>
	/// Writes the scene name and the static openSeqDone flag, then every tile, then quests,
	/// acquired items, acquired traps and local treasures. LoadStrata reads them in that order.
	/// </summary>
	public void SaveStrata (XmlTextWriter writer) {
		Strata strata = Singleton<GameManager>.Instance.CurrentStrata;
        writer.WriteStartElement("Strata");
		writer.WriteAttributeString ("Scene", strata.SceneName);
        // The attribute named ShowOpenDialogue holds the value of Strata.openSeqDone.
        writer.WriteAttributeString("ShowOpenDialogue", Strata.openSeqDone.ToString());


        // Tiles are written row by row. For example, a 3 by 4 strata gives 12 Tile elements, (0,0)
        // to (0,3), then (1,0) and so on.
        for (int i = 0; i < strata.RowNum; ++i) {
			for (int j = 0; j < strata.ColNum; ++j) {
				SaveTile (writer, strata.GetTile (i, j));
			}
		}

		// Pending quests come before resolved quests. LoadStrata searches for them in this order.
		SavePendingQuests (writer, strata.Quests);
		SaveResolvedQuests (writer, strata.Quests);
		SaveAcquiredItems (writer, strata.AcquiredItems);
		SaveAcquiredTraps (writer, strata.AcquiredTraps);
		SaveLocalAT (writer, strata.atLocal);


        writer.WriteEndElement ();
	}

	/// <summary>
	/// Rebuilds the current strata's tiles, quests and collections from the Strata section, but
	/// only when the save was made in the loaded scene.
	/// </summary>
	public void LoadStrata (Strata strata) {
		if (!HasSaveData() || !Constants.SAVE_ENABLED) return;

		// Load file as reader
		XmlReaderSettings settings = new XmlReaderSettings ();
		settings.IgnoreWhitespace = true;

        string path = Application.persistentDataPath + "/" + ((GetSceneName() == "TitleScreen" || GetSceneName() == "OpeningScene") ? "player_title.xml" : "player.xml");

        // Load strata information.
        using (XmlReader reader = XmlReader.Create(path, settings)) {
			
			reader.ReadToFollowing ("Strata");

			string sceneName = Application.loadedLevelName;
			string strataName = reader.GetAttribute ("Scene");
            // openSeqDone is restored before the scene check, so it is applied even when the save
            // belongs to another scene.
            Strata.openSeqDone = bool.Parse(reader.GetAttribute("ShowOpenDialogue"));
			if (strataName != sceneName) {
				reader.Close ();
				return;
			}

			XmlReader subReader = reader.ReadSubtree ();

			// Reads exactly RowNum*ColNum Tile elements, so it relies on the strata having the
			// same size as when it was saved. Each tile's own Row and Col elements pick which tile
			// is updated, not the loop index.
			for (int i = 0; i < strata.RowNum*strata.ColNum; ++i) {
				subReader.ReadToFollowing ("Tile");
				string destStrata = subReader.GetAttribute ("TargetScene");
				// SaveTile writes these attributes only when they are true, so a missing attribute
				// means false.
				bool hasTreasure = subReader.GetAttribute ("treasure") == null ? false : bool.Parse (subReader.GetAttribute ("treasure"));
				bool hasDeco = subReader.GetAttribute ("deco") == null ? false : bool.Parse (subReader.GetAttribute ("deco"));
				bool hasLight = subReader.GetAttribute ("light") == null ? false : bool.Parse (subReader.GetAttribute ("light"));
				bool hasHint = subReader.GetAttribute ("hint") == null ? false : bool.Parse (subReader.GetAttribute ("hint"));
				bool hasTutorial = subReader.GetAttribute ("tutorial") == null ? false : bool.Parse (subReader.GetAttribute ("tutorial"));
				bool hasEffect = subReader.GetAttribute ("effect") == null ? false : bool.Parse (subReader.GetAttribute ("effect"));
				bool hasTrap = subReader.GetAttribute ("trap") == null ? false : bool.Parse (subReader.GetAttribute ("trap"));

				// The flags reach LoadTile in a Hashtable under fixed keys, which LoadTile unboxes
				// by the same names.
				Hashtable ht = new Hashtable ();
				ht.Add ("hasTreasure", hasTreasure);
				ht.Add ("hasDeco", hasDeco);
				ht.Add ("targetScene", destStrata);
				ht.Add ("hasLight", hasLight);
				ht.Add ("hasHint", hasHint);
				ht.Add ("hasTutorial", hasTutorial);
				ht.Add ("hasEffect", hasEffect);
				ht.Add ("hasTrap", hasTrap);

				// LoadTile closes the subtree, leaving subReader after this Tile, ready for the
				// next one.
				LoadTile (subReader.ReadSubtree (), strata, ht);
			}

			// The sections after the tiles are searched for in the order SaveStrata wrote them.
			subReader.ReadToFollowing ("PendingQuests");
			XmlReader questReader = subReader.ReadSubtree ();
			LoadPendingQuests (questReader, strata.Quests);

			subReader.ReadToFollowing ("ResolvedQuests");
			questReader = subReader.ReadSubtree ();
			LoadResolvedQuests (questReader, strata.Quests);

			subReader.ReadToFollowing ("AcquiredItems");
			XmlReader itemReader = subReader.ReadSubtree ();
			LoadAcquiredItems (itemReader, strata);

			subReader.ReadToFollowing ("AcquiredTraps");
			itemReader = subReader.ReadSubtree ();
			LoadAcquiredTraps (itemReader, strata);

			subReader.ReadToFollowing ("LocalAT");
			itemReader = subReader.ReadSubtree ();
			LoadLocalAT (itemReader, strata);

			subReader.Close();
			reader.Close();
		}
	}

	/// <summary>
	/// Uses the same AcquiredTreasure format as SaveAcquiredTreasures, but the list is nested
	/// inside the Strata section.
	/// </summary>
	public void SaveLocalAT (XmlTextWriter writer, List<TreasureData> localAt) {
		writer.WriteStartElement ("LocalAT");
		foreach (TreasureData data in localAt) {
			writer.WriteStartElement ("AcquiredTreasure");
			writer.WriteAttributeString ("Strata", data.sceneName);
			writer.WriteAttributeString("Item", data.itemName);
			writer.WriteAttributeString ("Row", data.row.ToString ());
			writer.WriteAttributeString ("Col", data.col.ToString ());
			writer.WriteEndElement ();
		}
		writer.WriteEndElement ();
	}

	/// <summary>
	/// Appends to strata.atLocal without clearing it first.
	/// </summary>
	public void LoadLocalAT (XmlReader reader, Strata strata) {
		while (reader.ReadToFollowing ("AcquiredTreasure")) {
			TreasureData data = new TreasureData ();
			data.sceneName = reader.GetAttribute ("Strata");
			data.itemName = reader.GetAttribute ("Item");
			data.row = int.Parse (reader.GetAttribute ("Row"));
			data.col = int.Parse (reader.GetAttribute ("Col"));

			strata.atLocal.Add (data);
		}
		reader.Close();
	}

	/// <summary>
	/// Writes each acquired trap name with its count.
	/// </summary>
	public void SaveAcquiredTraps (XmlTextWriter writer, Dictionary<string, int> acquiredTraps) {
		writer.WriteStartElement ("AcquiredTraps");
		foreach (KeyValuePair<string, int> kv in acquiredTraps) {
			writer.WriteStartElement ("AcquiredTrap");
			writer.WriteAttributeString ("name", kv.Key);
			writer.WriteAttributeString ("num", kv.Value.ToString ());
			writer.WriteEndElement ();
		}
		writer.WriteEndElement ();
	}

	/// <summary>
	/// Passes each saved trap name and count to the strata's RegisterAcquiredTrap.
	/// </summary>
	public void LoadAcquiredTraps (XmlReader reader, Strata strata) {
		while (reader.ReadToFollowing ("AcquiredTrap")) {
			string trapName = reader.GetAttribute ("name");
			int num = int.Parse (reader.GetAttribute ("num"));

			strata.RegisterAcquiredTrap (trapName, num);
		}
		reader.Close ();
	}

	/// <summary>
	/// Writes each acquired item name with its count.
	/// </summary>
	public void SaveAcquiredItems (XmlTextWriter writer, Dictionary<string, int> acquiredItems) {
		writer.WriteStartElement ("AcquiredItems");
		foreach (KeyValuePair<string, int> kv in acquiredItems) {
			writer.WriteStartElement ("AcquiredItem");
			writer.WriteAttributeString ("name", kv.Key);
			writer.WriteAttributeString ("num", kv.Value.ToString ());
			writer.WriteEndElement ();
		}
		writer.WriteEndElement ();
	}

	/// <summary>
	/// Passes each saved item name and count to the strata's RegisterAcquiredItem.
	/// </summary>
	public void LoadAcquiredItems (XmlReader reader, Strata strata) {
		while (reader.ReadToFollowing ("AcquiredItem")) {
			string itemName = reader.GetAttribute ("name");
			int num = int.Parse (reader.GetAttribute ("num"));

			strata.RegisterAcquiredItem (itemName, num);
		}
		reader.Close ();
	}

    /// <summary>
    /// Writes each reward with its quest data and its command list. The Num attributes give the
    /// counts the loader uses to know how many Command and Param elements follow.
    /// </summary>
    public void SaveRewards(XmlTextWriter writer)
    {
        writer.WriteStartElement("Rewards");
        for (int i = 0; i < Singleton<GameManager>.Instance.Rewards.Count; i++)
        {
            QuestData reward = Singleton<GameManager>.Instance.Rewards[i];
            writer.WriteStartElement("Reward");
            writer.WriteAttributeString("StrataScene", reward.strataScene);
            writer.WriteAttributeString("Index", reward.index.ToString());
            writer.WriteAttributeString("Type", reward.type.ToString());
            writer.WriteAttributeString("Message", reward.message);
            writer.WriteAttributeString("IconSprite", reward.iconSprite);
            writer.WriteAttributeString("ProgressString", reward.progress);
            writer.WriteAttributeString("ProgressMessage", reward.progressMessage);
            writer.WriteAttributeString("Resolved", reward.resolved.ToString());
            writer.WriteAttributeString("Save", reward.save.ToString());
            // The command count lets LoadRewards read exactly that many Command elements for this
            // reward.
            writer.WriteAttributeString("Num", reward.rewards.Count.ToString());
            foreach (TreasureCommand command in reward.rewards)
            {
                writer.WriteStartElement("Command");
                writer.WriteAttributeString("Name", command.commandName);
                // The parameter count tells LoadRewards how many Param elements belong to this
                // command.
                writer.WriteAttributeString("Num", command.parameters.Length.ToString());
                foreach (string param in command.parameters)
                {
                    writer.WriteStartElement("Param");
                    writer.WriteAttributeString("Name", param);
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }
        writer.WriteEndElement();
    }

    /// <summary>
    /// The Rewards section exists only if the save was made in a meta level. When it is missing,
    /// GameManager's rewards are left untouched.
    /// </summary>
    public void LoadRewards()
    {
        if (!HasSaveData() || !Constants.SAVE_ENABLED) return;

        // Load file as reader
        XmlReaderSettings settings = new XmlReaderSettings();
        settings.IgnoreWhitespace = true;

        string path = Application.persistentDataPath + "/" + ((GetSceneName() == "TitleScreen" || GetSceneName() == "OpeningScene") ? "player_title.xml" : "player.xml");

        using (XmlReader reader = XmlReader.Create(path, settings))
        {
            reader.ReadToFollowing("Rewards");

            if (reader.NodeType == XmlNodeType.None)
            {
                reader.Close();
                return;
            }

            // The rewards list is cleared only once the section is known to exist.
            Singleton<GameManager>.Instance.Rewards.Clear();

            XmlReader subReader = reader.ReadSubtree();
            while (subReader.ReadToFollowing("Reward"))
            {
                QuestData reward = new QuestData();
                reward.strataScene = subReader.GetAttribute("StrataScene");
                reward.index = int.Parse(subReader.GetAttribute("Index"));
                reward.type = (QuestType)System.Enum.Parse(typeof(QuestType), subReader.GetAttribute("Type"));
                reward.message = subReader.GetAttribute("Message");
                reward.iconSprite = subReader.GetAttribute("IconSprite");
                reward.progress = subReader.GetAttribute("ProgressString");
                reward.progressMessage = subReader.GetAttribute("ProgressMessage");
                reward.resolved = bool.Parse(subReader.GetAttribute("Resolved"));
                reward.save = bool.Parse(subReader.GetAttribute("Save"));
                int rewardNum = int.Parse(subReader.GetAttribute("Num"));

                reward.rewards = new List<TreasureCommand>();
                // Reads by the saved counts. For example, a reward with Num="2" whose first
                // Command has Num="3" reads three Param elements, then the second Command.
                for (int i = 0; i < rewardNum; ++i)
                {
                    subReader.ReadToFollowing("Command");
                    string commandName = subReader.GetAttribute("Name");
                    int paramNum = int.Parse(subReader.GetAttribute("Num"));

                    string[] parameters = new string[paramNum];
                    for (int j = 0; j < paramNum; ++j)
                    {
                        subReader.ReadToFollowing("Param");
                        parameters[j] = subReader.GetAttribute("Name");
                    }

                    // TreasureCommandResolver rebuilds each command from its saved name and
                    // parameters.
                    var cmd = TreasureCommandResolver.GetCommand(commandName, parameters);
                    reward.rewards.Add(cmd);
                }

                // Rewards are added through GameManager.AddReward rather than straight into the
                // list.
                Singleton<GameManager>.Instance.AddReward(reward);
            }

            subReader.Close();
            reader.Close();
        }
    }

    /// <summary>
    /// Writes one PendingQuest for every quest index. Quests other than find, kill and travel
    /// quests get only the index, with no type attribute.
    /// </summary>
    public void SavePendingQuests (XmlTextWriter writer, GameQuest[] quests) {
		// save the status and other info of pending quests. 
		writer.WriteStartElement ("PendingQuests");
		if (quests != null) {
			for (int i = 0; i < quests.Length; ++i) {
				writer.WriteStartElement("PendingQuest");
				writer.WriteAttributeString("index", i.ToString());
				if (quests[i] is FindQuest) {
					writer.WriteAttributeString("type", QuestType.FIND_QUEST.ToString());
					AddDataElement(writer, "Count", ((FindQuest) quests[i]).Count.ToString());
				}
				else if (quests[i] is KillQuest) {
					writer.WriteAttributeString("type", QuestType.KILL_QUEST.ToString());
					AddDataElement(writer, "Count", ((KillQuest) quests[i]).Count.ToString());
				} else if (quests[i] is TravelQuest) {
					writer.WriteAttributeString("type", QuestType.TRAVEL_QUEST.ToString());
					// startRow and startCol are static on TravelQuest, so every travel quest entry
					// writes the same shared values.
					AddDataElement(writer, "StartRow", TravelQuest.startRow.ToString());
					AddDataElement(writer, "StartCol", TravelQuest.startCol.ToString());
					AddDataElement(writer, "RowNum", ((TravelQuest) quests[i]).rowNum.ToString());
					AddDataElement(writer, "ColNum", ((TravelQuest) quests[i]).colNum.ToString());
					AddDataElement(writer, "RowTraveled", ((TravelQuest) quests[i]).rowTraveled.ToString());
					AddDataElement(writer, "ColTraveled", ((TravelQuest) quests[i]).colTraveled.ToString());
					AddDataElement(writer, "RowReached", ((TravelQuest) quests[i]).rowReached.ToString());
					AddDataElement(writer, "ColReached", ((TravelQuest) quests[i]).colReached.ToString());
				}
				writer.WriteEndElement();
			}
		}
		writer.WriteEndElement ();
	}

	/// <summary>
	/// The saved index points into the current quests array. Entries without a type attribute are
	/// skipped.
	/// </summary>
	public void LoadPendingQuests (XmlReader reader, GameQuest[] quests) {
		while (reader.ReadToFollowing ("PendingQuest")) {
			int index = int.Parse (reader.GetAttribute ("index"));
			string typeString = reader.GetAttribute ("type");
			if (typeString != null) {
				QuestType type = (QuestType) System.Enum.Parse(typeof(QuestType), typeString);
				// The casts rely on the quest at each index having the same type as when it was
				// saved.
				if (type == QuestType.FIND_QUEST) {
					((FindQuest) quests[index]).Count = int.Parse(ReadDataElement(reader, "Count"));
				}
				else if (type == QuestType.KILL_QUEST) {
					((KillQuest) quests[index]).Count = int.Parse(ReadDataElement(reader, "Count"));
				} else if (type == QuestType.TRAVEL_QUEST) {
					// These static fields are set again by every travel quest entry, so the last
					// entry read decides their value.
					TravelQuest.startRow = int.Parse(ReadDataElement(reader, "StartRow"));
					TravelQuest.startCol = int.Parse(ReadDataElement(reader, "StartCol"));
					((TravelQuest) quests[index]).rowNum = int.Parse(ReadDataElement(reader, "RowNum"));
					((TravelQuest) quests[index]).colNum = int.Parse(ReadDataElement(reader, "ColNum"));
					((TravelQuest) quests[index]).rowTraveled = int.Parse(ReadDataElement(reader, "RowTraveled"));
					((TravelQuest) quests[index]).colTraveled = int.Parse(ReadDataElement(reader, "ColTraveled"));
					((TravelQuest) quests[index]).rowReached = bool.Parse(ReadDataElement(reader, "RowReached"));
					((TravelQuest) quests[index]).colReached = bool.Parse(ReadDataElement(reader, "ColReached"));
				}
			}
		}
		// Closing the subtree moves the caller's reader past PendingQuests.
		reader.Close ();
	}

	/// <summary>
	/// Saves only the indexes of quests that are resolved, each as text in its own ResolvedQuest
	/// element.
	/// </summary>
	public void SaveResolvedQuests (XmlTextWriter writer, GameQuest[] quests) {
		// save the list of resolved quests
		writer.WriteStartElement ("ResolvedQuests");
		if (quests != null) {
			for (int i = 0; i < quests.Length; ++i) {
				if (quests [i].IsResolved ()) {
					AddDataElement (writer, "ResolvedQuest", i.ToString ());
				}
			}
		}
		writer.WriteEndElement ();
	}

	/// <summary>
	/// Calls ResolveQuest(false) on each saved index.
	/// </summary>
	public void LoadResolvedQuests (XmlReader reader, GameQuest[] quests) {
		while (reader.ReadToFollowing ("ResolvedQuest")) {
			reader.Read ();
			// For example, an element holding "2" resolves quests[2].
			quests [int.Parse (reader.Value)].ResolveQuest (false);
		}
		reader.Close ();
	}

	/// <summary>
	/// Writes a flag attribute for each optional part, then the data elements that are always
	/// present, an Effect element that is always present, and then the optional parts in a fixed
	/// order.
	/// </summary>
	public void SaveTile (XmlTextWriter writer, StrataTile tile) {

		TileTreasure hasTreasure = tile.GetComponent<TileTreasure> ();
		bool treasure = hasTreasure != null;

		// A decoration handler in the children is preferred. Without one, any StrataDeco child
		// still marks the tile as decorated.
		StrataDecoHandler deco = tile.GetComponentInChildren<StrataDecoHandler> ();
		bool decos = deco != null;
		if (!decos) {
			decos = tile.GetComponentInChildren<StrataDeco> () != null;
		}

		LightSource light = tile.GetComponentInChildren<LightSource> ();
		bool lightSource = light != null;

		TileHint hint = tile.GetComponent<TileHint> ();
		bool hasHint = hint != null;

		TutorialInvoker tutorialInvoker = tile.GetComponent<TutorialInvoker> ();
		bool hasTutorial = tutorialInvoker != null;
		 
		writer.WriteStartElement ("Tile");
		// Flags are written only when true, which is why LoadStrata treats a missing attribute as
		// false.
		if (treasure) writer.WriteAttributeString ("treasure", "true");
		if (decos) writer.WriteAttributeString ("deco", "true");
		if (lightSource) writer.WriteAttributeString ("light", "true");
		if (hasHint) writer.WriteAttributeString ("hint", "true");
		if (hasTutorial) writer.WriteAttributeString ("tutorial", "true");
		if (tile.Effect != null) writer.WriteAttributeString ("effect", "true");
		if (tile.Trap != null) writer.WriteAttributeString ("trap", "true");

		// A portal's target scene is stored as an attribute. When it is present, LoadTile replaces
		// the tile with the portal prefab.
		StrataPortal portal = tile.GetComponent<StrataPortal>();
		if (portal) {
			writer.WriteAttributeString("TargetScene", portal.targetScene);
		}

		AddDataElement (writer, "Row", tile.Row.ToString ());
		AddDataElement (writer, "Col", tile.Col.ToString ());
		AddDataElement (writer, "TilePower", tile.TilePower.ToString ());
		AddDataElement (writer, "MaxTilePower", tile.MaxTilePower.ToString());
		AddDataElement (writer, "Permanent", tile.Permanent.ToString ());
		// The sprite color is stored as four float components, which LoadTile uses to rebuild the
		// Color.
		AddDataElement (writer, "Red", tile.SpriteRef.color.r.ToString());
		AddDataElement (writer, "Green", tile.SpriteRef.color.g.ToString());
		AddDataElement (writer, "Blue", tile.SpriteRef.color.b.ToString());
		AddDataElement (writer, "Alpha", tile.SpriteRef.color.a.ToString());
        AddDataElement(writer, "SpriteId", tile.SpriteRef.spriteId.ToString());

		// Effect is always written. It has a type attribute only when the tile has an effect, and
		// LoadTile checks both the effect flag and that attribute.
		writer.WriteStartElement ("Effect");
		if (tile.Effect != null) {
			writer.WriteAttributeString ("type", tile.Effect.EffectType.ToString ());

			// Subtype fields follow the type. FallEffect, and any other effect class, writes only
			// the type.
			if (tile.Effect is ChainDamageEffect) {
				ChainDamageEffect eff = (ChainDamageEffect)tile.Effect;
				writer.WriteAttributeString ("defDir", eff.defaultDirection.ToString ());
				writer.WriteAttributeString ("random", eff.randomDefDir.ToString ());
				AddDataElement (writer, "SpriteId", eff.spriteId.ToString());
				AddDataElement (writer, "Damage", eff.damage.ToString ());
			}
			else if (tile.Effect is ShockWaveEffect) {
				ShockWaveEffect eff = (ShockWaveEffect)tile.Effect;
				AddDataElement (writer, "Damage", eff.damage.ToString());
			}
			else if (tile.Effect is SpawnEffect) {
				SpawnEffect eff = (SpawnEffect)tile.Effect;
                AddDataElement(writer, "SpriteId", eff.spriteId.ToString());
                AddDataElement(writer, "Duration", eff.duration.ToString());
			}
			else if (tile.Effect is WeakEffect) {
				WeakEffect eff = (WeakEffect)tile.Effect;
                AddDataElement(writer, "SpriteId", eff.spriteId.ToString());
                AddDataElement(writer, "Duration", eff.duration.ToString());
				AddDataElement (writer, "Spawn", eff.spawn.ToString());
                AddDataElement(writer, "SpawnDuration", eff.spawnDuration.ToString());
			}
		}
		writer.WriteEndElement ();

		// The optional parts follow in the order treasure, decos, light, hint, tutorial, trap,
		// which is the order LoadTile searches for them.
		if (treasure) {
			SaveTreasure (writer, tile);
		}
		if (decos) {
			writer.WriteStartElement ("Decos");
			// When there is no decoration handler, the tile's Decos list is saved instead.
			if (deco != null) {
				foreach (Transform t in deco.Decorations) {
					// Only transforms with a tk2dSprite are saved, because SaveDeco reads that
					// component.
					if (t != null && t.GetComponent<tk2dSprite> () != null) {
						SaveDeco (writer, t);	
					}
				}
			} else {
				foreach (StrataDeco d in tile.Decos) {
					if (d != null && d.GetComponent<tk2dSprite> () != null) {
						SaveDeco (writer, d.transform);
					}
				}
			}
			writer.WriteEndElement ();
		}
		if (lightSource) {
			SaveLightSource (writer, light);
		}
		if (hasHint) {
			SaveHint (writer, hint);
		}
		if (hasTutorial) {
			SaveTutorial (writer, tutorialInvoker);
		}
		if (tile.Trap != null) {
			// TileTrap carries only attributes, written by SaveTileTrap onto this open element.
			writer.WriteStartElement ("TileTrap");
			SaveTileTrap (writer, tile.Trap);
			writer.WriteEndElement ();
		}

		writer.WriteEndElement ();
	}

	/// <summary>
	/// The reader is one Tile's subtree. The flags from the Tile's attributes arrive in ht, because
	/// by this point the reader has moved past that start tag.
	/// </summary>
	public void LoadTile(XmlReader reader, Strata strata, Hashtable ht) {

		bool hasTreasure = (bool) ht ["hasTreasure"];
		bool hasDeco = (bool) ht ["hasDeco"];
		string targetScene = (string) ht ["targetScene"];
		bool hasLight = (bool) ht ["hasLight"];
		bool hasHint = (bool) ht ["hasHint"];
		bool hasTutorial = (bool) ht ["hasTutorial"];
		bool hasEffect = (bool) ht ["hasEffect"];
		bool hasTrap = (bool)ht["hasTrap"];

		// Row and Col are read first, because they decide which tile the rest of the data applies
		// to.
		int row = int.Parse(ReadDataElement(reader, "Row"));
		int col = int.Parse(ReadDataElement(reader, "Col"));

		// A portal tile is replaced with the portal prefab before GetTile, so the fetch below
		// returns the new tile.
		if (!string.IsNullOrEmpty(targetScene)) {
            strata.ReplaceTile(Resources.Load("Prefabs/Tiles/PortalTileNew") as GameObject, row, col, 0, true);
		}

		StrataTile tile = strata.GetTile(row, col);
		// Clears the tile's occupant. The digger and monsters are placed again by LoadDigger and
		// LoadMonster through UpdateCurrentTile.
		tile.SetOccupant(null);
		
		if (!string.IsNullOrEmpty(targetScene)) {
			tile.GetComponent<StrataPortal>().targetScene = targetScene;
		}
		tile.Row = row;
		tile.Col = col;
		tile.TilePower = int.Parse(ReadDataElement(reader, "TilePower"));
		tile.MaxTilePower = int.Parse(ReadDataElement(reader, "MaxTilePower"));
		tile.Permanent = bool.Parse(ReadDataElement(reader, "Permanent"));

		float red = float.Parse(ReadDataElement(reader, "Red"));
		float green = float.Parse(ReadDataElement(reader, "Green"));
		float blue = float.Parse(ReadDataElement(reader, "Blue"));
		float alpha = float.Parse(ReadDataElement(reader, "Alpha"));
		tile.SpriteRef.color = new Color (red, green, blue, alpha);
        // SpriteId is read only for tiles that are not portals. For portals it stays unread, and
        // the next forward search skips it.
        if (string.IsNullOrEmpty(targetScene))
        {
            tile.SpriteRef.SetSprite(int.Parse(ReadDataElement(reader, "SpriteId")));
        }

        if (hasEffect) {
			reader.ReadToFollowing ("Effect");
			if (reader.GetAttribute("type") != null) {
				// Removing base effect beforehand, so that it is not
				// replaced by another copy.
				TileEffect baseEffect = tile.GetComponent<TileEffect>();
				if (baseEffect != null) {
					Object.Destroy(baseEffect);
				}
				// The reader is on the Effect start tag, so ParseTileEffect can read its
				// attributes and then its child elements.
				ParseTileEffect(reader, tile);
			}
		}
		// Optional parts are searched for in the order SaveTile wrote them, because each
		// ReadToFollowing only moves forward.
		if (hasTreasure) {
			reader.ReadToFollowing ("Treasure");
			LoadTreasure (reader.ReadSubtree (), tile);
		}
		if (hasDeco) {
			reader.ReadToFollowing ("Decos");
			LoadDeco (reader.ReadSubtree (), tile);
		}
		if (hasLight) {
			reader.ReadToFollowing ("LightSource");
			LoadLightSource (reader.ReadSubtree (), tile);
		}
		if (hasHint) {
			reader.ReadToFollowing ("TileHint");
			LoadHint (reader.ReadSubtree (), tile);
		}
		if (hasTutorial) {
			reader.ReadToFollowing ("Tutorial");
			LoadTutorial (reader.ReadSubtree (), tile);
		}
		if (hasTrap) {
			reader.ReadToFollowing ("TileTrap");
			// LoadTileTrap gets the reader itself, sitting on the TileTrap element, because it
			// reads only attributes.
			LoadTileTrap (reader, tile);
		}

		// Runs after all parts are restored, so it can remove decorations, lights and hints that
		// were just rebuilt.
		CheckDecorations (tile);

		// Closing this Tile subtree moves LoadStrata's reader past this Tile element.
		reader.Close ();
	}

	/// <summary>
	/// On a tile with power 0, a destructible child light is destroyed and the decorations and hint
	/// are removed. Tiles with any other power are left as they are.
	/// </summary>
	public void CheckDecorations(StrataTile tile) {
		if (tile.TilePower == 0) {
			if (tile.ChildLight && tile.ChildLight.destructible) {
				tile.ChildLight.DestroyLight();
			}

			tile.RemoveDecorations();

			tile.DestroyHint();
		}
	}

	/// <summary>
	/// Adds a new effect component for the saved type and stores it as tile.Effect. A type not in
	/// the switch adds nothing.
	/// </summary>
	public void ParseTileEffect (XmlReader reader, StrataTile tile) {
		TileEffectType type = (TileEffectType) System.Enum.Parse (typeof(TileEffectType), reader.GetAttribute ("type"));
		switch (type) {
		case TileEffectType.CHAIN_DAMAGE:
			ChainDamageEffect chainEffect = tile.gameObject.AddComponent<ChainDamageEffect>();
			chainEffect.defaultDirection = (TileDirection) System.Enum.Parse (typeof(TileDirection), reader.GetAttribute ("defDir"));
			chainEffect.randomDefDir = bool.Parse(reader.GetAttribute ("random"));
			chainEffect.spriteId = int.Parse(ReadDataElement (reader, "SpriteId"));
			chainEffect.damage = int.Parse(ReadDataElement (reader, "Damage"));
			tile.Effect = chainEffect;
			break;
		case TileEffectType.SHOCKWAVE:
			ShockWaveEffect shockEffect = tile.gameObject.AddComponent<ShockWaveEffect>();
			shockEffect.damage = int.Parse (ReadDataElement (reader, "Damage"));
			tile.Effect = shockEffect;
			break;
		case TileEffectType.FALL:
			tile.Effect = tile.gameObject.AddComponent<FallEffect>();
			break;
		case TileEffectType.SPAWN:
			SpawnEffect spawnEffect = tile.gameObject.AddComponent<SpawnEffect>();
			spawnEffect.spriteId = int.Parse(ReadDataElement (reader, "SpriteId"));
			spawnEffect.duration = float.Parse (ReadDataElement (reader, "Duration"));
			tile.Effect = spawnEffect;
			break;
		case TileEffectType.WEAK:
			WeakEffect weakEffect = tile.gameObject.AddComponent<WeakEffect>();
			weakEffect.spriteId = int.Parse(ReadDataElement (reader, "SpriteId"));
			weakEffect.duration = float.Parse (ReadDataElement (reader, "Duration"));
			weakEffect.spawn = bool.Parse (ReadDataElement(reader, "Spawn"));
			weakEffect.spawnDuration = float.Parse(ReadDataElement(reader, "SpawnDuration"));
			tile.Effect = weakEffect;
			break;
		}
	}

	/// <summary>
	/// Stores the two deduct values and the light power as floats.
	/// </summary>
	public void SaveLightSource(XmlTextWriter writer, LightSource light) {
		writer.WriteStartElement ("LightSource");
		AddDataElement (writer, "EmptyDeduct", light.emptyLightDeduct.ToString ());
		AddDataElement (writer, "FilledDeduct", light.filledLightDeduct.ToString ());
		AddDataElement (writer, "LightPower", light.LightPower.ToString ());
		writer.WriteEndElement ();
	}

	/// <summary>
	/// Creates a light from the prefab in GameManager's Handlers group, parents it to the tile,
	/// restores its values and sizes it with the current strata's Darkness.
	/// </summary>
	public void LoadLightSource(XmlReader reader, StrataTile tile) {
		GameObject prefab = Resources.Load (Constants.LIGHT_PREFAB) as GameObject;
		GameObject lightObj = Singleton<GameManager>.Instance.InstantiatePrefab("Handlers", prefab, tile.GetWorldPos(), Quaternion.identity);
		LightSource lightSource = lightObj.GetComponent<LightSource> ();
		lightSource.transform.parent = tile.transform;
		lightSource.ParentTile = tile;
		lightSource.emptyLightDeduct = float.Parse (ReadDataElement (reader, "EmptyDeduct"));
		lightSource.filledLightDeduct = float.Parse (ReadDataElement (reader, "FilledDeduct"));
		lightSource.LightPower = float.Parse (ReadDataElement (reader, "LightPower"));
		lightSource.UpdateLightSize (lightSource.LightPower, Singleton<GameManager>.Instance.CurrentStrata.Darkness);
		// SaveManager is not a MonoBehaviour, so the light propagation coroutine is started
		// through StaticCoroutine.
		StaticCoroutine.DoCoroutine (LightPropagator.PropagateLight (lightSource, lightSource.ParentTile));

		reader.Close ();
	}

	/// <summary>
	/// Stores one tile's tutorial trigger: its sprite name, its one-time and invoked flags, and the
	/// camera offset split into x, y and z.
	/// </summary>
	public void SaveTutorial(XmlTextWriter writer, TutorialInvoker tutorial) {
		writer.WriteStartElement ("Tutorial");
		AddDataElement (writer, "Sprite", tutorial.spriteName);
		AddDataElement (writer, "OneTime", tutorial.oneTime.ToString ());
		AddDataElement (writer, "Invoked", tutorial.invoked.ToString ());
		AddDataElement (writer, "CamOffsetX", tutorial.camOffset.x.ToString ());
		AddDataElement (writer, "CamOffsetY", tutorial.camOffset.y.ToString ());
		AddDataElement (writer, "CamOffsetZ", tutorial.camOffset.z.ToString ());
		writer.WriteEndElement ();
	}

	/// <summary>
	/// Reuses the tile's TutorialInvoker if it has one, otherwise adds a new one, then overwrites
	/// its fields.
	/// </summary>
	public void LoadTutorial(XmlReader reader, StrataTile tile) {
		TutorialInvoker ti = tile.gameObject.GetComponent<TutorialInvoker>();
		if (ti == null) {
			ti = tile.gameObject.AddComponent<TutorialInvoker> ();
		}

		ti.spriteName = ReadDataElement (reader, "Sprite");
		ti.oneTime = bool.Parse (ReadDataElement (reader, "OneTime"));
		ti.invoked = bool.Parse (ReadDataElement (reader, "Invoked"));
		float camOffsetX = float.Parse (ReadDataElement (reader, "CamOffsetX"));
		float camOffsetY = float.Parse (ReadDataElement (reader, "CamOffsetY"));
		float camOffsetZ = float.Parse (ReadDataElement (reader, "CamOffsetZ"));		
		ti.camOffset = new Vector3 (camOffsetX, camOffsetY, camOffsetZ);

		reader.Close ();
	}

	/// <summary>
	/// Adds attributes to the TileTrap element that is already open. The type string picks the
	/// branch in LoadTileTrap, and other trap classes get only trapName.
	/// </summary>
	public void SaveTileTrap(XmlTextWriter writer, TrapCommand trap) {
		writer.WriteAttributeString ("trapName", trap.trapName);
		if (trap is SpikeCommand) {
			SpikeCommand spike = (SpikeCommand) trap;
			writer.WriteAttributeString ("type", "Spike");
			writer.WriteAttributeString ("damage", spike.damage.ToString ());
			writer.WriteAttributeString ("life", spike.life.ToString ());
		} else if (trap is BombCommand) {
			BombCommand bomb = (BombCommand) trap;
			writer.WriteAttributeString ("type", "Bomb");
			writer.WriteAttributeString ("range", bomb.range.ToString ());
			writer.WriteAttributeString ("damage", bomb.damage.ToString ());
		} else if (trap is TimeBombCommand) {
			TimeBombCommand tBomb = (TimeBombCommand) trap;
			writer.WriteAttributeString("type", "TimeBomb");
			writer.WriteAttributeString ("damage", tBomb.damage.ToString ());
		} else if (trap is CaveInCommand) {
			CaveInCommand caveIn = (CaveInCommand) trap;
			writer.WriteAttributeString("type", "CaveIn");
			writer.WriteAttributeString("prefab", caveIn.prefab);
		}
	}

	/// <summary>
	/// InstantiateTrap is always called. When the type matches no branch, the object it created is
	/// left without a deploy call.
	/// </summary>
	public void LoadTileTrap(XmlReader reader, StrataTile tile) {
		string name = reader.GetAttribute ("trapName");
		string type = reader.GetAttribute ("type");
		GameObject trap = TrapDeployer.InstantiateTrap (tile, name);
		if (type == "Spike") {
			int dmg = int.Parse (reader.GetAttribute ("damage"));
			int life = int.Parse (reader.GetAttribute ("life"));
			TrapDeployer.DeploySpike (tile, name, trap, dmg, life);
		} else if (type == "Bomb") {
			int range = int.Parse (reader.GetAttribute ("range"));
			int dmg = int.Parse (reader.GetAttribute ("damage"));
			TrapDeployer.DeployBomb (tile, name, trap, range, dmg);
		} else if (type == "TimeBomb") {
			int dmg = int.Parse (reader.GetAttribute ("damage"));
			TrapDeployer.DeployTimeBomb (tile, name, trap, dmg);
		} else if (type == "CaveIn") {
			string prefab = reader.GetAttribute("prefab");
			TrapDeployer.DeployCaveIn(tile, name, trap, prefab);
		}
	}

	/// <summary>
	/// Only a SparkleHint writes content. Any other hint class produces an empty TileHint element.
	/// </summary>
	public void SaveHint(XmlTextWriter writer, TileHint hint) {
		writer.WriteStartElement ("TileHint");
		if (hint is SparkleHint) {
			AddDataElement (writer, "Type", TileHintType.SPARKLE.ToString ());
			SparkleHint sh = (SparkleHint) hint;
			foreach (string anim in sh.anims) {
				AddDataElement (writer, "HintAnim", anim);
			}
			AddDataElement (writer, "MinScale", sh.minScale.ToString ());
			AddDataElement (writer, "MaxScale", sh.maxScale.ToString ());
		}
		writer.WriteEndElement ();
	}

	/// <summary>
	/// Only the SPARKLE type is restored. Its animations are rebuilt from scratch on the existing
	/// or a new SparkleHint.
	/// </summary>
	public void LoadHint(XmlReader reader, StrataTile tile) {
		TileHintType hintType = (TileHintType) System.Enum.Parse (typeof(TileHintType), ReadDataElement (reader, "Type"));
		if (hintType == TileHintType.SPARKLE) {
			SparkleHint sh = tile.GetComponent<SparkleHint> ();
			if (sh == null)
				sh = tile.gameObject.AddComponent <SparkleHint> ();
			sh.anims = new List<string> ();
			// Reads the HintAnim entries up to MinScale, which follows them.
			while (reader.Read () && reader.Name != "MinScale") {
				if (reader.NodeType == XmlNodeType.Element && reader.Name == "HintAnim") {
					reader.Read ();
					sh.anims.Add (reader.Value);
				}
			}
			// The loop stops on the MinScale start tag, and this Read steps onto its text node.
			reader.Read ();
			sh.minScale = float.Parse(reader.Value);
			sh.maxScale = float.Parse (ReadDataElement (reader, "MaxScale"));
			// Once the animations and scales are set, the tile updates its hint information.
			tile.UpdateHintInfo ();
		}
		reader.Close ();
	}

	/// <summary>
	/// Saves the world position, then the sprite collection name and sprite id, or a blank name and
	/// -1 when the sprite has no collection.
	/// </summary>
	public void SaveDeco(XmlTextWriter writer, Transform deco) {
		tk2dSprite sp = deco.GetComponent<tk2dSprite> ();
		StrataDeco sd = deco.GetComponent<StrataDeco> ();

		writer.WriteStartElement ("Deco");
		AddDataElement (writer, "X", deco.position.x.ToString ());
		AddDataElement (writer, "Y", deco.position.y.ToString ());
		AddDataElement (writer, "Z", deco.position.z.ToString ());
		if (sp.Collection != null) {
			AddDataElement (writer, "Collection", sp.Collection.name);
			AddDataElement (writer, "Sprite", sp.spriteId.ToString ());
		} else {
			// When the loader looks up this placeholder name, it sets a sprite only if collection
			// data is actually found.
			AddDataElement (writer, "Collection", " ");
			AddDataElement (writer, "Sprite", (-1).ToString());
		}
		AddDataElement (writer, "Destructible", sd.destructible.ToString ());
		AddDataElement (writer, "AdaptGradient", sd.adaptGradient.ToString ());
		AddDataElement (writer, "Destroyed", sd.destroyed.ToString ());

		writer.WriteEndElement ();
	}

	public void LoadDeco(XmlReader reader, StrataTile tile) {
		// The saved decorations stand in for those the tile was built with.
		Transform builtDeco = tile.transform.Find (Constants.DECO_PARENT_NAME);
		if (builtDeco != null) {
			// DestroyImmediate removes the decorations the tile was built with right away, before
			// the new holder is added and RefreshDeco runs.
			Object.DestroyImmediate (builtDeco.gameObject);
		}
		GameObject decoHolder = new GameObject ();
		decoHolder.name = "Deco";
		decoHolder.transform.parent = tile.transform;

		StrataDecoHandler sdh = decoHolder.AddComponent<StrataDecoHandler> ();

		while (reader.ReadToFollowing ("Deco")) {
			float x = float.Parse (ReadDataElement (reader, "X"));
			float y = float.Parse (ReadDataElement (reader, "Y"));
			float z = float.Parse (ReadDataElement (reader, "Z"));
			string collection = ReadDataElement (reader, "Collection");
			int sprite = int.Parse (ReadDataElement (reader, "Sprite"));
			bool destructible = bool.Parse (ReadDataElement (reader, "Destructible"));
			bool adaptGradient = bool.Parse (ReadDataElement (reader, "AdaptGradient"));
			bool destroyed = bool.Parse (ReadDataElement (reader, "Destroyed"));

			GameObject d = new GameObject ();
			d.name = "Decoration";
			
			d.transform.position = new Vector3 (x, y, z);
			d.transform.parent = decoHolder.transform;
			// Each decoration is registered with the new handler and its flags before its sprite
			// is set.
			sdh.AddDecoration (d.transform, destructible, adaptGradient, destroyed);

			tk2dSprite sp = d.AddComponent<tk2dSprite>();
			// The resource path repeats the collection name. For example, "Rocks" gives
			// "SpriteCollectionData/Rocks Data/Rocks".
			tk2dSpriteCollectionData sd = (tk2dSpriteCollectionData) Resources.Load ("SpriteCollectionData/" + collection + " Data/" + collection, typeof(tk2dSpriteCollectionData));
			if (sd != null) {
				sp.SetSprite (sd, sprite);
			}
		}
		tile.RefreshDeco ();
		reader.Close ();
	}

	/// <summary>
	/// Stores the finite flag, the command name, and one Param element per parameter.
	/// </summary>
	public void SaveTreasure(XmlTextWriter writer, StrataTile tile) {
		TileTreasure treasure = tile.GetComponent<TileTreasure>();
		writer.WriteStartElement ("Treasure");
		AddDataElement (writer, "Finite", treasure.finite.ToString());
		AddDataElement(writer, "Command", treasure.CommandName);
		foreach (string param in treasure.ParamList) {
			AddDataElement (writer, "Param", param);
		}
		writer.WriteEndElement ();
	}

	/// <summary>
	/// Builds a list that starts with the command name, followed by each saved Param, and passes it
	/// to SetParams.
	/// </summary>
	public void LoadTreasure(XmlReader reader, StrataTile tile) {
		TileTreasure treasure = tile.GetComponent<TileTreasure>();
		if (treasure == null)
			treasure = tile.gameObject.AddComponent<TileTreasure>();
		treasure.finite = bool.Parse(ReadDataElement (reader, "Finite"));
		treasure.CommandName = ReadDataElement (reader, "Command");
		ArrayList list = new ArrayList ();
		list.Add (treasure.CommandName);
		// The reader is the Treasure subtree, so the Param search ends at the end of this
		// treasure.
		while (reader.ReadToFollowing("Param")) {
			reader.Read ();
			list.Add (reader.Value);
		}
		treasure.SetParams(list);
		
		reader.Close ();
	}

	/// <summary>
	/// Saves the quest list for each scene. It uses the same format as rewards, without the Save
	/// attribute.
	/// </summary>
	public void SaveQuestsProgress(XmlTextWriter writer) {
		writer.WriteStartElement ("QuestProgress");
		foreach(KeyValuePair<string, List<QuestData>> kv in Singleton<GameManager>.Instance.QuestsProgress) {
			writer.WriteStartElement ("Progress");
			writer.WriteAttributeString ("Scene", kv.Key);
			foreach (QuestData data in kv.Value) {
				writer.WriteStartElement ("QuestData");
				writer.WriteAttributeString ("StrataScene", data.strataScene);
				writer.WriteAttributeString ("Index", data.index.ToString ());
				writer.WriteAttributeString ("Type", data.type.ToString());
				writer.WriteAttributeString ("Message", data.message);
				writer.WriteAttributeString ("IconSprite", data.iconSprite);
				writer.WriteAttributeString ("ProgressString", data.progress);
				writer.WriteAttributeString ("ProgressMessage", data.progressMessage);
				writer.WriteAttributeString ("Resolved", data.resolved.ToString ());
				writer.WriteAttributeString ("Num", data.rewards.Count.ToString());
				foreach (TreasureCommand command in data.rewards) {
					writer.WriteStartElement ("Command");
					writer.WriteAttributeString ("Name", command.commandName);
					writer.WriteAttributeString ("Num", command.parameters.Length.ToString ());
					foreach (string param in command.parameters) {
						writer.WriteStartElement ("Param");
						writer.WriteAttributeString ("Name", param);
						writer.WriteEndElement ();
					}
					writer.WriteEndElement ();
				}
				writer.WriteEndElement ();
			}
			writer.WriteEndElement();
		}
		writer.WriteEndElement ();
	}

	/// <summary>
	/// Builds a new dictionary from the QuestProgress section and only then replaces GameManager's
	/// QuestsProgress with it.
	/// </summary>
	public void LoadQuestsProgress() {
		if (!HasSaveData() || !Constants.SAVE_ENABLED) return;

		// Load file as reader
		XmlReaderSettings settings = new XmlReaderSettings ();
		settings.IgnoreWhitespace = true;

        string path = Application.persistentDataPath + "/" + ((GetSceneName() == "TitleScreen" || GetSceneName() == "OpeningScene") ? "player_title.xml" : "player.xml");
        using (XmlReader reader = XmlReader.Create(path, settings)) {
			
			Dictionary<string, List<QuestData>> progress = new Dictionary<string, List<QuestData>>();

			reader.ReadToFollowing ("QuestProgress");

			XmlReader subReader = reader.ReadSubtree ();

			while (subReader.ReadToFollowing ("Progress"))
			{
				string sceneName = subReader.GetAttribute ("Scene");
				List<QuestData> list = new List<QuestData>();
				// A subtree per Progress element keeps each scene's QuestData and Command searches
				// inside that scene.
				XmlReader progressReader = subReader.ReadSubtree();

				while (progressReader.ReadToFollowing("QuestData")) {
					QuestData data = new QuestData();
					data.strataScene = progressReader.GetAttribute("StrataScene");
					data.index = int.Parse (progressReader.GetAttribute ("Index"));
					data.type = (QuestType) System.Enum.Parse (typeof(QuestType), progressReader.GetAttribute ("Type"));
					data.message = progressReader.GetAttribute ("Message");
					data.iconSprite = progressReader.GetAttribute ("IconSprite");
					data.progress = progressReader.GetAttribute ("ProgressString");
					data.progressMessage = progressReader.GetAttribute ("ProgressMessage");
					data.resolved = bool.Parse(progressReader.GetAttribute ("Resolved"));
					int rewardNum = int.Parse (progressReader.GetAttribute ("Num"));

					data.rewards = new List<TreasureCommand>();
					for (int i = 0; i < rewardNum; ++i)
					{
						progressReader.ReadToFollowing("Command");
						string commandName = progressReader.GetAttribute("Name");
						int paramNum = int.Parse(progressReader.GetAttribute("Num"));

						string[] parameters = new string[paramNum];
						for (int j = 0; j < paramNum; ++j)
						{
							progressReader.ReadToFollowing("Param");
							parameters[j] = progressReader.GetAttribute("Name");	
						}

						var cmd = TreasureCommandResolver.GetCommand(commandName, parameters);
						data.rewards.Add(cmd);
					}
					list.Add(data);
				}

				progressReader.Close();
				// Dictionary.Add throws on a repeated scene name. The saved keys came from a
				// dictionary, so each appears once.
				progress.Add(sceneName, list);
			}
			subReader.Close();
			reader.Close ();
			// The replacement happens only after the whole section has been parsed, so a parse
			// exception leaves the old progress in place.
			Singleton<GameManager>.Instance.QuestsProgress = progress;
		}
	}

	/// <summary>
	/// Writes a key element holding the value as text. WriteString escapes markup characters such
	/// as &lt; and &amp;.
	/// </summary>
	public void AddDataElement (XmlTextWriter writer, string key, string value) {
		writer.WriteStartElement (key);
		writer.WriteString (value);
		writer.WriteEndElement ();
	}

	/// <summary>
	/// Searches forward for the key, steps onto its text node and returns its Value. For example,
	/// at &lt;Hp&gt;12&lt;/Hp&gt; it returns "12". It never moves back, so callers must read keys
	/// in write order.
	/// </summary>
	public string ReadDataElement (XmlReader reader, string key) {
		reader.ReadToFollowing(key);
		reader.Read ();
		return reader.Value;
	}

	/**********************************
	 * Other methods of data management
	 **********************************/

	public void ClearSaveData () {
		// delete save file
		if (HasSaveData ()){
            // Deletes the file that the current scene's file choice points to.
            string path = Application.persistentDataPath + "/" + ((GetSceneName() == "TitleScreen" || GetSceneName() == "OpeningScene") ? "player_title.xml" : "player.xml");
            File.Delete (path);
		}
	}

	/// <summary>
	/// Deletes the backup file player.tempxml. It runs only when a save file exists.
	/// </summary>
	public void ClearTempData () {
		// delete temp save file
		if (HasSaveData ()){
			File.Delete (Application.persistentDataPath + "/" + "player.tempxml");
		}
	}
	
	/// <summary>
	/// Copies the current save to player.tempxml, deleting an older backup first, because File.Copy
	/// will not overwrite.
	/// </summary>
	public void BackUpSaveData () {
		// copy save file to temp file.
		if (HasSaveData ()){
            string path = Application.persistentDataPath + "/" + ((GetSceneName() == "TitleScreen" || GetSceneName() == "OpeningScene") ? "player_title.xml" : "player.xml");
            string tempPath = Application.persistentDataPath + "/" + "player.tempxml";
			if (File.Exists (tempPath)) {
				File.Delete (tempPath);
			}
			File.Copy (path, tempPath);
		}
	}

	/// <summary>
	/// Copies the backup over the save without overwriting, so it works only when the save file is
	/// absent at that moment, for example after ClearSaveData.
	/// </summary>
	public void LoadTempData () {
		// copy temp file to save file.
		if (HasTempData ()){
			string tempPath = Application.persistentDataPath + "/" + "player.tempxml";
            string savePath = Application.persistentDataPath + "/" + ((GetSceneName() == "TitleScreen" || GetSceneName() == "OpeningScene") ? "player_title.xml" : "player.xml");
            File.Copy (tempPath, savePath);
		}
	}
	
	/// <summary>
	/// The result depends on the scene: the title and opening scenes check player_title.xml, and
	/// other scenes check player.xml.
	/// </summary>
	public bool HasSaveData () {
		// Check for save file existance
        string path = Application.persistentDataPath + "/" + ((GetSceneName() == "TitleScreen" || GetSceneName() == "OpeningScene") ? "player_title.xml" : "player.xml");
        return File.Exists (path);
    }
	
	public bool HasTempData () {
		return File.Exists (Application.persistentDataPath + "/" + "player.tempxml");
	}

	/// <summary>
	/// Compares the Scene attribute of the saved Strata element with the loaded level name.
	/// </summary>
	public bool SameScene () {
		// Checks if save data is for current scene.
		if (!HasSaveData () || !Constants.SAVE_ENABLED){
			return false;
		}
		
		// Load file as reader
		XmlReaderSettings settings = new XmlReaderSettings ();
		settings.IgnoreWhitespace = true;

        string path = Application.persistentDataPath + "/" + ((GetSceneName() == "TitleScreen" || GetSceneName() == "OpeningScene") ? "player_title.xml" : "player.xml");

        using (XmlReader reader = XmlReader.Create(path, settings))
        {

            reader.ReadToFollowing("Strata");

            string sceneName = Application.loadedLevelName;
            string strataName = reader.GetAttribute("Scene");
            // Without a Strata element the attribute is null, so the result is false.
            bool result = (strataName == sceneName);

            reader.Close();

            return result;
        }
	}

	/// <summary>
	/// Reads the saved scene name, clears GameManager's initialized mark and loads that scene.
	/// </summary>
	public void LoadSavedScene () {
		if (!HasSaveData () || !Constants.SAVE_ENABLED){
			return;
		}
		
		// Load file as reader
		XmlReaderSettings settings = new XmlReaderSettings ();
		settings.IgnoreWhitespace = true;

        string path = Application.persistentDataPath + "/" + ((GetSceneName() == "TitleScreen" || GetSceneName() == "OpeningScene") ? "player_title.xml" : "player.xml");

        using (XmlReader reader = XmlReader.Create(path, settings))
        {

            reader.ReadToFollowing("Strata");

            string sceneName = reader.GetAttribute("Scene");
            // The file is closed before the level load starts.
            reader.Close();

            Singleton<GameManager>.Instance.UnmarkAsInitialized();
            Application.LoadLevel(sceneName);
        }
	}

	/// <summary>
	/// Uses the current strata's scene name when there is one, otherwise the loaded level's name.
	/// Every file-path choice above depends on this.
	/// </summary>
	public string GetSceneName() {
		if (Singleton<GameManager>.Instance.CurrentStrata == null) {
			return Application.loadedLevelName;
		} else {
			return Singleton<GameManager>.Instance.CurrentStrata.SceneName;
		}
	}

}
