/*
 * Static helpers that place a trap from an equipment slot. DeployTrap reads the item's bonus
 * values and checks the target tile. It then loads the prefab into the Traps pool and sets the
 * slot's command fields before Init. Last, it runs any effect on the tile below and logs the use.
 * A cave-in goes on the neighbouring tile the digger faces and fires at once.
 */
using System;
using UnityEngine;

public class TrapDeployer
{
    #region MEMBER INTERFACE FUNCTIONS

    public static bool DeployTrap(StrataTile tile, EquipmentSlot slot, string name) {
        string prefabDir = "Prefabs/Traps/";
        bool deployed = false;


        ItemData item;
        item = new ItemData();
        Digger digger = GameManager.Instance.CurrentDigger;

        // Bonus values are strings turned into numbers with int.Parse below, which throws on
        // non-numeric text.
        GameManager.Instance.InvFactory.GetItemData( ref item, name);

        TrapHandler traps = digger.Traps;



        if (slot == EquipmentSlot.CAVE_IN) {
            // Cave-in example: a digger facing east targets the tile east of the given one. It is
            // refused if that tile is missing, solid or able to fall, or if it holds an enemy with
            // a solid tile one step further.
            TileDirection curDir = digger.GetHorizontalDirection();
            StrataTile adjTile = tile.GetAdjacentTile(curDir);
            StrataTile doubleTile = adjTile == null ? null : adjTile.GetAdjacentTile(curDir);
            if (adjTile == null ||
                adjTile.TilePower > 0 ||
                adjTile.CanFall() ||
                (adjTile.HasEnemy(digger) && doubleTile != null && doubleTile.TilePower > 0))
                return false;
            tile = adjTile;
        }

        // Tiles already holding a trap or able to fall are refused before anything is
        // instantiated.
        if (tile.Trap != null || tile.CanFall())
            return false;

        string prefabName = prefabDir + traps.GetTrapLabel(slot);

        GameObject inst = InstantiateTrap(tile, prefabName);

        switch (slot) {
            case EquipmentSlot.SPIKE:
                // Spike bonuses are read as Damage then Life, matching the DeploySpike parameter
                // order.
                DeploySpike(tile, prefabName, inst, int.Parse(item.bonus["Damage"]), int.Parse(item.bonus["Life"]));
                deployed = true;
                break;

            case EquipmentSlot.BOMB:
                DeployBomb(tile, prefabName, inst, int.Parse(item.bonus["Range"]), int.Parse(item.bonus["Damage"]));
                deployed = true;
                break;

            case EquipmentSlot.TIME_BOMB:
                DeployTimeBomb(tile, prefabName, inst, int.Parse(item.bonus["Damage"]));
                deployed = true;
                break;

            case EquipmentSlot.CAVE_IN:
                DeployCaveIn(tile, prefabName, inst, item.bonus["Prefab"]);
                deployed = true;
                break;
        }
        if (deployed) {
            // After a successful placement, the tile south of the trap runs its effect if it has
            // one.
            StrataTile sTile = tile.GetAdjacentTile(TileDirection.TILE_SOUTH);
            if (sTile && sTile.Effect != null)
                sTile.Effect.Execute();
            GAHelper.PushUseTrapEvent(slot);
        }

        return deployed;
    }

    public static void DeploySpike(StrataTile tile, string trapName, GameObject trapObj, int damage, int life) {
        SpikeCommand spike = trapObj.GetComponent<SpikeCommand>();
        // Fields are set before Init so the command has them when it binds to the tile; Init also
        // assigns trapName again.
        spike.trapName = trapName;
        spike.damage = damage;
        spike.life = life;
        spike.Init(tile, trapName);
    }

    public static void DeployBomb(StrataTile tile, string trapName, GameObject trapObj, int range, int damage) {
        BombCommand bomb = trapObj.GetComponent<BombCommand>();
        bomb.trapName = trapName;
        bomb.range = range;
        bomb.damage = damage;
        bomb.Init(tile, trapName);
    }

    public static void DeployTimeBomb(StrataTile tile, string trapName, GameObject trapObj, int damage) {
        TimeBombCommand bomb = trapObj.GetComponent<TimeBombCommand>();
        bomb.trapName = trapName;
        bomb.damage = damage;
        bomb.Init(tile, trapName);
    }

    public static void DeployCaveIn(StrataTile tile, string trapName, GameObject trapObj, string prefab) {
        CaveInCommand caveIn = trapObj.GetComponent<CaveInCommand>();
        caveIn.trapName = trapName;
        caveIn.prefab = prefab;
        caveIn.Init(tile, trapName);
        // Unlike the other traps, a cave-in runs Execute against the current digger right after
        // Init.
        caveIn.Execute(GameManager.Instance.CurrentDigger);
    }
    #endregion

    /// <summary>
    /// Maps a trap slot to its TileTrap value; any other slot gives NONE.
    /// </summary>
    public static TileTrap GetTileTrap(EquipmentSlot slot) {
        TileTrap trap = TileTrap.NONE;
        switch (slot) {
            case EquipmentSlot.BOMB:
                trap = TileTrap.BOMB;
                break;
            case EquipmentSlot.SPIKE:
                trap = TileTrap.SPIKE;
                break;
            case EquipmentSlot.TIME_BOMB:
                trap = TileTrap.TIME_BOMB;
                break;
            case EquipmentSlot.CAVE_IN:
                trap = TileTrap.CAVE_IN;
                break;

        }
        return trap;
    }

    public static GameObject InstantiateTrap(StrataTile tile, string name) {
        // The trap spawns at the tile's world x and y with z fixed at 0.
        Vector3 instancePos = new Vector3(tile.GetWorldPos().x, tile.GetWorldPos().y, 0);
        return GameManager.Instance.InstantiatePrefab("Traps",(GameObject)Resources.Load(name), instancePos, Quaternion.identity, null);
    }
}
