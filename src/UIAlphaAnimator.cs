/*
 * Pulses a UISprite's alpha from maxAlpha down to minAlpha and back on each Animate call. The
 * colors are fixed in Start from the sprite's color at that moment. OnEnable restores full alpha
 * and OnDisable stops any running pulse.
 */
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class UIAlphaAnimator : MonoBehaviour
{
    private UISprite sprite;
    private Color spriteColor;
    private Color startColor;
    private Color endColor;
    private Tweener tweener;
    private bool started = false;
    
    public float minAlpha = 0.2f;
    public float maxAlpha = 0.8f;
    public float duration = 1.0f;
    public EaseType ease = EaseType.EaseInOutSine;

    // Use this for initialization
    void Start () {
        sprite = this.GetComponent<UISprite>();
        spriteColor = sprite.color;
        // The RGB values are captured once; later changes to the sprite's RGB or to the alpha
        // fields are not picked up.
        startColor = new Color(spriteColor.r, spriteColor.g, spriteColor.b, minAlpha);
        endColor = new Color(spriteColor.r, spriteColor.g, spriteColor.b, maxAlpha);

        sprite.color = endColor;

        started = true;
    }

    void OnEnable() {
        if (started && sprite != null) sprite.color = endColor;
    }

    void OnDisable() {
        if (tweener != null) tweener.Kill();
    }

    public void Animate () {
        
        // Calls made before Start has run return here, because sprite is still null.
        if (sprite == null) return;
        // A pulse still running is stopped and the new one starts from rest.
        if (tweener != null) tweener.Kill();
        sprite.color = endColor;

        // Two Yoyo loops make one round trip, maxAlpha to minAlpha and back. It runs independently
        // of Time.timeScale, so it still plays while the game is paused.
        tweener = HOTween.To( sprite, duration, new TweenParms()
                             .Prop("color", startColor)
                             .Loops(2, LoopType.Yoyo)
                             .Ease(ease)
                             .UpdateType(UpdateType.TimeScaleIndependentUpdate) );

    }
}
