/*
 * Spawns a tutorial panel from a Resources prefab onto the meta or strata HUD, placing it at this
 * object's position plus a camera offset; DestroyPanel later removes it.
 */
using UnityEngine;

public class TutorialInvoker : MonoBehaviour 
{
	public const string TUTORIAL_PREFAB = "Prefabs/HUD/TutorialPanel";
	[HideInInspector]
	public TutorialPanel tutorialPanel;
	[HideInInspector]
	public Transform _transform;

	[HideInInspector]
	public bool invoked;

	public string spriteName;
	public bool oneTime;

	//offsets
	public Vector3 camOffset = new Vector3(Constants.CAM_X_OFFSET, Constants.CAM_Y_OFFSET_META, Constants.CAM_Z_OFFSET);

	void Awake()
	{
		_transform = transform;
	}
	
	public void Invoke()
	{
		// With oneTime set, repeat calls return early; otherwise each call adds another panel and
		// overwrites tutorialPanel.
		if(oneTime && invoked)
		{
			return;
		}
		
		invoked = true;

		GameObject tutorial = null;
		if(GameManager.Instance.CurrentStrata.metaLevel)
		{
			tutorial = GameManager.Instance.MetaHud.AddNewPanel((GameObject) Resources.Load(TUTORIAL_PREFAB));
		}
		else
		{
			tutorial = GameManager.Instance.StrataHud.AddNewPanel((GameObject) Resources.Load(TUTORIAL_PREFAB));
		}

		tutorialPanel = tutorial.GetComponent<TutorialPanel>();

		Vector3 pos = _transform.position;
		// Shifts the spawn point one unit toward negative z before camOffset is added.
		pos.z += -1f;
		tutorialPanel.Init(spriteName, pos + camOffset);
	}
	
	public void DestroyPanel()
	{
		if(tutorialPanel != null)
		{
			tutorialPanel.DestroyRoutine();
		}
	}
}
