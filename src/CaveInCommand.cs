using UnityEngine;

/// <summary>
/// Trap that acts at once: rock falls into the empty tile the digger faces, which becomes a solid
/// tile from the prefab named in prefab. Anyone standing there is pushed on the same way.
/// </summary>
public class CaveInCommand : TrapCommand
{
    public string prefab;

    [SerializeField]
    private StrataTile tile;

    public override void Init(StrataTile tile, string trapName) {
        this.trapName = trapName;
        this.tile = tile;
        this.tile.Trap = this;
        sprite = GetComponent<tk2dSprite>();
    }

    public override void Execute(Digger digger) {
        int row = tile.Row;
        int col = tile.Col;
        Strata strata = Singleton<GameManager>.Instance.CurrentStrata;

        tile.RecoilOccupants(digger, digger.GetHorizontalDirection());
        tile.Trap = null;
        strata.ReplaceTile((GameObject)Resources.Load(prefab), row, col, 0, true);
        strata.SetAdjacentTiles(row, col);
        StrataTile rock = strata.GetTile(row, col);
        rock.UpdateAdjacentReferences();
        // The new rock blocks light, so every light is spread again.
        foreach (LightSource light in FindObjectsOfType<LightSource>()) {
            light.ClearLitTiles();
            StaticCoroutine.DoCoroutine(LightPropagator.PropagateLight(light, light.ParentTile));
        }
        rock.RefreshLights();
        Singleton<GameManager>.Instance.DestroyInstance("Traps", gameObject);
    }
}
