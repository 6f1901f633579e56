/*
 * Bobs a marker arrow along one tile direction in an endless yoyo tween and can remove it after a
 * timeout. StartBounce sets the rotation and starts the tween, AddTimeOut arms a countdown that
 * Update ticks each frame, and on expiry the post routine runs once before the object is destroyed
 * or handed to GameManager.DestroyInstance under Markers.
 */
using UnityEngine;
using Holoville.HOTween;

public class ArrowBouncer : MonoBehaviour {

	public float offset;
	public float duration;

	public TileDirection direction;
	public VoidDelegate postRoutine;
	
	private CountdownTimer timer;
	private Tweener tweener;

	public void StartBounce()
	{
		Vector3 destPos = Vector3.zero;
        switch (direction)
        {
			case TileDirection.TILE_EAST:
				transform.localEulerAngles = new Vector3(0f, 0f, 180f);
				destPos = new Vector3(offset, 0f, 0f); break;

			case TileDirection.TILE_WEST:
				// West keeps whatever rotation the arrow already has.
				destPos = new Vector3(-offset, 0f, 0f); break;

			case TileDirection.TILE_NORTH:
				transform.localEulerAngles = new Vector3(0f, 0f, -90f);
				destPos = new Vector3(0f, offset, 0f); break;

			case TileDirection.TILE_SOUTH:
				transform.localEulerAngles = new Vector3(0f, 0f, 90f);
				destPos = new Vector3(0f, -offset, 0f); break;
        }

		// With a UIAttacher the tween moves its offset rather than the transform; the relative
		// flag makes destPos a displacement, so offset 0.2 north moves y up 0.2 and back.
		string param = "offset";
		System.Object obj = GetComponent<UIAttacher>();
		if (obj == null)
		{
			param = "position";
			obj = transform;
		}

		tweener = HOTween.To(obj, 
			duration, 
			new TweenParms()
				.Prop(param, destPos, true)
				.Loops(-1, LoopType.Yoyo));
	}

	public void AddTimeOut(float timeout)
	{
		// A timeout of zero or less creates no timer, so the arrow bounces until it is despawned.
		if (timeout > 0f)
			timer = new CountdownTimer(timeout, false);
	}

	private void OnDespawned()
	{
		tweener.Kill(); 
		timer = null;
	}

	private void Update()
	{
		if (timer != null)
		{
			timer.Update();
			if (timer.HasElapsed())
			{
				timer = null;
				if (postRoutine != null)
				{
					postRoutine.Invoke();
					postRoutine = null;
				}

				if (gameObject.layer == LayerMask.NameToLayer("DiggerUI"))
					NGUITools.Destroy(gameObject);
				else
					Singleton<GameManager>.Instance.DestroyInstance("Markers", gameObject, 0f);
			}
		}
	}
}
