using System;
using UnityEngine;

using Holoville.HOTween;
using Holoville.HOTween.Core;

/// <summary>
/// Attached to the Main Camera. Handles adjusting the camera such that the entirety of the stage and the digger is visible.
/// </summary>
public class CameraHandler : MonoBehaviour
{
	#region Private Members
	/// <summary>
	/// ACCURACY is never read in the code shown.
	/// </summary>
	private const float ACCURACY = 100.00f;														// truncated values decimal precision
	private const float TOLERANCE = 0.009f;														// number within which camera view is allowed to range from
    /// <summary>
    /// MARK_VIEWPORT_X is never read in the code shown.
    /// </summary>
    private const float MARK_VIEWPORT_X = 0.5f;
    /// <summary>
    /// Viewport units: with 0.15 the digger must stay between 0.15 and 0.85 on both axes, or Update
    /// keeps moving the camera.
    /// </summary>
    private const float DIGGER_VIEWPORT = 0.15f;												// threshold at which distance from the bottom and to the side of the digger can be before moving the camera
	private const float ADJUST_SPEED = 1.5f;													// camera rate of movement during adjustment
	private const float ADJUST_CAM_INTERVAL = 0.04f;											// time interval between each adjustment attempt

    /// <summary>
    /// Seconds taken by the return and pan tweens in FollowPos and FollowDigger.
    /// </summary>
    private const float RETURN_SPEED = 0.5f;
    /// <summary>
    /// Used both as the SmoothDamp smooth time in UpdatePos and as the world distance at which
    /// FollowDigger counts as done.
    /// </summary>
    private const float FOLLOW_TOLERANCE = 0.05f;
    /// <summary>
    /// Viewport margin for percentTrigger mode: the camera only moves once the target lies outside
    /// the 0.25 to 0.75 box.
    /// </summary>
    private const float MOVE_TOLERANCE = 0.25f;

    [SerializeField]
    private float radiusMultiplier;																// radius give or take from default 1 for lighting angle

    private float sizeRange;                                                                    // max-min for size of orthographic
    private float lightRange;                                                                   // max-min for lighting angle
    private CountdownTimer followTimer;
    /// <summary>
    /// Never set in the code shown, so it stays false unless assigned elsewhere.
    /// </summary>
    private bool percentTrigger;

	// camera offset from target
	private Vector3 offset;
    public float touchDelta;

	// ref to attached Digger script
	private Digger digger;
	private Strata strata;
	private bool lockHorizontal;
	private bool lockVertical;
    private Tweener followTween;
    private GameManager gm;

    private CamViewAnimator viewAnim;

    /// <summary>
    /// Whether or not to remove the offset from the character when adjusting camera
    /// Currently should only be turned on when event triggers pan to certain pos.
    /// And turned off during the start sequence.
    /// </summary>
    public Vector3 startPosOffset;

    [HideInInspector]
    public bool forceZoom;
    [HideInInspector]
    public GameObject boundRef;
    [HideInInspector]
    public Vector3 boundPos;
    [HideInInspector]
    public float prevSize;
    [HideInInspector]
    public Transform _transform;
    [HideInInspector]
    public bool returnMode;
    [HideInInspector]
    public bool follow;
    [HideInInspector]
    public bool forceFollow;
    [HideInInspector]
    public bool lockZoom;
    [HideInInspector]
    public Vector2 prevDist;
    [HideInInspector]
    public Vector2 currentDist;
    [HideInInspector]
    public float speedTouch0;
    [HideInInspector]
    public float speedTouch1;
	#endregion
	#region UnityEngine Overrides
    /// <summary>
    /// Called right after the script has been created.
    /// </summary>
	void OnSpawned() 
	{
        // Both ranges feed UpdateViewSize, which maps a light angle onto an orthographic size.
        sizeRange = Constants.MAX_CAM_SIZE - Constants.MIN_CAM_SIZE;
        lightRange = Constants.MAX_LIGHT_ANGLE - Constants.MIN_LIGHT_ANGLE;
        radiusMultiplier = Constants.CAMERA_RADIUS_MULTIPLIER;
        prevDist = Vector2.zero;
        currentDist = Vector2.zero;
        speedTouch0 = 0;
        speedTouch1 = 0;

        touchDelta = 0;

        // The transform is cached here, so any method that uses _transform fails if called before
        // OnSpawned.
        _transform = transform;

        gm = Singleton<GameManager>.Instance;
        // The strata is cached at spawn. BounceCamera and CheckStrataBounds read gm.CurrentStrata
        // again, so they can see a different strata than this field.
        strata = gm.CurrentStrata;

        offset = new Vector3(Constants.CAM_X_OFFSET, Constants.CAM_Y_OFFSET, Constants.CAM_Z_OFFSET);

        prevSize = GetComponent<Camera>().orthographicSize;
		
		forceFollow = false;

        viewAnim = GetComponent<CamViewAnimator>();

        if(strata.metaLevel)
        {
            // Meta levels use their own vertical offset; the per-strata camOffset is then added on
            // top of either choice.
            offset.y = Constants.CAM_Y_OFFSET_META;
        }

        offset += strata.camOffset;
	}

	void Start ()
    {
        BackgroundParallax.InitCam();
	}
	
	void Update ()
    {
        // While a FollowPos tween runs, Update does nothing, so it cannot fight the tween.
        // forceFollow is only ever set to true in the code shown.
        if (forceFollow)
            return;

        if(followTimer != null)
        {
            followTimer.Update();
            // An idle, attacking or splatting digger brings the camera back at once instead of
            // waiting for the timer. The digger ref must be set before StartFollow is called.
            if (digger.CurrentState is IdleState || digger.CurrentState is AttackState || digger.Anim.CurrentClip.name == "Splat")
            {
                FollowDigger();
                return;
            }
            else if (followTimer.HasElapsed())
            {
                FollowDigger();
                return;
            }
        }

		// updates the Camera to move towards the player if neccessary and checks
		// if viewport is available for another adjust attempt
        if (boundRef == null || returnMode || follow)
            return;

        // if Digger is near the edges, we move towards that edge to give the player enough space
        Vector3 targetPos = new Vector3(boundPos.x + offset.x, boundPos.y + offset.y, _transform.position.z);

        // Uses the viewport position of the digger, not of the bound tile, so the camera keeps
        // adjusting while the digger is near the screen edge even after it has reached the tile.
        Vector3 diggerVPos = GetComponent<Camera>().WorldToViewportPoint(digger._transform.position);
        bool widthWithinView = (diggerVPos.x >= DIGGER_VIEWPORT && diggerVPos.x <= 1-DIGGER_VIEWPORT);
        bool heightWithinView = (diggerVPos.y >= DIGGER_VIEWPORT && diggerVPos.y <= 1-DIGGER_VIEWPORT);
        bool diggerWithinView = widthWithinView && heightWithinView;

        if (Vector3.Distance(_transform.position, targetPos) <= TOLERANCE && diggerWithinView)
        {
            return;
        }

        // Speed scales with distance, so the camera slows as it nears the target. Example: 2 units
        // away gives 3 units per second.
        float speed = ADJUST_SPEED * Vector2.Distance(_transform.position, targetPos);

        if (percentTrigger)
        {
            Vector3 viewPos = Camera.main.WorldToViewportPoint(targetPos);

            if (viewPos.x >= MOVE_TOLERANCE && viewPos.x <= 1-MOVE_TOLERANCE && viewPos.y >= MOVE_TOLERANCE && viewPos.y <= (1-MOVE_TOLERANCE))
            {
                speed = 0f;
            }
            else
            {
                speed = ADJUST_SPEED;
            }
        }           

        // MoveTowards never overshoots, so once the target is reached the camera stays on it.
        _transform.position = Vector3.MoveTowards(_transform.position, targetPos, Time.deltaTime * speed);
	}
    #endregion

    public void BounceCamera()
    {
        if(gm.CurrentStrata.metaLevel)
        {
            return;
        }
        // Input stays in GUI mode until the bounce ends. It is only cleared here when no quest
        // panel is shown; otherwise the panel clears it.
        StrataHUDManager.GUI_INPUT_MODE = true;

        if (strata.Quests != null && strata.Quests.Length > 0 && !strata.AllQuestsResolved())
        {
            gm.StrataHud.ShowQuests();
        }

        // Runs independent of time scale so the bounce plays even while the game is paused.
        HOTween.To(_transform, Constants.CAM_BOUNCE_TIME, new TweenParms()
            .Prop("position", digger._transform.position + offset)
            .Ease(EaseType.EaseOutBounce)
            .UpdateType(UpdateType.TimeScaleIndependentUpdate)
            .OnComplete(() => 
            { 
            if (strata.Quests == null || strata.Quests.Length <= 0 || strata.AllQuestsResolved()) 
                            {
                                gm.StrataHud.ShowMainPanel(); 
                                StrataHUDManager.GUI_INPUT_MODE = false;
                            }
            }));
    }

    #region Public Accessors
    /// <summary>
    /// Assigns a ref to the Digger
    /// </summary>
    public Digger DiggerRef
	{
		get { return digger; }
		set { digger = value; }
	}     
    #endregion

    public bool CheckCameraInput()
    {
        if(lockZoom)
        {
            return false;
        }

        if (Input.touchCount == 2)
        {
            if (Input.GetTouch(0).phase == TouchPhase.Moved)
            {
                if (Input.GetTouch(1).phase == TouchPhase.Moved)
                {
                    // Finger spread now, compared with the spread one frame earlier, rebuilt from
                    // each touch's deltaPosition.
                    currentDist = Input.GetTouch(0).position - Input.GetTouch(1).position;
                    prevDist = (Input.GetTouch(0).position - Input.GetTouch(0).deltaPosition) -
                                        (Input.GetTouch(1).position - Input.GetTouch(1).deltaPosition);

                    touchDelta = currentDist.magnitude - prevDist.magnitude;

                    // Pixels per second for each finger. A deltaTime of 0 gives infinity or NaN
                    // here.
                    speedTouch0 = Input.GetTouch(0).deltaPosition.magnitude / Input.GetTouch(0).deltaTime;
                    speedTouch1 = Input.GetTouch(1).deltaPosition.magnitude / Input.GetTouch(1).deltaTime;
                    
                    if( speedTouch0 > Constants.MIN_PINCH_SPEED && speedTouch1 > Constants.MIN_PINCH_SPEED)
                    {

                        // A spread change of at most 1 minus the variance counts as a pinch in and
                        // makes the view bigger; anything else makes it smaller, in fixed
                        // ZOOM_SPEED steps.
                        if (touchDelta + Constants.PINCH_DIST_VARIANCE <= 1)
                        {
                            // zoom in near max zoom
                            GetComponent<Camera>().orthographicSize = Mathf.Clamp(GetComponent<Camera>().orthographicSize + Constants.ZOOM_SPEED, Constants.MIN_PINCH_SIZE, Constants.MAX_PINCH_SIZE);
                        }
                        else
                        {
                            // zoom out near min zoom
                            GetComponent<Camera>().orthographicSize = Mathf.Clamp(GetComponent<Camera>().orthographicSize - Constants.ZOOM_SPEED, Constants.MIN_PINCH_SIZE, Constants.MAX_PINCH_SIZE);
                        }
                        // The camera's scale follows its orthographic size, so children scale with
                        // the view. ViewSize and UpdateViewSize keep the same rule.
                        _transform.localScale = new Vector3(GetComponent<Camera>().orthographicSize, GetComponent<Camera>().orthographicSize, 1);

                    }

                    // Any two-finger move switches to follow mode, even one too slow to zoom,
                    // which stops the bound-tile adjust in Update.
                    follow = true;
                    UpdatePos();
                    return true;
                }
            }
        }
        return false;
    }

    public void UpdateViewSize(float angle)
    {
        float prevSize = GetComponent<Camera>().orthographicSize;

        // Maps the angle onto 0..1 over the light range. Example: with a 0..90 range, 45 gives 0.5
        // and a size halfway up, before the radius multiplier.
        float luminancePercentage = (angle - Constants.MIN_LIGHT_ANGLE) / lightRange;
        // A multiplier above 1, or an angle outside the range, can give a size outside
        // MIN/MAX_CAM_SIZE; no clamp is applied.
        float newSize = Constants.MIN_CAM_SIZE + (sizeRange * luminancePercentage * radiusMultiplier);

        if(newSize != prevSize)
        {
            GetComponent<Camera>().orthographicSize = newSize;

            _transform.localScale = new Vector3(GetComponent<Camera>().orthographicSize, GetComponent<Camera>().orthographicSize, 1);
        }
    }

    public float ViewSize
    {
        get { return GetComponent<Camera>().orthographicSize; }
        set {
            GetComponent<Camera>().orthographicSize = value;
            _transform.localScale = new Vector3(GetComponent<Camera>().orthographicSize, GetComponent<Camera>().orthographicSize, 1);
        }
    }

    /// <summary>
    /// Moves the camera to follow the character
    /// </summary>
	public void InitPos()
	{
		// Snaps straight to the digger. UpdatePos only moves the camera further when follow is
		// set, and ignores its argument.
		_transform.position = digger._transform.position + offset;
		
		UpdatePos(true);
	}

	/// <summary>
	/// Check if strata has to be limited horizontally by the render bounds
	/// </summary>
	public void CheckStrataBounds()
	{
		// _transform of the Camera
		Vector3 cameraPos = _transform.position;
		Strata strata = gm.CurrentStrata;
		
		StrataTile firstTile = strata.GetTile(0, 0);
		StrataTile lastTile = strata.GetTile(0, strata.ColNum - 1);
		
		// Viewport x of the left edge of the first column and the right edge of the last column in
		// row 0.
		Vector3 firstTileBounds = GetComponent<Camera>().WorldToViewportPoint(firstTile.GetComponent<Renderer>().bounds.min);
		Vector3 lastTileBounds = GetComponent<Camera>().WorldToViewportPoint(lastTile.GetComponent<Renderer>().bounds.max);
		
		// if both ends of the triangle are available, it exceeds our viewport and therefore needs to become centered
		if (firstTileBounds.x >= 0 && lastTileBounds.x <= 1) 
		{
			// When the whole width fits on screen, the camera centres on the middle column and
			// horizontal tracking is turned off.
			lockHorizontal = true;
			
			// distance of the triangle may be odd or even -> we need to separate centering for those cases
			if (strata.ColNum % 2 == 1) 
			{
				cameraPos.x = strata.GetTile(0, strata.ColNum / 2).GetWorldPos().x;
			} 
			else 
			{
				// With an even column count there is no middle tile, so the camera centres half an
				// interval right of the left middle tile. Example: 6 columns gives column 2 plus
				// half an interval.
				cameraPos.x = strata.GetTile(0, strata.ColNum / 2 - 1).GetWorldPos().x + (strata.Interval.x / 2);
			}
		} 
		else 
		{
			lockHorizontal = false;
		}
		
		StrataTile floor = strata.GetTile(strata.RowNum - 1, digger.CurrentTile.Col);
		Vector3 floorBounds = floor.GetComponent<Renderer>().bounds.min;
		
		Vector3 screenMin = GetComponent<Camera>().ViewportToWorldPoint(Vector3.zero);
		Vector3 orthoFloor = GetComponent<Camera>().WorldToViewportPoint(floorBounds);

		
		// check if the bottom of the triangle pokes the bottom edge of the view
		if (orthoFloor.y >= 0) 
		{
			lockVertical = true;
			// Raises the camera by the gap so the bottom edge of the view lines up with the bottom
			// of the floor tile.
			cameraPos.y += (floorBounds.y - screenMin.y);
		} 
		else 
		{
			lockVertical = false;
		}
		
		_transform.position = cameraPos;
	}
	
	/// <summary>
	/// Updates the camera position
	/// </summary>
	/// <param name='adjust'>Indicates whether it shall be adjusted or not</param>
	public void UpdatePos(bool adjust = false)
	{
        if (follow)
        {
            Vector3 currentVelocity = Vector3.zero;

            Vector3 digPos = digger._transform.position + offset;

            // The velocity starts at zero on every call, so each call moves only part of the way
            // toward the digger; it is called again on each pinch frame.
            _transform.position = Vector3.SmoothDamp(_transform.position, digPos, ref currentVelocity, FOLLOW_TOLERANCE);
        }
    }

    //DEPRECATED
    public void OldUpdatePos(bool adjust = false)
    {
        if (digger.CurrentTile == null)
        {
            return;
        }

        if (digger.CurrentState is JumpState)
        {
            adjust = true;
        }
        
        StrataTile pivotTile = null;
        Vector3 worldSpacePos = Vector3.zero;
        
        // our projected world-space of our first _transform
        Vector3 newPos = _transform.position;
        
        Vector3 viewPos = Vector3.zero;
        
        bool setWest = false;
        bool setEast = false;
        
        if (!lockHorizontal)
        {
            // check upper right corner of triangle
            if (adjust || digger.MoveDirection == TileDirection.TILE_EAST || digger.MoveDirection == TileDirection.TILE_WEST)
            {
                // should remain high accuracy in both editor and mobile
                // to prevent camera lock skipping during updates

                // only checking the viewport x value for east and west lock, multiple viewport y values
                // can make the camera lock unnecessarily

                pivotTile = strata.GetTile(digger.CurrentTile.Row, strata.ColNum - 1);
                worldSpacePos = pivotTile.GetComponent<Renderer>().bounds.max;
                viewPos = GetComponent<Camera>().WorldToViewportPoint(worldSpacePos);

                // Truncates to three decimals so tiny float changes do not flip the lock from
                // frame to frame.
                viewPos.x = (int)(viewPos.x * 1000f) / 1000f;

                // account for tolerance when right side of tile is slightly offscreen due to failed
                // view restoration, which will lock the east side
                if(viewPos.x > 1.0f && viewPos.x <= 1 + TOLERANCE)
                {
                    viewPos.x = 1.0f;
                }

                if (viewPos.x >= 0 && viewPos.x <= 1)
                {
                    if (this._transform.position.x <= digger._transform.position.x)
                    {                        
                        if (adjust)
                        {

                            Vector3 screenPos = GetComponent<Camera>().WorldToScreenPoint(worldSpacePos);
                            // Shifts by half a screen so the right edge of the last tile sits at
                            // the screen edge.
                            newPos.x = GetComponent<Camera>().ScreenToWorldPoint(new Vector3(
                                (screenPos.x - Screen.width / 2), screenPos.y, screenPos.z)).x;
                        }


                        setEast = true;
                    }
                }

                pivotTile = strata.GetTile(digger.CurrentTile.Row, 0);
                worldSpacePos = pivotTile.GetComponent<Renderer>().bounds.min;
                viewPos = GetComponent<Camera>().WorldToViewportPoint(worldSpacePos);

                viewPos.x = (int)(viewPos.x * 1000f) / 1000f;
                // vpos -0.01 without is off
                // to prevent camera lock skipping during updates
                if (viewPos.x < 0 && viewPos.x >= -TOLERANCE)
                {
                    viewPos.x = 0;
                }

                // check upper left corner of triangle
                if (viewPos.x >= 0 && viewPos.x <= 1)
                {
                    if (this._transform.position.x >= digger._transform.position.x)
                    {
                        if (adjust)
                        {
                            Vector3 screenPos = GetComponent<Camera>().WorldToScreenPoint(worldSpacePos);
                            newPos.x = GetComponent<Camera>().ScreenToWorldPoint(new Vector3(
                                (Screen.width / 2 + screenPos.x), screenPos.y, screenPos.z)).x;
                        }
                        
                        setWest = true;
                    }
                }
                
                // could not sync when either of the ends were available -> stay on the player
                if (!setEast && !setWest)
                {
                    newPos.x = digger._transform.position.x + offset.x;
                }
            }
        }
        
        if (!lockVertical)
        {
            pivotTile = strata.GetTile(strata.RowNum - 1, digger.CurrentTile.Col);
            
            worldSpacePos = pivotTile.GetComponent<Renderer>().bounds.min;
            viewPos = GetComponent<Camera>().WorldToViewportPoint(worldSpacePos);

            // check bottom corner of triangle
            if (viewPos.y < 0 || (viewPos.y >= 0 && digger._transform.position.y + Constants.CAM_Y_OFFSET > _transform.position.y))
            {
                newPos.y = digger._transform.position.y + offset.y;
            }
        }

        newPos.z = digger._transform.position.z + offset.z;
        _transform.position = newPos;
	}
	
	/// <summary>
	/// Moves the camera to focus on the provided object
	/// </summary>
	/// <param name='boundRef'>Object to focus on</param>
	public void FollowTile(GameObject boundRef)
	{
        if (followTween != null)
            followTween.Kill();

        // Keeps the size from before the first pan, so panning from one tile to another does not
        // overwrite it.
        if (this.boundRef == null)
        {
            prevSize = GetComponent<Camera>().orthographicSize;
        }

        returnMode = false;
		this.boundRef = boundRef;
        boundPos = this.boundRef.transform.position;
    }

    public void FollowPos(Vector3 pos, VoidDelegate postRoutine = null)
    {
		forceFollow = true;
		followTimer = null;
        if (followTween != null)
        {
            followTween.Kill();
        }

        // Takes over the camera until some other code clears forceFollow. This tween ignores time
        // scale.
        followTween = HOTween.To(_transform, RETURN_SPEED,
		                new TweenParms()
                        .Prop("position", pos)
                        .UpdateType(UpdateType.TimeScaleIndependentUpdate)
                        .OnComplete(() => {
 				                        if (postRoutine != null)
 				                            postRoutine();
 			                }));
    }

    public void FollowDigger()
    {
		followTimer = null;

        if (!follow)
        {
            returnMode = true;
            boundRef = null;
        
			// The distance checks in the callbacks compare the live positions.
            followTween = HOTween.To(_transform, RETURN_SPEED,
                                     new TweenParms().Prop("position", digger._transform.position + offset)
                                                    .Ease(EaseType.Linear)
                                                    .OnUpdate(() =>
                                                    {
                                                        if (Vector2.Distance(digger._transform.position + offset, _transform.position) <= FOLLOW_TOLERANCE)
                                                        {
                                                            PostFollowRoutine();
                                                            followTween.Kill();
                                                        }
                                                    })
                                                    .OnComplete(() =>
                                                    {
                                                        // If still far away and the digger is not moving,
                                                        // the method runs again from the start. It only
                                                        // tweens while follow is false.
                                                        if (Vector2.Distance(digger._transform.position + offset, _transform.position) > FOLLOW_TOLERANCE && !(digger.CurrentState is MoveState))
                                                        {
                                                            FollowDigger();
                                                        }
                                                        else
                                                        {
                                                            PostFollowRoutine();
                                                        }
                                                    })
                                    );
        }
    }

    public void PostFollowRoutine()
    {
        follow = true;
        returnMode = false;
    }

    /// <summary>
    /// Starts the following countdown timer.
    /// </summary>
	public void StartFollow(PathDrawMode drawMode)
	{
		// Other draw modes leave the current timer as it is.
		switch(drawMode)
		{
		case PathDrawMode.DISTANT_TAP:
			followTimer = new CountdownTimer(Constants.CAM_RET_WAIT_TAP);
			break;
		case PathDrawMode.SWIPE_NEW:
		case PathDrawMode.SWIPE_APPEND:
			followTimer = new CountdownTimer(Constants.CAM_RET_WAIT_SWIPE);
			break;
		}
	}

    /// <summary>
    /// Animates the view.
    /// </summary>
    public void AnimateView()
    {
        // Turns off pinch zoom. Nothing shown here turns it back on.
        lockZoom = true;
        viewAnim.Animate(this, Constants.EXPLODE_ZOOM_DURATION);
    }
}
