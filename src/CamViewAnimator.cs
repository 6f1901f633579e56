using UnityEngine;
using Holoville.HOTween;

public class CamViewAnimator : MonoBehaviour {

	private Camera _camera;
	private CountdownTimer timer;
	private bool returnMode;
	private float prevSize;
	private CameraHandler camHandler;

	private void Awake() {
		_camera = GetComponent<Camera>();
	}

	public void Animate(CameraHandler camHandler, float duration) {
		this.camHandler = camHandler;
		// Size is saved only when no timer is running, so calling again mid-zoom keeps the
		// original size to return to.
		if(timer == null) {
			prevSize = _camera.orthographicSize;
		}
		timer = new CountdownTimer(duration, false);
	}

	private void Update() {
		if(timer != null) {
			timer.Update();
			if(!returnMode) {
				// Grows the size by a fixed step every frame, not scaled by frame time, kept
				// within the pinch limits.
				_camera.orthographicSize = Mathf.Clamp(_camera.orthographicSize + Constants.ZOOM_SPEED * Constants.ZOOM_SPEED_MULTIPLIER, Constants.MIN_PINCH_SIZE, Constants.MAX_PINCH_SIZE); 
			}
			// The first expiry starts a hold period with zoom stopped; the second tweens back to
			// the saved size and then unlocks the handler's zoom.
			if(timer.HasElapsed()) {
				timer = null;
				if(returnMode) {
					returnMode = false;
					HOTween.To(_camera, Constants.CAM_RETURN_DURATION, new TweenParms().Prop("orthographicSize", prevSize)
					          .Ease(EaseType.EaseOutBack).OnComplete(() => { camHandler.lockZoom = false; }));
				}
				else {
					returnMode = true;
					timer = new CountdownTimer(Constants.CAM_RETURN_TIME, false);
				}		
			}
		}
	}
} 
