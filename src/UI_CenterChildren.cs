/*
 * Keeps a group of NGUI widgets centered on this transform, in edit mode too, by shifting every
 * child by the gap between the transform's position and the center of the combined widget bounds.
 */
using UnityEngine;

[ExecuteInEditMode]
public class UI_CenterChildren : MonoBehaviour 
{
	public enum Direction
	{
		None,
		Horizontal,
		Vertical,
		Both
	}
	
	public bool repositionNow;
	public Direction direction = Direction.Both;
	
	//every update, for dynamic menu switching.
	public bool everyFrame = true;
	
	void Start()
	{
		Recenter();
	}
	
	void Update()
	{
		if(everyFrame)
		{
			Recenter();
		}
		
		if(repositionNow)
		{
			// Cleared first so that ticking the inspector flag causes a single recenter.
			repositionNow = false;
			Recenter();
		}
	}
	
	void Recenter()
	{
		if(direction != Direction.None)
		{
			Vector3 parentCenter = NGUIMath.CalculateAbsoluteWidgetBounds(transform).center;
			
			if(direction == Direction.Horizontal || direction == Direction.Both)
			{
				
				// Example: parent at x 5 with bounds centered at 3 gives an offset of 2, moving
				// each child right by 2 in world space.
				float parentOffsetX =  transform.position.x - parentCenter.x;
			
				foreach(Transform child in transform)
				{
					child.Translate(parentOffsetX, 0, 0, Space.World);
				}
			}
			
			if(direction == Direction.Vertical || direction == Direction.Both)
			{
				
				float parentOffsetY =  transform.position.y - parentCenter.y;
			
				foreach(Transform child in transform)
				{
					child.Translate(0, parentOffsetY, 0, Space.World);
				}
			}
		}
	}
}
