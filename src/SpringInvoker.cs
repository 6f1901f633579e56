/*
 * On click, springs the target panel by minus this object's local position, at strength 10.
 */
using UnityEngine;

public class SpringInvoker : MonoBehaviour {
	public GameObject target;

	public void OnClick() {
		Vector3 localPos = target.transform.worldToLocalMatrix.MultiplyPoint3x4(transform.position);
		SpringPanel.Begin(target.gameObject, -localPos, 10);
	}
}
