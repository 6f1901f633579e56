/*
 * Countdown trap that, once Init runs, ticks for duration seconds while a flame slides along the
 * fuse and a ticking animation is stretched to last exactly that long. Update rewrites the
 * whole-second label each frame and plays a warning when it turns to 1. On expiry it damages its
 * own tile and the eight around it, shakes the area, hides its sprite and spawns explosion and
 * Boom markers. The trap leaves its tile and returns to the pool only after the Boom label fades.
 * Execute does nothing, so stepping on it has no direct effect.
 */
using Holoville.HOTween;
using PathologicalGames;
using UnityEngine;

public class TimeBombCommand : TrapCommand
{
    /// <summary>
    /// Local x endpoints of the flame on the fuse; PlayClip tweens linearly from start to end over
    /// duration.
    /// </summary>
    private const float FUSE_STARTX = 0.17f;
    private const float FUSE_ENDX = -0.16f;
    private const float FUSE_Y = -0.2f;
    private const float FUSE_Z = -0.1f;

    public int damage = 0;

    [SerializeField]
    private float duration = 0.0f;
    [SerializeField]
    private StrataTile tile;

    private CountdownTimer timer;
    /// <summary>
    /// Captured in Init and used by ApplyTileDamage to decide whether the blast kills the digger.
    /// </summary>
    private Digger digger;
    private tk2dSpriteAnimator anim;

    public tk2dTextMesh timerText;
    public Transform flame;
    
    public override void Init(StrataTile tile, string trapName) {
        this.trapName = trapName;
        this.tile = tile;
        this.tile.Trap = this;
        // The label first shows the raw duration; Update replaces it with truncated whole seconds
        // on the next frame.
        timerText.text = duration.ToString();
        timer = new CountdownTimer(duration);
        digger = Singleton<GameManager>.Instance.CurrentDigger;
        sprite = GetComponent<tk2dSprite>();
        sprite.color = Color.white;
        timerText.color = Color.white;
        flame.gameObject.SetActive(true);
        // PlayClip sets anim, which Explode later stops, so Init must run before the timer can
        // elapse.
        PlayClip();
    }

    public override void Execute(Digger digger) {
    }

    void Update() {
        if (timer != null) {
            timer.Update();
            string prev = timerText.text;
            // Truncated seconds: 2.9 s remaining shows 2, so 1 is shown during the final second.
            timerText.text = ((int)timer.GetRemainingTime()).ToString();

            // Comparing with the previous text makes the warning sound fire once, on the frame the
            // label first becomes 1, not on every frame of that second.
            if (timerText.text != prev && (int)timer.GetRemainingTime() == 1) {
                Singleton<GameManager>.Instance.SfxManager.Play("TimerBomb", 1.0f);
            }

            if (timer.HasElapsed()) {
                // Clearing the timer keeps later frames out of this block, so the explosion runs
                // once.
                timer = null;
                flame.gameObject.SetActive(false);
                Singleton<GameManager>.Instance.SfxManager.Play("BombExplode", 1.0f);
                Explode();
                Boom();
            }
        }
    }

    private void Explode() {
        
        // The centre tile takes undirected damage. Each neighbour carries its direction from the
        // centre, and the diagonals use the vertical direction of their row.
        ApplyTileDamage(tile, damage);
        
        StrataTile nTile = tile.GetAdjacentTile(TileDirection.TILE_NORTH);

        if (nTile) {
            ApplyTileDamage(nTile, damage, TileDirection.TILE_NORTH);

            StrataTile neTile = nTile.GetAdjacentTile(TileDirection.TILE_EAST);
            if (neTile) {
                ApplyTileDamage(neTile, damage, TileDirection.TILE_NORTH);
            }

            StrataTile nwTile = nTile.GetAdjacentTile(TileDirection.TILE_WEST);
            if (nwTile) {
                ApplyTileDamage(nwTile, damage, TileDirection.TILE_NORTH);
            }
        }
        
        StrataTile sTile = tile.GetAdjacentTile(TileDirection.TILE_SOUTH);

        if (sTile) {
            ApplyTileDamage(sTile, damage, TileDirection.TILE_SOUTH);

            StrataTile seTile = sTile.GetAdjacentTile(TileDirection.TILE_EAST);
            if (seTile) {
                ApplyTileDamage(seTile, damage, TileDirection.TILE_SOUTH);
            }

            StrataTile swTile = sTile.GetAdjacentTile(TileDirection.TILE_WEST);
            if (swTile) {
                ApplyTileDamage(swTile, damage, TileDirection.TILE_SOUTH);
            }
        }

        StrataTile eTile = tile.GetAdjacentTile(TileDirection.TILE_EAST);
        if (eTile) {
            ApplyTileDamage(eTile, damage, TileDirection.TILE_EAST);
        }

        StrataTile wTile = tile.GetAdjacentTile(TileDirection.TILE_WEST);
        if (wTile) {
            ApplyTileDamage(wTile, damage, TileDirection.TILE_WEST);
        }
        

        ShakePropagator.StartPropagate(tile,Constants.BOMB_SHAKE_STRENGTH);
        anim.Stop();
        timerText.color = Color.clear;
    }

    private void ApplyTileDamage(StrataTile tile, int dmg, TileDirection direction = TileDirection.TILE_NONE) {
        // Solid tiles take the damage. When that brings power exactly to zero, the tile to the
        // north resolves free fall. Lighting is refreshed either way.
        if (tile.TilePower > 0) {
            tile.ApplyDamage(dmg, direction);
            if (tile.TilePower == 0) {
                StrataTile tl = tile.GetAdjacentTile(TileDirection.TILE_NORTH);
                if (tl != null)
                    tl.ResolveFreeFall(null);
            }
            tile.RefreshLights();
        } else {
            // An empty tile damages its occupants instead. If the digger stands there and the
            // damage reaches its durability, the death is recorded as a trap explosion before the
            // hit lands.
            if (tile == digger.CurrentTile && dmg >= digger.Durability) {
                GAHelper.PushKilledEvent("Trap");
                AchievementManager.PostKillerProgress("Explosion");
                digger.killed = true;
            }
            tile.AttackOccupants(dmg);
        }
    }

    private void PlayClip() {
        Vector3 startPos = new Vector3(FUSE_STARTX,FUSE_Y,FUSE_Z);
        Vector3 endPos = new Vector3(FUSE_ENDX,FUSE_Y,FUSE_Z);
        flame.localPosition = startPos;
        HOTween.To(flame, duration, new TweenParms().Prop("localPosition", endPos).Ease(EaseType.Linear));
        anim = GetComponent<tk2dSpriteAnimator>();
        tk2dSpriteAnimationClip clip = anim.GetClipByName("Ticking");
        // Chosen so the clip plays once across the fuse: 10 frames over a 5 s duration gives 2
        // fps.
        float fps = clip.frames.Length / duration;
        anim.Play(clip, 0.0f, fps);
    }

    public void Boom() {
        // The Boom position is read from the sprite bounds before the sprite is cleared and
        // dropped. With sprite null, CopyColorProperties then skips this trap.
        Vector3 min = sprite.GetComponent<Renderer>().bounds.min;
        Vector3 max = sprite.GetComponent<Renderer>().bounds.max;
        Vector3 instancePos = new Vector3((min.x + max.x) / 2, min.y, this.transform.position.z);
        ClearSprite();
        sprite = null;

        GameObject explosion = PoolManager.Pools["Markers"].prefabs["CaveInExplosion"].gameObject;
        GameObject explodeObj = Singleton<GameManager>.Instance.InstantiatePrefab("Markers", explosion, this.transform.position, Quaternion.identity, null);
        // The explosion plays at 2.5 times scale and returns itself to the Markers pool when its
        // clip completes.
        explodeObj.GetComponent<tk2dSprite>().scale = new Vector3(2.5f, 2.5f, 1);
        tk2dSpriteAnimator explodeAnim = explodeObj.GetComponent<tk2dSpriteAnimator>();
        explodeAnim.AnimationCompleted = delegate(tk2dSpriteAnimator arg1, tk2dSpriteAnimationClip arg2) {
            Singleton<GameManager>.Instance.DestroyInstance("Markers", explodeObj);
        };
        explodeAnim.Play();


        GameObject boom = PoolManager.Pools["Markers"].prefabs["Boom"].gameObject;
        GameObject boomObj = Singleton<GameManager>.Instance.InstantiatePrefab("Markers", boom, instancePos, Quaternion.identity, null);
        tk2dSprite boomSprite = boomObj.GetComponent<tk2dSprite>();
        // The label grows from zero to a random scale of 0.75–1.25 while drifting and tilting,
        // then FadeLabel fades and releases it.
        boomSprite.transform.localScale = Vector3.zero;
        boomSprite.color = Color.white;

        float target = Random.Range(0.75f,1.25f);
        Vector3 targetScale = new Vector3(target,target,target);
        Vector3 targetPos = new Vector3(Random.Range(-0.25f, 0.25f), 0.25f,-0.01f);
        Vector3 rotation = new Vector3(0, 0, Random.Range(-25.0f, 25.0f));

        HOTween.To(boomSprite.transform, 0.7f, new TweenParms().Prop("localScale", targetScale).Prop("localPosition", targetPos, true).Prop("localEulerAngles", rotation).Ease(EaseType.EaseOutExpo).OnComplete(
            ()=> FadeLabel(boomSprite))
        );
    }

    public void FadeLabel(tk2dSprite boomSprite) {
        HOTween.To(boomSprite, 0.8f, new TweenParms().Prop("color", Color.clear).Ease(EaseType.EaseInQuad).OnComplete(()=> {
            Singleton<GameManager>.Instance.DestroyInstance("Markers", boomSprite.gameObject);
            // Unity's overloaded equality makes a destroyed component compare equal to null. Tile
            // clearing and pool release are skipped for a destroyed or inactive trap.
            if (this != null && this.gameObject.activeSelf) {
                tile.Trap = null;
                Singleton<GameManager>.Instance.DestroyInstance("Traps", gameObject, 0.0f);
            }
        }));
    }

}
