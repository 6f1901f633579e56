// Stand-in for the NGUI user-interface library, written from the game's calls: widgets, labels,
// sprites, panels and bars hold their data; UIEventListener gets or adds the listener; a press on an
// object (sent by the host through UICamera.SimulatePress) delivers OnPress and OnClick as NGUI
// does; position and colour tweens play forward and back; NGUITools adds, destroys and switches
// objects. Nothing is drawn.
using System.Linq;
using UnityEngine;

public class UIRect : MonoBehaviour
{
	public float alpha = 1f;
}

public class UIWidget : UIRect
{
	public Color color = Color.white;
	public int depth;
	public int width = 100;
	public int height = 100;
}

public class UILabel : UIWidget
{
	public enum Effect { None, Shadow, Outline }

	public string text = "";
	public int fontSize = 20;
	public Effect effectStyle;
	public Color effectColor = Color.black;
	public Vector2 effectDistance;
}

public class UISprite : UIWidget
{
	public string spriteName = "";
}

public class UIPanel : UIRect
{
	public Vector4 baseClipRegion;

	public Vector2 GetViewSize() { return new Vector2(baseClipRegion.z, baseClipRegion.w); }
}

public class UIProgressBar : MonoBehaviour
{
	public float value;
}

public class UISlider : UIProgressBar {}

public class UIScrollView : MonoBehaviour
{
	public void ResetPosition() {}
}

public class UITable : MonoBehaviour
{
	public void Reposition() {}
}

public class UIButton : MonoBehaviour
{
	public string normalSprite = "";
	// A disabled button takes no presses.
	public bool isEnabled = true;
}

public class UIEventListener : MonoBehaviour
{
	public delegate void VoidDelegate(GameObject go);
	public delegate void BoolDelegate(GameObject go, bool state);

	public VoidDelegate onClick;
	public BoolDelegate onPress;

	void OnClick()
	{
		if(onClick != null)
			onClick(gameObject);
	}

	void OnPress(bool isPressed)
	{
		if(onPress != null)
			onPress(gameObject, isPressed);
	}

	public static UIEventListener Get(GameObject go)
	{
		return go.GetComponent<UIEventListener>() ?? go.AddComponent<UIEventListener>();
	}
}

public class UICamera : MonoBehaviour
{
	public static GameObject hoveredObject;

	/// <summary>
	/// Host input: a touch going down (pressed) or up on a UI object. Up also clicks, as NGUI does.
	/// Returns false when the object cannot take it (gone, inactive or a disabled button).
	/// </summary>
	public static bool SimulatePress(GameObject go, bool pressed)
	{
		if(go == null || !go.activeInHierarchy || go.GetComponents<UIButton>().Any(b => !b.isEnabled))
			return false;
		hoveredObject = go;
		Engine.SendToObject(go, "OnPress", pressed);
		if(!pressed && go.activeInHierarchy)
			Engine.SendToObject(go, "OnClick");
		return true;
	}
}

public class UITweener : MonoBehaviour
{
	public float duration = 1f;
	// 0 is the start and 1 the end; NGUI tweens run in real time.
	protected float factor;
	private int direction;

	public void PlayForward() { direction = 1; }
	public void PlayReverse() { direction = -1; }

	void Update()
	{
		if(direction == 0)
			return;
		factor = Mathf.Clamp(factor + direction * Time.unscaledDeltaTime / duration, 0f, 1f);
		Apply(factor);
		if(factor == 0f || factor == 1f)
			direction = 0;
	}

	protected virtual void Apply(float t) {}
}

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void Apply(float t) { transform.localPosition = Vector3.Lerp(from, to, t); }
}

public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;

	protected override void Apply(float t)
	{
		UIWidget w = GetComponent<UIWidget>();
		if(w != null)
			w.color = from + (to - from) * t;
	}
}

public class SpringPanel : MonoBehaviour
{
	public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
	{
		go.transform.localPosition = pos;
		return go.GetComponent<SpringPanel>() ?? go.AddComponent<SpringPanel>();
	}
}

public class AnimatedAlpha : MonoBehaviour
{
	public float alpha = 1f;
}

public static class NGUIMath
{
	public static Bounds CalculateAbsoluteWidgetBounds(Transform trans) { return new Bounds(trans.position, Vector3.zero); }
}

public static class NGUITools
{
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = (GameObject)Object.Instantiate(prefab);
		Transform t = go.transform;
		t.parent = parent.transform;
		t.localPosition = Vector3.zero;
		t.localRotation = Quaternion.identity;
		t.localScale = Vector3.one;
		go.layer = parent.layer;
		return go;
	}

	// A destroyed object leaves its parent at once.
	public static void Destroy(Object obj)
	{
		GameObject go = obj as GameObject;
		if(go != null)
			go.transform.parent = null;
		Object.Destroy(obj);
	}

	public static void SetActiveSelf(GameObject go, bool state) { go.SetActive(state); }

	// Switching on also switches on the children when all of them are off.
	public static void SetActive(GameObject go, bool state)
	{
		go.SetActive(state);
		if(state && go.transform.childCount > 0 && go.transform.Cast<Transform>().All(c => !c.gameObject.activeSelf))
			foreach(Transform child in go.transform)
				SetActive(child.gameObject, true);
	}
}
