/*
 * Runs the game's tutorial. It keeps one done flag per TutorialType, places marker icons on fixed
 * tiles chosen by the loaded scene name, and shows a step when Activate is called. Activate skips
 * any step already marked done, clears the previous step's arrows through Deactivate, records the
 * new step and dispatches to a private step method. Each step method shows a localized prompt on
 * the strata or meta HUD and usually adds bouncing arrows, either over a tile or attached to a HUD
 * button. MarkAsDone sets the flag and removes that type's icon. Arrows and icons come from the
 * "Markers" pool and are returned to it.
 */
using UnityEngine;
using System.Collections.Generic;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using PathologicalGames;
using System.Text;

public class TutorialHandler
{
    /// <summary>
    /// Every arrow created since the last Deactivate, both tile arrows and HUD arrows, so that one
    /// call can remove them all.
    /// </summary>
    private List<GameObject> arrows;

    /// <summary>
    /// Done flags keyed by TutorialType; the constructor fills every key, so lookups here go
    /// straight to the indexer.
    /// </summary>
    public Dictionary<TutorialType, bool> markers;
    /// <summary>
    /// At most one live marker icon per type. AddMarkerIcon adds to it, and MarkAsDone despawns the
    /// icon and removes the entry.
    /// </summary>
    public Dictionary<TutorialType, GameObject> iconMap;
    /// <summary>
    /// The step shown most recently, or NONE after Deactivate. Activate sets it before the step
    /// method runs.
    /// </summary>
    public TutorialType currentStep;

    public TutorialHandler()
    {
        arrows = new List<GameObject> ();
        iconMap = new Dictionary<TutorialType, GameObject>();
        currentStep = TutorialType.NONE;
        markers = new Dictionary<TutorialType, bool> ();

        // Adds one key per enum name, made by casting the indices 0 to count-1 to TutorialType.
        // NONE is counted too, and every flag starts false. Activate, MarkAsDone and IsDone index
        // this dictionary directly, so they depend on each type having a key here.
        for (int i = 0; i < System.Enum.GetNames (typeof(TutorialType)).Length; i++) {
            markers.Add ((TutorialType)i, false);
        }
    }

    /// <summary>
    /// Rebuilds the icon set for the scene that is now loaded. Call it after CurrentStrata is set,
    /// because the tiles come from it.
    /// </summary>
    public void InitIcons() {
        // Emptying the map first means AddMarkerIcon's duplicate check only applies within this
        // call. Earlier icon objects are not despawned here.
        iconMap.Clear();
        Strata strata = GameManager.Instance.CurrentStrata;
        
        // Scene names pick hard-coded tiles given as (row, col). Icons are placed even for types
        // already marked done. A scene not listed here gets no icons.
        if(Application.loadedLevelName == "TitleScreen") {
            AddMarkerIcon(strata.GetTile(13, 6), TutorialType.TRAP_POS);
            AddMarkerIcon(strata.GetTile(13, 4), TutorialType.DYNAMITE);
            AddMarkerIcon(strata.GetTile(17, 4), TutorialType.MINERAL1);
            AddMarkerIcon(strata.GetTile(17, 6), TutorialType.AMULET);
        } 
        else if (Application.loadedLevelName == "MetaLevel1") {
            AddMarkerIcon(strata.GetTile(0, 21), TutorialType.FORGE1);
            AddMarkerIcon(strata.GetTile(1, 16), TutorialType.UPGRADE);
        }
        else if (Application.loadedLevelName == "ModLevel1") {
            AddMarkerIcon(strata.GetTile(0,3), TutorialType.MONSTER);
            AddMarkerIcon(strata.GetTile(5,3), TutorialType.MINERALS);
        }
        else if (Application.loadedLevelName == "ModLevel2") {
            AddMarkerIcon(strata.GetTile(0, 6), TutorialType.DYNAMITE_KILL);
            AddMarkerIcon(strata.GetTile(4, 6), TutorialType.ENERGY_PACK);
        }
        else if (Application.loadedLevelName == "ModLevel3") {
            AddMarkerIcon(strata.GetTile(3, 7), TutorialType.BOOTS);
            AddMarkerIcon(strata.GetTile(8, 4), TutorialType.PORTAL_MINERAL);
        }
        else if (Application.loadedLevelName == "ModLevel4") {
            AddMarkerIcon(strata.GetTile(7, 5), TutorialType.RIGHT_PATH);
        }
        else if (Application.loadedLevelName == "ModLevel5") {
            AddMarkerIcon(strata.GetTile(1, 4), TutorialType.CHAIN_DAMAGE);
            AddMarkerIcon(strata.GetTile(7, 4), TutorialType.STAR_ORE);
        }
        else if (Application.loadedLevelName == "ModLevel6") {
            AddMarkerIcon(strata.GetTile(4, 2), TutorialType.SPAWN_TILE);
            AddMarkerIcon(strata.GetTile(15, 5), TutorialType.DRILL_UP);
        }
        else if (Application.loadedLevelName == "ModLevel7") {
            AddMarkerIcon(strata.GetTile(5, 10), TutorialType.HIGH_STAR_ORE);
        }
        else if (Application.loadedLevelName == "ModLevel8") {
            AddMarkerIcon(strata.GetTile(2, 9), TutorialType.TRICKY_LAYOUT);
        }
        else if (Application.loadedLevelName == "ModLevel9") {
            AddMarkerIcon(strata.GetTile(7, 15), TutorialType.MORE_AMULET);
        }
        else if (Application.loadedLevelName == "ModLevel10") {
            AddMarkerIcon(strata.GetTile(5, 13), TutorialType.JUMP_UP);
        }
        else if (Application.loadedLevelName == "EgyptLevel1") {
            AddMarkerIcon(strata.GetTile(0, 4), TutorialType.OSIRIUM);
        }
        else if (Application.loadedLevelName == "EgyptLevel2") {
            AddMarkerIcon(strata.GetTile(2, 8), TutorialType.STONE);
        }
        else if (Application.loadedLevelName == "EgyptLevel3") {
            AddMarkerIcon(strata.GetTile(5, 5), TutorialType.SHOCKWAVE);
        }
        else if (Application.loadedLevelName == "EgyptLevel4") {
            AddMarkerIcon(strata.GetTile(4, 3), TutorialType.BAD_MOVE);
        }
        else if (Application.loadedLevelName == "EgyptLevel5") {
            AddMarkerIcon(strata.GetTile(11, 7), TutorialType.LIFE_CHOICES);
        }
        else if (Application.loadedLevelName == "EgyptLevel6") {
            AddMarkerIcon(strata.GetTile(0, 10), TutorialType.HIGH_PORTAL);
        }
        else if (Application.loadedLevelName == "EgyptLevel8") {
            AddMarkerIcon(strata.GetTile(2, 5), TutorialType.TRICKS);
        }
        else if (Application.loadedLevelName == "EgyptLevel9") {
            AddMarkerIcon(strata.GetTile(4, 11), TutorialType.MUMMIES);
        }
        else if (Application.loadedLevelName == "EgyptLevel10") {
            AddMarkerIcon(strata.GetTile(5, 11), TutorialType.LOW_AMULETS);
        }
        else if (Application.loadedLevelName == "AtlanLevel1") {
            AddMarkerIcon(strata.GetTile(4, 2), TutorialType.BOULDER);
        }
        else if (Application.loadedLevelName == "AtlanLevel3") {
            AddMarkerIcon(strata.GetTile(3, 12), TutorialType.ANOTHER_BOULDER);
        }
        else if (Application.loadedLevelName == "AtlanLevel4") {
            AddMarkerIcon(strata.GetTile(14, 8), TutorialType.WEAK_TILE);
        }
        else if (Application.loadedLevelName == "AtlanLevel6") {
            AddMarkerIcon(strata.GetTile(14, 6), TutorialType.WAY_UP);
        }
        else if (Application.loadedLevelName == "AtlanLevel9") {
            AddMarkerIcon(strata.GetTile(4, 11), TutorialType.CLOSE_AMULET);
        }
        else if (Application.loadedLevelName == "AtlanLevel10") {
            // This scene is the only one that places three icons.
            AddMarkerIcon(strata.GetTile(13, 14), TutorialType.LAST_AMULETS);
            AddMarkerIcon(strata.GetTile(4, 18), TutorialType.MOLEGRA);
            AddMarkerIcon(strata.GetTile(26, 11), TutorialType.BOTTOM_AMULET);
        }
    }

    /// <summary>
    /// Resets every flag to false without removing any keys. Icons and arrows already shown are
    /// left untouched.
    /// </summary>
    public void ClearMarkers() {
        // The keys are copied first because setting values while enumerating the dictionary's own
        // Keys collection invalidates that enumerator.
        List<TutorialType> markerTypes = new List<TutorialType>(markers.Keys);
        foreach (TutorialType type in markerTypes) {
            markers[type] = false;
        }
    }

    /// <summary>
    /// Shows one step. A step already marked done is ignored, so calling this again after
    /// MarkAsDone does nothing.
    /// </summary>
    public void Activate(TutorialType type) {
        if (markers [type])
            return;

        // Removes the previous step's arrows before the new step adds its own, and resets
        // currentStep to NONE.
        Deactivate ();

        // Set even for types that have no case below, such as NONE, which then show nothing.
        currentStep = type;

        switch (type) {
            case TutorialType.TRAP_POS:
                TrapPosStep ();
                break;
            case TutorialType.DYNAMITE_BUTTON:
                DynamiteButtonStep ();
                break;
            case TutorialType.DYNAMITE_RUN:
                DynamiteRunStep ();
                break;
            case TutorialType.DYNAMITE:
                DynamiteStep ();
                break;
            case TutorialType.MINERAL1:
                Mineral1Step ();
                break;
            case TutorialType.MINERAL2:
                Mineral2Step ();
                break;
            case TutorialType.AMULET:
                AmuletStep ();
                break;
            case TutorialType.PORTAL:
                PortalStep ();
                break;
            case TutorialType.FORGE1:
                Forge1Step ();
                break;
            case TutorialType.FORGE2:
                Forge2Step ();
                break;
            case TutorialType.UPGRADE:
                UpgradeStep ();
                break;
            case TutorialType.RETURN_HEAD:
                ReturnHeadStep ();
                break;
            case TutorialType.GATHER:
                GatherStep ();
                break;
            case TutorialType.MONSTER:
                MonsterStep ();
                break;
            case TutorialType.MINERALS:
                MineralsStep ();
                break;
            case TutorialType.DYNAMITE_KILL:
                DynamiteKillStep ();
                break;
            case TutorialType.ENERGY_PACK:
                EnergyPackStep ();
                break;
            case TutorialType.BOOTS:
                BootsStep ();
                break;
            case TutorialType.PORTAL_MINERAL:
                PortalMineralStep ();
                break;
            case TutorialType.RIGHT_PATH:
                RightPathStep ();
                break;
            case TutorialType.CHAIN_DAMAGE:
                ChainDamageStep ();
                break;
            case TutorialType.STAR_ORE:
                StarOreStep ();
                break;
            case TutorialType.SPAWN_TILE:
                SpawnTileStep ();
                break;
            case TutorialType.DRILL_UP:
                DrillUpStep ();
                break;
            case TutorialType.HIGH_STAR_ORE:
                HighStarOreStep ();
                break;
            case TutorialType.TRICKY_LAYOUT:
                TrickyLayoutStep ();
                break;
            case TutorialType.MORE_AMULET:
                MoreAmuletStep ();
                break;
            case TutorialType.JUMP_UP:
                JumpUpStep ();
                break;
            case TutorialType.OSIRIUM:
                OsiriumStep ();
                break;
            case TutorialType.STONE:
                StoneStep ();
                break;
            case TutorialType.SHOCKWAVE:
                ShockwaveStep ();
                break;
            case TutorialType.BAD_MOVE:
                BadMoveStep ();
                break;
            case TutorialType.LIFE_CHOICES:
                LifeChoicesStep ();
                break;
            case TutorialType.HIGH_PORTAL:
                HighPortalStep ();
                break;
            case TutorialType.TRICKS:
                TricksStep ();
                break;
            case TutorialType.MUMMIES:
                MummiesStep ();
                break;
            case TutorialType.LOW_AMULETS:
                LowAmuletsStep ();
                break;
            case TutorialType.BOULDER:
                BoulderStep ();
                break;
            case TutorialType.ANOTHER_BOULDER:
                AnotherBoulderStep ();
                break;
            case TutorialType.WEAK_TILE:
                WeakTileStep ();
                break;
            case TutorialType.WAY_UP:
                WayUpStep ();
                break;
            case TutorialType.CLOSE_AMULET:
                CloseAmuletStep ();
                break;
            case TutorialType.LAST_AMULETS:
                LastAmuletsStep ();
                break;
            case TutorialType.MOLEGRA:
                MolegraStep ();
                break;
            case TutorialType.BOTTOM_AMULET:
                BottomAmuletStep ();
                break;
        }
    }

    /// <summary>
    /// Sets the flag, then despawns and forgets that type's icon if it has one. This does not clear
    /// currentStep or the arrows; Deactivate does that.
    /// </summary>
    public void MarkAsDone(TutorialType type) {
        this.markers [type] = true;

        if (iconMap.ContainsKey(type)) {
            GameManager.Instance.DestroyInstance("Markers", iconMap[type]);
            iconMap.Remove(type);
        }

        // Chained icon: on MetaLevel1, finishing UPGRADE places the GATHER icon at tile (0, 20),
        // but only while GATHER is still not done.
        if(Application.loadedLevelName == "MetaLevel1" && type == TutorialType.UPGRADE && markers[TutorialType.GATHER] == false) {
            AddMarkerIcon(GameManager.Instance.CurrentStrata.GetTile(0, 20), TutorialType.GATHER);
        }
    }

    public bool IsDone(TutorialType type) {
        return markers [type];
    }

    /// <summary>
    /// Removes every tracked arrow and always empties the list, so the same arrow is never
    /// destroyed twice.
    /// </summary>
    public void Deactivate () {
        this.currentStep = TutorialType.NONE;
        for (int i = 0; i < this.arrows.Count; i++) {
            // An arrow that was destroyed (Unity's null) or is inactive is skipped and only
            // dropped from the list.
            if (arrows [i] == null || !arrows[i].activeSelf)
                continue;

            // Arrows on the DiggerUI layer are HUD objects and are destroyed through NGUI. All
            // others go back to the "Markers" pool.
            if (arrows [i].layer == LayerMask.NameToLayer ("DiggerUI")) {
                NGUITools.Destroy (arrows [i]);
            }
            else 
                GameManager.Instance.DestroyInstance("Markers", arrows[i]);
        }
        this.arrows.Clear ();
    }

    private void TrapPosStep () {
        // The arrow has no timeout, so it stays until the next Activate or Deactivate.
        GameManager.Instance.StrataHud.DisplayTutorialPrompt(GameManager.Instance.StrFactory.GetString("MSG_HUD_DISPLAY"), 0.1f, 3, 5);
        AddArrow (12, 4, TileDirection.TILE_SOUTH);
    }

    private void DynamiteStep () {
        StrataHUDManager hud = GameManager.Instance.StrataHud;
        
        // Clears the prompt sprites before the modal panel opens.
        hud.tutorialPrompt.ClearPromptSprites();

        GameObject panel = hud.AddNewPanel((GameObject)Resources.Load("Prefabs/HUD/ModalPrompt"));
        ModalPrompt mp = panel.GetComponent<ModalPrompt>();
        // Closing the modal chains the tutorial: DYNAMITE is marked done (removing its icon), then
        // DYNAMITE_BUTTON is activated. That call runs Deactivate first, so any arrows of this
        // step go as well.
        mp.Init(GameManager.Instance.StrFactory.GetString("MSG_DYNAMITE"), delegate() {
            MarkAsDone (TutorialType.DYNAMITE);
            Activate (TutorialType.DYNAMITE_BUTTON);
        });
    }

    private void DynamiteButtonStep () {
        StrataHUDManager hud = GameManager.Instance.StrataHud;
        GameObject obj = null;
        // Picks the first active item button whose sprite is named "BOMB".
        foreach (GameObject btn in hud.itemButtons) {  
            if (btn.activeSelf && btn.GetComponent<UISprite>().spriteName == "BOMB") {
                obj = btn;
                break;
            }
        }

        // The HUD-arrow overload always points east, so the -0.25 x offset puts the arrow to the
        // left of the button, pointing at it.
        AddArrow (obj, new Vector3 (-0.25f, 0, 0));
    }

    private void DynamiteRunStep () {
        StrataTile dTile = GameManager.Instance.CurrentDigger.CurrentTile;
        // East is preferred. If the digger has no tile to the east, the west neighbour and
        // direction are used instead.
        StrataTile runTile = dTile.GetAdjacentTile (TileDirection.TILE_EAST);
        TileDirection dir = TileDirection.TILE_EAST;
        if (runTile == null) {
            runTile = dTile.GetAdjacentTile (TileDirection.TILE_WEST);
            dir = TileDirection.TILE_WEST;
        }

        GameManager.Instance.StrataHud.DisplayTutorialPrompt(GameManager.Instance.StrFactory.GetString("MSG_RUN_AWAY"), 0.1f, 3, 5);
        // The arrow disappears after 5 seconds on its own.
        AddArrow (runTile, dir, 5);
    }
    
    private void Mineral1Step () {
        GameManager.Instance.StrataHud.DisplayTutorialPrompt(GameManager.Instance.StrFactory.GetString("MSG_TREASURE"), 0.1f, 3, 5);
        AddArrow (15, 2, TileDirection.TILE_SOUTH);
    }

    private void Mineral2Step () {
        // Adds no prompt; it only shows an arrow.
        AddArrow (15, 1, TileDirection.TILE_SOUTH);
    }

    private void AmuletStep () {
        GameManager.Instance.StrataHud.DisplayTutorialPrompt(GameManager.Instance.StrFactory.GetString("MSG_AMULET"), 0.1f, 3, 5);
        AddArrow (15, 8, TileDirection.TILE_SOUTH);
    }

    private void PortalStep () {
        // Only a prompt, with no arrow. Its last argument is 7, where most steps pass 5.
        GameManager.Instance.StrataHud.DisplayTutorialPrompt(GameManager.Instance.StrFactory.GetString("MSG_PORTAL"), 0.1f, 3, 7);
    }

    private void Forge1Step () {
        // Meta-level steps show their prompt on MetaHud rather than StrataHud.
        GameManager.Instance.MetaHud.DisplayTutorialPrompt(GameManager.Instance.StrFactory.GetString("MSG_FORGE"), 0.1f, 3, 5);
        AddArrow (0, 19, TileDirection.TILE_WEST);
    }

    private void Forge2Step () {
        AddArrow (0, 16, TileDirection.TILE_SOUTH);
    }

    private void UpgradeStep () {
        GameManager.Instance.MetaHud.DisplayTutorialPrompt(GameManager.Instance.StrFactory.GetString("MSG_UPGRADE"), 0.1f, 3, 5);
        GameObject btn = GameManager.Instance.MetaHud.upgradeButton;
        // The -0.4 x offset places the east-pointing arrow to the left of the upgrade button.
        AddArrow (btn, new Vector3(-0.4f, 0, 0));
    }

    private void ReturnHeadStep () {
        GameManager.Instance.MetaHud.DisplayTutorialPrompt(GameManager.Instance.StrFactory.GetString("MSG_RETURN_HEAD"), 0.1f, 3, 5);
        AddArrow (0, 18, TileDirection.TILE_EAST);
    }

    private void GatherStep () {
        GameManager.Instance.MetaHud.DisplayTutorialPrompt(GameManager.Instance.StrFactory.GetString("MSG_GATHER"), 0.1f, 3, 5);
        // The arrow times out after 6 seconds, like most of the later step arrows.
        AddArrow (0, 22, TileDirection.TILE_EAST, 6);
    }

    private void MonsterStep () {
        GameManager.Instance.StrataHud.DisplayTutorialPrompt(GameManager.Instance.StrFactory.GetString("MSG_MONSTER"), 0.1f, 3, 5);
        AddArrow (1, 4, TileDirection.TILE_SOUTH, 6);
    }

    private void MineralsStep () {
        // This prompt's last argument is 2 instead of 5, and its three arrows also time out after
        // 2 seconds.
        GameManager.Instance.StrataHud.DisplayTutorialPrompt(GameManager.Instance.StrFactory.GetString("MSG_MINERALS"), 0.1f, 3, 2);
        AddArrow (6, 2, TileDirection.TILE_SOUTH, 2);
        AddArrow (6, 5, TileDirection.TILE_SOUTH, 2);
        AddArrow (7, 6, TileDirection.TILE_SOUTH, 2);
    }

    private void DynamiteKillStep () {
        // Steps that only call DisplayTutorialPrompt, like this one, add no arrows, so Deactivate
        // has nothing of theirs to remove.
        GameManager.Instance.StrataHud.DisplayTutorialPrompt(GameManager.Instance.StrFactory.GetString("MSG_DYNAMITE_KILL"), 0.1f, 3, 5);
    }

    private void EnergyPackStep () {
        GameManager.Instance.StrataHud.DisplayTutorialPrompt(GameManager.Instance.StrFactory.GetString("MSG_ENERGY_PACK"), 0.1f, 3, 5);
    }

    private void BootsStep () {
        GameManager.Instance.StrataHud.DisplayTutorialPrompt(GameManager.Instance.StrFactory.GetString("MSG_BOOTS"), 0.1f, 3, 5);
        // Moves the main camera up by 0.4 (relative to where it is) over 1.5 seconds, starting 2.3
        // seconds after the step begins.
        HOTween.To (Camera.main.transform, 1.5f, new TweenParms().Prop("position", new Vector3(0, 0.4f, 0), true).Delay(2.3f));
        AddArrow (1, 8, TileDirection.TILE_EAST, 6);
    }

    private void PortalMineralStep () {
        GameManager.Instance.StrataHud.DisplayTutorialPrompt(GameManager.Instance.StrFactory.GetString("MSG_PORTAL_MINERAL"), 0.1f, 3, 5);
    }

    private void RightPathStep () {
        GameManager.Instance.StrataHud.DisplayTutorialPrompt(GameManager.Instance.StrFactory.GetString("MSG_RIGHT_PATH"), 0.1f, 3, 5);
    }

    private void ChainDamageStep () {
        GameManager.Instance.StrataHud.DisplayTutorialPrompt(GameManager.Instance.StrFactory.GetString("MSG_CHAIN_DAMAGE"), 0.1f, 3, 5);
        // Two arrows on row 2, at columns 2 and 6, pointing west and east respectively.
        AddArrow (2, 2, TileDirection.TILE_WEST, 6);
        AddArrow (2, 6, TileDirection.TILE_EAST, 6);
    }

    private void StarOreStep () {
        GameManager.Instance.StrataHud.DisplayTutorialPrompt(GameManager.Instance.StrFactory.GetString("MSG_STAR_ORE"), 0.1f, 3, 5);
        AddArrow (7, 7, TileDirection.TILE_EAST, 6);
    }

    private void SpawnTileStep () {
        GameManager.Instance.StrataHud.DisplayTutorialPrompt(GameManager.Instance.StrFactory.GetString("MSG_SPAWN_TILE"), 0.1f, 3, 5);
        AddArrow (5, 1, TileDirection.TILE_WEST, 6);
    }

    private void DrillUpStep () {
        GameManager.Instance.StrataHud.DisplayTutorialPrompt(GameManager.Instance.StrFactory.GetString("MSG_DRILL_UP"), 0.1f, 3, 5);
        // Unlike the other arrows in these steps, this one points north.
        AddArrow (15, 2, TileDirection.TILE_NORTH, 6);
    }

    private void HighStarOreStep () {
        GameManager.Instance.StrataHud.DisplayTutorialPrompt(GameManager.Instance.StrFactory.GetString("MSG_HIGH_STAR_ORE"), 0.1f, 3, 5);
    }

    private void TrickyLayoutStep () {
        GameManager.Instance.StrataHud.DisplayTutorialPrompt(GameManager.Instance.StrFactory.GetString("MSG_TRICKY_LAYOUT"), 0.1f, 3, 5);
    }

    private void MoreAmuletStep () {
        GameManager.Instance.StrataHud.DisplayTutorialPrompt(GameManager.Instance.StrFactory.GetString("MSG_MORE_AMULET"), 0.1f, 3, 5);
    }

    private void JumpUpStep () {
        GameManager.Instance.StrataHud.DisplayTutorialPrompt(GameManager.Instance.StrFactory.GetString("MSG_JUMP_UP"), 0.1f, 3, 5);
    }

    private void OsiriumStep () {
        // The string key differs from the step name, so lookups cannot be derived from the enum
        // name.
        GameManager.Instance.StrataHud.DisplayTutorialPrompt(GameManager.Instance.StrFactory.GetString("MSG_GET_OSIRIUM"), 0.1f, 3, 5);
        AddArrow (3, 5, TileDirection.TILE_SOUTH, 6);
    }

    private void StoneStep () {
        GameManager.Instance.StrataHud.DisplayTutorialPrompt(GameManager.Instance.StrFactory.GetString("MSG_STONE_IS_HARD"), 0.1f, 3, 5);
        AddArrow (3, 7, TileDirection.TILE_WEST, 6);
    }

    private void ShockwaveStep () {
        GameManager.Instance.StrataHud.DisplayTutorialPrompt(GameManager.Instance.StrFactory.GetString("MSG_SHOCKWAVE_EXPLODE"), 0.1f, 3, 5);
        AddArrow (4, 3, TileDirection.TILE_SOUTH, 6);
    }

    private void BadMoveStep () {
        GameManager.Instance.StrataHud.DisplayTutorialPrompt(GameManager.Instance.StrFactory.GetString("MSG_BAD_MOVES"), 0.1f, 3, 5);
    }

    private void LifeChoicesStep () {
        GameManager.Instance.StrataHud.DisplayTutorialPrompt(GameManager.Instance.StrFactory.GetString("MSG_LIFE_CHOICES"), 0.1f, 3, 5);
    }

    private void HighPortalStep () {
        GameManager.Instance.StrataHud.DisplayTutorialPrompt(GameManager.Instance.StrFactory.GetString("MSG_PORTAL_HERE"), 0.1f, 3, 5);
    }

    private void TricksStep () {
        GameManager.Instance.StrataHud.DisplayTutorialPrompt(GameManager.Instance.StrFactory.GetString("MSG_TRICKSY"), 0.1f, 3, 5);
    }

    private void MummiesStep () {
        GameManager.Instance.StrataHud.DisplayTutorialPrompt(GameManager.Instance.StrFactory.GetString("MSG_FIGHT_MUMMIES"), 0.1f, 3, 5);
    }

    private void LowAmuletsStep () {
        GameManager.Instance.StrataHud.DisplayTutorialPrompt(GameManager.Instance.StrFactory.GetString("MSG_DEEP_AMULETS"), 0.1f, 3, 5);
    }

    private void BoulderStep () {
        GameManager.Instance.StrataHud.DisplayTutorialPrompt(GameManager.Instance.StrFactory.GetString("MSG_BOULDER_BAD"), 0.1f, 3, 5);
        AddArrow (2, 2, TileDirection.TILE_WEST, 6);
    }

    private void AnotherBoulderStep () {
        GameManager.Instance.StrataHud.DisplayTutorialPrompt(GameManager.Instance.StrFactory.GetString("MSG_ALSO_BAD"), 0.1f, 3, 5);
    }

    private void WeakTileStep () {
        GameManager.Instance.StrataHud.DisplayTutorialPrompt(GameManager.Instance.StrFactory.GetString("MSG_WALK_SOFTLY"), 0.1f, 3, 5);
        // Two arrows around column 8 of row 13: the one at column 9 points east and the one at
        // column 7 points west.
        AddArrow(13, 9, TileDirection.TILE_EAST, 6);
        AddArrow(13, 7, TileDirection.TILE_WEST, 6);
    }

    private void WayUpStep () {
        GameManager.Instance.StrataHud.DisplayTutorialPrompt(GameManager.Instance.StrFactory.GetString("MSG_FEW_WAYS"), 0.1f, 3, 5);
    }

    private void CloseAmuletStep () {
        GameManager.Instance.StrataHud.DisplayTutorialPrompt(GameManager.Instance.StrFactory.GetString("MSG_CLOSEST_AMULET"), 0.1f, 3, 5);
    }

    private void LastAmuletsStep () {
        GameManager.Instance.StrataHud.DisplayTutorialPrompt(GameManager.Instance.StrFactory.GetString("MSG_THIS_IS_IT"), 0.1f, 3, 5);
    }

    private void MolegraStep () {
        GameManager.Instance.StrataHud.DisplayTutorialPrompt(GameManager.Instance.StrFactory.GetString("MSG_MOLEGRA_BELOW"), 0.1f, 3, 5);
    }

    private void BottomAmuletStep () {
        GameManager.Instance.StrataHud.DisplayTutorialPrompt(GameManager.Instance.StrFactory.GetString("MSG_HIT_BOTTOM"), 0.1f, 3, 5);
    }

    /// <summary>
    /// Row and column are resolved through CurrentStrata.GetTile, then passed to the tile overload.
    /// </summary>
    private void AddArrow (int row, int col, TileDirection direction, float timeOut = 0) {
        AddArrow(GameManager.Instance.CurrentStrata.GetTile(row, col), direction, timeOut);
    }

    /// <summary>
    /// Spawns a pooled tile arrow at the tile's world position. A timeOut of 0 or less means no
    /// timeout, so the arrow lasts until Deactivate.
    /// </summary>
    private void AddArrow (StrataTile targetTile, TileDirection direction, float timeOut = 0) {
        GameObject prefab = PoolManager.Pools["Markers"].prefabs ["TutorialArrow"].gameObject;
        GameObject arrowObj = GameManager.Instance.InstantiatePrefab("Markers", prefab);
        // The z offset of -0.55 puts the arrow 0.05 further along negative z than the -0.5 used
        // for marker icons.
        arrowObj.transform.position = targetTile.GetWorldPos () + new Vector3 (0, 0, -0.55f);
        ArrowBouncer spin = arrowObj.GetComponent<ArrowBouncer> ();
        spin.direction = direction;
        if (timeOut > 0) spin.AddTimeOut(timeOut);
        // Direction and timeout are set before StartBounce, so the bounce starts with them in
        // place.
        spin.StartBounce ();
        this.arrows.Add (arrowObj);
    }

    /// <summary>
    /// Attaches an arrow to a HUD object. It is created on MetaHud when the current strata is a
    /// meta level, otherwise on StrataHud.
    /// </summary>
    private void AddArrow (GameObject targetObject, Vector3 offset, float timeOut = 0) {
        GameObject arrowObj = null;
        if (GameManager.Instance.CurrentStrata.metaLevel) {
            arrowObj = GameManager.Instance.MetaHud.AddEnvObj(targetObject, "TutorialArrow");
        } else {
            arrowObj = GameManager.Instance.StrataHud.AddEnvObj(targetObject, "TutorialArrow");
        }

        ArrowBouncer spin = arrowObj.GetComponent<ArrowBouncer>();
        // HUD arrows always point east, so callers use a negative x offset to place them left of
        // the target.
        spin.direction = TileDirection.TILE_EAST;
        spin.StartBounce();

        UIAttacher attacher = arrowObj.GetComponent<UIAttacher>();
        // UIAttacher adds this offset to the followed position every LateUpdate.
        attacher.offset = offset;

        this.arrows.Add (arrowObj);
    }

    /// <summary>
    /// Places a pooled marker icon 0.5 toward negative z from the tile. It does nothing if an icon
    /// for this type already exists, so each type has at most one icon.
    /// </summary>
    public void AddMarkerIcon(StrataTile tile, TutorialType type) {
        if (iconMap.ContainsKey(type)) return;

        GameObject prefab = PoolManager.Pools["Markers"].prefabs ["TutorialMarker"].gameObject;
        GameObject marker = GameManager.Instance.InstantiatePrefab("Markers", prefab);
        marker.transform.position = tile.GetWorldPos () + new Vector3(0,0,-0.5f);

        // spawn anims are also "despawned" the first time the thing is added...
        DecoAnims mAnims = marker.GetComponent<DecoAnims>();
        // Spawn animations are only restarted when DecoAnims reports itself despawned.
        if (mAnims.despawned) {
            marker.GetComponent<DecoAnims>().BeginAnims();
        }

        // The icon stays in the map until MarkAsDone removes it or InitIcons clears the map.
        iconMap.Add(type, marker);
    }
}
