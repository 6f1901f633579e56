/*
 * Trap bound to one tile that wounds a digger with monster attributes each time Execute runs,
 * adding half its damage again during free fall. It clears the tile's trap and returns itself to
 * the Traps pool once life reaches zero.
 */
using PathologicalGames;
using UnityEngine;

public class SpikeCommand : TrapCommand
{
    public int life = 0;
    public int damage = 0;

    [SerializeField]
    private StrataTile tile;

    public override void Init(StrataTile tile, string trapName) {
        this.trapName = trapName;
        this.tile = tile;
        this.tile.Trap = this;
        sprite = GetComponent<tk2dSprite>();
    }

    public override void Execute(Digger digger) {
        if (digger.MonsterAttr != null) {
            EffectsManager.BloodSpurtInstant(digger.gameObject);
            int dmg = damage;
            if (digger.IsFreeFall())
                dmg += (damage/2);
            life--;
            digger.ApplyDamage(dmg);
            if (life == 0) {
                tile.Trap = null;
                Singleton<GameManager>.Instance.DestroyInstance("Traps", gameObject, 0.0f);
            }
        }
    }
}
