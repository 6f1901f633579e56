/*
 * Each LateUpdate, makes this object follow a target object, adding an offset. Targets not on the
 * DiggerUI layer are projected from the main camera's view into uiCamera's world space.
 */
using UnityEngine;
using PathologicalGames;

public class UIAttacher : MonoBehaviour {

    [SerializeField] Camera uiCamera = null;
    [SerializeField] GameObject targetObj = null;

    Transform _transform;
    Transform targetTransform;
    public Vector3 offset;
    public string targetObjName;

    void Awake ()
    {
        _transform = this.transform;
        // This resets any inspector value, so an offset meant to stick must be assigned after
        // Awake, as AddArrow does.
        offset = Vector2.zero;
        if (targetObj != null)
            targetTransform = targetObj.transform;
    }

    public GameObject TargetObj
    {
        set
        {
            // targetTransform is cached here, or in Awake for a target assigned in the inspector.
            targetObj = value;
            this.targetTransform = targetObj.transform;
        }
        get
        {
            return targetObj;
        }
    }

    public Camera UICamera
    {
        set
        {
            uiCamera = value;
        }
        get
        {
            return uiCamera;
        }
    }
    
    void LateUpdate ()
    {
        // Nothing moves until both the target and the UI camera are set.
        if (targetObj == null || uiCamera == null)
            return;

        Vector3 dest = targetTransform.position;

        if (targetObj.layer != LayerMask.NameToLayer ("DiggerUI")) {
            Vector3 temp = Camera.main.WorldToScreenPoint(targetObj.transform.position);
            // Main-camera screen point, with depth 0, converted into UI-camera world space.
            dest = uiCamera.ScreenToWorldPoint(new Vector3(temp.x, temp.y, 0));
        }

        // The offset is in UI-camera world units and is added after the projection.
        _transform.position = dest + this.offset;
    }
}
