/*
 * Base for tile traps: subclasses bind to a tile in Init and act on a digger in Execute. Shared
 * helpers give the sprite a reference sprite's gradient at a grey level, or make it fully
 * transparent.
 */
using PathologicalGames;
using UnityEngine;

public abstract class TrapCommand : MonoBehaviour {

    public tk2dSprite sprite;
    public string trapName;

    public abstract void Execute(Digger digger);
    public abstract void Init(StrataTile tile, string trapName);

    public void CopyColorProperties(tk2dSprite refSprite, float lightPercentage) {
        // Skipped when the sprite was set to null, as TimeBombCommand does after exploding.
        if (sprite == null)
            return;

        sprite.GradientMode = refSprite.GradientMode;
        sprite.Vertical = refSprite.Vertical;
        sprite.SourceValue = refSprite.SourceValue;
        sprite.DestValue = refSprite.DestValue;
        sprite.color = new Color(lightPercentage, lightPercentage, lightPercentage, 1.0f);
    }

    public void ClearSprite() {
        sprite.AlphaMode = false;
        sprite.GradientMode = false;
        sprite.color = Color.clear;
    }
}
