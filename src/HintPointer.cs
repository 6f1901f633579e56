/*
 * Points an on-screen arrow at no more than one target and hides it once that target is too far
 * from the current digger. Callers offer candidates through SetTarget, which keeps whichever is
 * nearest the digger. While the target is in range, Update slides the arrow up or down toward the
 * target's screen height and turns it. Awake must run before SetTarget because it caches the
 * digger, the range and the sprite.
 */
using UnityEngine;

public class HintPointer: MonoBehaviour {

	[SerializeField]
	Transform target;
	private Digger digger;

	/// <summary>
	/// Detection range in world units: the strata's horizontal interval times
	/// Constants.HINT_TILE_NUM, so an interval of 2 and a count of 5 gives 10.
	/// </summary>
	private float maxDistance;
	/// <summary>
	/// Distance recorded when the target was chosen and refreshed on each UpdateRotation;
	/// IsDetectable compares this cached value rather than measuring again.
	/// </summary>
	private float targetDistance;

	private UISprite sprite;

	private Vector3 origin;
	private float movementRange;
	private Transform _transform;
	public Camera uiCamera;

	//returns true if the refTransform is within interval distance of the digger
	public bool CheckDiggerDistance(Transform refTransform) {
		if(digger == null) {
			digger = Singleton<GameManager>.Instance.CurrentDigger;
			//if still null, then just return false
			if(digger == null) {
				return false;
			}
		}

		Vector2 diggerPos = digger.transform.position;
		Vector2 refTransformPos = refTransform.position;

		float distance = Vector2.Distance(diggerPos, refTransformPos);

		return distance <= maxDistance;
	}

	void Awake()
	{
		_transform = transform;

		digger = Singleton<GameManager>.Instance.CurrentDigger;
		maxDistance = Singleton<GameManager>.Instance.CurrentStrata.Interval.x * Constants.HINT_TILE_NUM;

		sprite = GetComponent<UISprite>();

		origin = _transform.position;
		movementRange = Constants.HINT_MOVE_RANGE;
	}

	void Update()
	{
		if(target != null) {
			if(IsDetectable() == false) {
				target = null;
				sprite.color = new Color(1,1,1,0);
			}
			else {
				UpdateRotation();
			}
		}
	}

	public Transform Target {
		get {
			return target;
		}
	}

	private void UpdateRotation() {
		Vector2 targetPos = Camera.main.WorldToScreenPoint(target.position);
		Vector3 guiPos = uiCamera.ScreenToWorldPoint(new Vector3(targetPos.x, targetPos.y, 0));

		// Vertical offset from the arrow's starting position, clamped to plus or minus
		// movementRange; with a range of 0.3, an offset of -0.5 becomes -0.3 and 0.2 stays 0.2.
		float position = guiPos.y - origin.y;

		if(Mathf.Abs(position) > movementRange) {
			if(position < 0) {
				position = -movementRange;
			}
			else {
				position = movementRange;
			}
		}

		_transform.position = origin + new Vector3(0,position,0);
		// Turns the sprite so its local right axis lies along the vector from the target's
		// UI-space position to the arrow's new position.
		_transform.rotation = Quaternion.FromToRotation(Vector3.right, _transform.position - guiPos);

		targetDistance = GetDistanceFromDigger(target);
	}

	public void SetTarget(Transform newTarget, HintType type) {
		// With no current target, any candidate is taken and the sprite is made opaque. Otherwise
		// a candidate replaces the current one only if it is strictly nearer the digger, so a tie
		// keeps the old target.
		if(target == null) {
			targetDistance = GetDistanceFromDigger(newTarget);
			target = newTarget;
			sprite.color = new Color(1,1,1,1);
			UpdateType(type);
		}
		else {
			float newTargetDistance = GetDistanceFromDigger(newTarget);

			if(newTargetDistance < targetDistance) {
				targetDistance = newTargetDistance;
				target = newTarget;
				UpdateType(type);
			}
		}
	}

	public bool IsDetectable() {
		if(target == null) {
			return false;
		}

		return targetDistance <= maxDistance;
	}

	public float GetDistanceFromDigger(Transform transform) {
		Vector2 diggerPos = digger.transform.position;
		Vector2 transformPos = transform.position;

		return Vector2.Distance(diggerPos, transformPos);
	}

	public void ClearTarget() {
		target = null;
		sprite.color = new Color(1,1,1,0);
	}

	/// <summary>
	/// Recolours the sprite by hint kind; any other HintType leaves the colour unchanged.
	/// </summary>
	private void UpdateType(HintType type) {
		switch(type) {
		case HintType.HINT_PORTAL:
			sprite.color = Color.blue;
			break;

		case HintType.HINT_MONSTER:
			sprite.color = Color.red;
			break;

		case HintType.HINT_TREASURE:
			sprite.color = Color.yellow;
			break;
		}
	}
}
