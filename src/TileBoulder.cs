/*
 * A boulder waits on its tile until the current digger, in MoveState, stands on the trigger tile.
 * It then leaves its tile's occupant list and rolls tile by tile in moveDirection, spinning and
 * shaking solid ground beneath it. Update drives both the waiting check and the movement through
 * UpdatePos, and a rumble timer spawns marker effects at random. At each target it falls south if
 * it can, destroys itself at the grid edge, or trades hp with a solid tile it hits; if that tile
 * survives, the boulder becomes a BoulderStone tile and light is re-propagated. Any digger
 * overlapping it takes lethal damage.
 */
using Holoville.HOTween;
using PathologicalGames;
using UnityEngine;

public class TileBoulder : MonoBehaviour {

    #region CONSTANTS

    /// <summary>
    /// Per-axis distance under which UpdatePos treats the boulder as arrived and snaps it exactly
    /// onto the target position.
    /// </summary>
    private const float MOVE_TOLERANCE = 0.0001f;

    #endregion

    #region MAIN PROPERTIES

    public TileDirection moveDirection;
    public StrataTile currentTile;
    public StrataTile targetTile;
    /// <summary>
    /// The digger must stand on this tile while in MoveState for the boulder to start moving.
    /// </summary>
    public StrataTile trigger;
    public int hp;
    /// <summary>
    /// Set in Update when triggered and cleared only when ApplyDamage brings hp to zero.
    /// </summary>
    public bool move;
    public Transform _transform;
    /// <summary>
    /// Units per second for sideways rolls and a multiplier on the per-frame spin; southward falls
    /// ignore it and use a fixed 2 units per second.
    /// </summary>
    public float speed;

    #endregion

    private Digger digger;
    private tk2dSprite sprite;
    /// <summary>
    /// Created when the boulder is triggered; every 0.75 s it gives Rumble a one-in-two chance
    /// (Random.Range(0, 2) returns 0 or 1), then restarts.
    /// </summary>
    private CountdownTimer rumbleTimer;

	void Awake () {
        move = false;
        _transform = transform;
        sprite = GetComponent<tk2dSprite>();
        BoxCollider col = GetComponent<BoxCollider>();
        if (col == null)
            col = gameObject.AddComponent<BoxCollider>();
        // A trigger collider lets OnTriggerEnter fire when a digger overlaps the boulder without
        // physically blocking it.
        col.isTrigger = true;
	}

    void Start() {
        currentTile.AddOccupant(gameObject);
    }

    void Update() {
        if (move) {
            if (targetTile == null) {
                // When there is no target, one is fetched from the current tile in moveDirection,
                // and the sprite takes on the lighting of tiles around that target.
                targetTile = currentTile.GetAdjacentTile(moveDirection);
                CopyColor();
            }
            UpdatePos();
        } else {
            // Looked up each frame until GameManager reports a current digger, then cached.
            if (digger == null)
                digger = GameManager.Instance.CurrentDigger;
            if (digger != null && digger.CurrentState is MoveState &&
                digger.CurrentTile == trigger) {
                move = true;
                rumbleTimer = new CountdownTimer(0.75f);
                // The boulder stops being an occupant as soon as it is triggered; later tiles it
                // passes through are not given it as an occupant.
                currentTile.RemoveOccupant(gameObject);
                // The ambient sound is keyed by this object's instance ID, so ApplyDamage and
                // UpdatePos can stop the same sound later.
                Singleton<GameManager>.Instance.AmbientManager.Play(this.gameObject.GetInstanceID(), "TileShake", 1.0f);
            }
        }
        if (rumbleTimer != null) {
            rumbleTimer.Update();
            if (rumbleTimer.HasElapsed()) {
                int val = Random.Range(0, 2);
                if (val > 0) {
                    Rumble();
                }
                rumbleTimer.Reset();
            }
        }
    }

    public void UpdateCurrentTile(StrataTile tile) {
        if (currentTile == tile)
            return;
        currentTile = tile;
    }

    public void ApplyDamage(int damage) {
        // Clamps at zero: hp 3 hit for 5 gives 0, hp 5 hit for 3 gives 2. The landing sound plays
        // on every hit, fatal or not.
        hp = (damage > hp) ? 0 : hp - damage;
        Singleton<GameManager>.Instance.SfxManager.Play("TileLand",1.0f);
        if (hp <= 0) {
            move = false;
            Singleton<GameManager>.Instance.AmbientManager.Stop(this.gameObject.GetInstanceID());
            Destroy(gameObject);
        }
    }

    public void ApplyLighting(tk2dSprite refSprite, float lightPercentage) {
        sprite.GradientMode     = refSprite.GradientMode;
        sprite.Vertical         = refSprite.Vertical;
        sprite.SourceValue      = refSprite.SourceValue;
        sprite.DestValue        = refSprite.DestValue;
        sprite.color            = new Color(lightPercentage,lightPercentage,lightPercentage,1.0f);
    }

    private void UpdatePos() {
        // The boulder only moves while its target tile has no power; a solid target that survived
        // is handled on arrival, so this frame does nothing.
        if (targetTile.TilePower == 0) {
            Vector3 targetPos = targetTile.GetWorldPos();
            targetPos.z = _transform.position.z;
            float speedModifier = Time.deltaTime * speed;
            if (moveDirection == TileDirection.TILE_SOUTH)
                speedModifier = Time.deltaTime * 2.0f;
            _transform.position = Vector3.MoveTowards(_transform.position, targetPos, speedModifier);
            // West and east spin in opposite senses around the z axis by 5 × speed degrees per
            // frame, not scaled by deltaTime.
            if (moveDirection != TileDirection.TILE_SOUTH) {
                if (moveDirection == TileDirection.TILE_WEST)
                    _transform.Rotate(Vector3.forward * 5.0f * speed);
                else if (moveDirection == TileDirection.TILE_EAST)
                    _transform.Rotate(-Vector3.forward * 5.0f * speed);
            }
            // Position is sampled after this frame's step so the arrival test below sees it.
            Vector3 objPos = _transform.position;
            // While rolling sideways, a solid tile under the current tile is shaken at half
            // boulder strength on every frame of movement.
            StrataTile southTile = currentTile.GetAdjacentTile(TileDirection.TILE_SOUTH);
            if (southTile != null && southTile.TilePower > 0 && moveDirection != TileDirection.TILE_SOUTH) {
                ShakePropagator.PropagateShake(southTile, TileDirection.TILE_SOUTH, Constants.BOULDER_SHAKE_STRENGTH * 0.5f, Constants.BOULDER_SHAKE_STRENGTH * 0.5f);
            }
            // currentTile switches to the target as soon as the boulder heads toward it, not on
            // arrival.
            UpdateCurrentTile(targetTile);
            if (Mathf.Abs(objPos.x - targetPos.x) < MOVE_TOLERANCE && Mathf.Abs(objPos.y - targetPos.y) < MOVE_TOLERANCE) {
                _transform.position = targetPos;
                // Falling takes priority over continuing sideways; the rolling sound stops once
                // the drop begins.
                if (currentTile.CanFall()) {
                    moveDirection = TileDirection.TILE_SOUTH;
                    targetTile = currentTile.GetAdjacentTile(TileDirection.TILE_SOUTH);
                    Singleton<GameManager>.Instance.AmbientManager.Stop(this.gameObject.GetInstanceID());
                } else {
                    targetTile = currentTile.GetAdjacentTile(moveDirection);
                    if (targetTile == null) {
                        // No tile beyond in the move direction, so the boulder destroys itself by
                        // taking its own full hp.
                        ApplyDamage(hp);
                        return;
                    }
                    // Collision: the boulder loses hp equal to the tile's power, then the tile is
                    // hit for its own full power. Example: a boulder with hp 5 hitting power 3 is
                    // left with hp 2 while the tile takes 3.
                    if (targetTile.TilePower > 0) {
                        ShakePropagator.PropagateShake(targetTile, moveDirection, Constants.BOULDER_SHAKE_STRENGTH,Constants.BOULDER_SHAKE_STRENGTH);
                        ApplyDamage(targetTile.TilePower);
                        targetTile.ApplyDamage(targetTile.TilePower,TileDirection.TILE_NONE);
                        // If the tile still has power, the boulder slams, turns its current cell
                        // into stone and is destroyed; otherwise it rolls on into the emptied tile
                        // on later frames.
                        if (targetTile.TilePower > 0) {
                            Slam();
                            ChangeToTile();
                            Singleton<GameManager>.Instance.SfxManager.Play("TileLand",1.0f);
                            Singleton<GameManager>.Instance.AmbientManager.Stop(this.gameObject.GetInstanceID());
                            Destroy(gameObject);
                        }
                    }
                }
            }
        }
    }

    public void ChangeToTile() {
        // Swaps the boulder's current cell for a BoulderStone prefab loaded from Resources and
        // relinks neighbours. It then clears and re-runs light propagation for every LightSource
        // in the scene, so lit tiles are recalculated with the new tile in place.
        int curRow = currentTile.Row;
        int curCol = currentTile.Col;

        Strata curStrata = Singleton<GameManager>.Instance.CurrentStrata;
        curStrata.ReplaceTile((GameObject)Resources.Load("Prefabs/Tiles/BoulderStone"), curRow, curCol, 0, true);
        curStrata.SetAdjacentTiles(curRow, curCol);
        StrataTile tile = curStrata.GetTile(curRow, curCol);
        tile.UpdateAdjacentReferences();
        foreach (LightSource light in GameObject.FindObjectsOfType<LightSource>()) {
            light.ClearLitTiles();
            StaticCoroutine.DoCoroutine(LightPropagator.PropagateLight(light, light.ParentTile));
        }
        tile.RefreshLights();
    }

    public void CopyColor() {
        if (targetTile == null)
            return;
        // Lighting is copied from the tile south of the target, falling back to the north one;
        // with neither, the sprite keeps its current look.
        StrataTile refTile = targetTile.GetAdjacentTile(TileDirection.TILE_SOUTH);
        if (refTile == null)
            refTile = targetTile.GetAdjacentTile(TileDirection.TILE_NORTH);
        if (refTile == null)
            return;
        sprite.GradientMode = refTile.SpriteRef.GradientMode;
        sprite.AlphaMode = refTile.SpriteRef.AlphaMode;
        sprite.Vertical = refTile.SpriteRef.Vertical;
        sprite.SourceValue = refTile.SpriteRef.SourceValue;
        sprite.DestValue = refTile.SpriteRef.DestValue;
        sprite.color = refTile.SpriteRef.color;
    }

    public void Slam() {
        // Spawns a pooled Slam marker at the bottom centre of the rendered bounds. It fades to
        // clear over 1.75 s and is then returned to Markers, while drifting by a random relative
        // offset and tilting up to 25 degrees either way.
        Vector3 min = sprite.GetComponent<Renderer>().bounds.min;
        Vector3 max = sprite.GetComponent<Renderer>().bounds.max;
        Vector3 instancePos = new Vector3((min.x + max.x) / 2, min.y, this.transform.position.z);
        GameObject slam = PoolManager.Pools["Markers"].prefabs["Slam"].gameObject;
        GameObject slamObj = Singleton<GameManager>.Instance.InstantiatePrefab("Markers", slam, instancePos, Quaternion.identity, null);
        Vector3 target = new Vector3(Random.Range(-0.25f, 0.25f), 0.575f,-0.01f);
        Vector3 rotation = new Vector3(0, 0, Random.Range(-25.0f, 25.0f));
        tk2dSprite slamSprite = slamObj.GetComponent<tk2dSprite>();
        // Colour and angle are reset so each spawned marker starts opaque and upright before its
        // tweens run.
        slamSprite.color = Color.white;
        slamObj.transform.localEulerAngles = Vector3.zero;
        HOTween.To(slamObj.GetComponent<tk2dSprite>(), 1.75f, new TweenParms().Prop("color", Color.clear).OnComplete(()=> Singleton<GameManager>.Instance.DestroyInstance("Markers",slamObj)));
        HOTween.To(slamObj.transform, 0.625f, new TweenParms().Prop("localPosition", target, true).Prop("localEulerAngles", rotation));
    }

    public void Rumble() {
        Vector3 min = sprite.GetComponent<Renderer>().bounds.min;
        Vector3 max = sprite.GetComponent<Renderer>().bounds.max;
        Vector3 instancePos = new Vector3((min.x + max.x) / 2, min.y, this.transform.position.z);
        GameObject rumble = PoolManager.Pools["Markers"].prefabs["Rumble"].gameObject;
        GameObject rumbleObj = Singleton<GameManager>.Instance.InstantiatePrefab("Markers", rumble, instancePos, Quaternion.identity, null);
        float xVal = Random.Range(-0.25f, 0.25f);
        Vector3 target = new Vector3(xVal, 0.575f, -0.01f);
        // The tilt sign follows the drift: xVal ≤ 0 gives +50 degrees, a positive xVal gives −50.
        // The motion lasts 1.25 s against Slam's 0.625 s.
        Vector3 rotation = xVal <= 0 ? new Vector3(0, 0,50.0f) : new Vector3(0, 0, -50.0f);
        tk2dSprite rumbleSprite = rumbleObj.GetComponent<tk2dSprite>();
        rumbleSprite.color = Color.white;
        rumbleObj.transform.localEulerAngles = Vector3.zero;
        HOTween.To(rumbleObj.GetComponent<tk2dSprite>(), 1.75f, new TweenParms().Prop("color", Color.clear).OnComplete(()=> Singleton<GameManager>.Instance.DestroyInstance("Markers",rumbleObj)));
        HOTween.To(rumbleObj.transform, 1.25f, new TweenParms().Prop("localPosition", target, true).Prop("localEulerAngles", rotation));
    }

    #region @interface Function

    private void OnTriggerEnter(Collider other) {
        // Any digger overlapping the boulder takes damage equal to its whole remaining durability,
        // or hp when it has monster attributes, whether or not the boulder is moving.
        Digger digger = other.gameObject.GetComponent<Digger>();
        if (digger != null) {
            if (digger.MonsterAttr == null)
                digger.ApplyDamage(digger.Durability);
            else
                digger.ApplyDamage(digger.Hp);
        }
    }

    #endregion
}
