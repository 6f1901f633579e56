using UnityEngine;

/// <summary>
/// Trap that blows up when a digger comes onto its tile, damaging the tiles and occupants within
/// range. Upgrades add Constants.BOMB_RANGE_MODIFIER and BOMB_DAMAGE_MODIFIER.
/// </summary>
public class BombCommand : TrapCommand
{
    public int range = 0;
    public int damage = 0;

    [SerializeField]
    private StrataTile tile;

    public override void Init(StrataTile tile, string trapName) {
        this.trapName = trapName;
        this.tile = tile;
        this.tile.Trap = this;
        sprite = GetComponent<tk2dSprite>();
        // A reused bomb comes back from the pool shrunk by its last blast.
        transform.localScale = Vector3.one;
    }

    public override void Execute(Digger digger) {
        int blastRange = range + Constants.BOMB_RANGE_MODIFIER;
        int blastDamage = damage + Constants.BOMB_DAMAGE_MODIFIER;
        Strata strata = Singleton<GameManager>.Instance.CurrentStrata;

        Singleton<GameManager>.Instance.SfxManager.Play("BombExplode", 1.0f);
        StaticCoroutine.DoCoroutine(EffectsManager.TrapBomb(gameObject, blastRange));
        // Cleared first, so a digger walking on the tile during the blast finds no trap.
        tile.Trap = null;

        for (int row = tile.Row - blastRange; row <= tile.Row + blastRange; row++) {
            for (int col = tile.Col - blastRange; col <= tile.Col + blastRange; col++) {
                if (row < 0 || col < 0 || row >= strata.RowNum || col >= strata.ColNum)
                    continue;
                StrataTile target = strata.GetTile(row, col);
                if (target.TilePower > 0) {
                    target.ApplyDamage(blastDamage, row < tile.Row ? TileDirection.TILE_NORTH : row > tile.Row ? TileDirection.TILE_SOUTH
                        : col > tile.Col ? TileDirection.TILE_EAST : TileDirection.TILE_WEST);
                    // Whatever stood on a broken tile may fall.
                    if (target.TilePower == 0 && target.GetAdjacentTile(TileDirection.TILE_NORTH) != null)
                        target.GetAdjacentTile(TileDirection.TILE_NORTH).ResolveFreeFall(null);
                    target.RefreshLights();
                } else {
                    target.AttackOccupants(blastDamage);
                }
            }
        }

        ShakePropagator.StartPropagate(tile, Constants.BOMB_SHAKE_STRENGTH);
        AchievementManager.PostTrapProgress();
        ClearSprite();
        sprite = null;
        Singleton<GameManager>.Instance.DestroyInstance("Traps", gameObject, 0.5f);
    }
}
