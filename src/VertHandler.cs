using UnityEngine;

//This script will create handles at each point on the mesh, and allow you to drag the handles around to edit the mesh


//This tag means that this will operate in the editor without pressing play
[ExecuteInEditMode] 
public class VertHandler : MonoBehaviour 
{
	private Mesh mesh;
	private Vector3[] verts;
	private Vector3 vertPos;
	private GameObject[] handles;
	
	void OnEnable()
	{
		mesh = GetComponent<MeshFilter>().sharedMesh;
		verts = mesh.vertices;
		handles = new GameObject[verts.Length];
		int index = 0;
		
		// One handle per vertex, in vertex order; Update matches handles to vertices by index.
		foreach(Vector3 vert in verts)
		{ 	
			vertPos = transform.TransformPoint(vert);
			GameObject handle = new GameObject("Handle");
			handle.transform.position = vertPos;
			handle.transform.parent = transform;
			// The "Handle" tag has to exist in the project's tag list, or this assignment throws.
			handle.tag = "Handle";
			handles[index++] = handle;
			
		}
		
	}
	
	void OnDisable()
	{
		// Removes this object's own handles.
		foreach(GameObject g in handles)
		{
			// Destroy is not allowed outside play mode, so edit-mode cleanup needs
			// DestroyImmediate.
			DestroyImmediate(g);
			
		}
		
		
	}
	
	void Update()
	{
		for(int i=0; i<verts.Length; i++)
		{
			// localPosition is in this object's space, undoing TransformPoint above, so it is a
			// mesh-space vertex again.
			verts[i] = handles[i].transform.localPosition;
			
		}
		
		mesh.vertices = verts;
		mesh.RecalculateBounds();
		mesh.RecalculateNormals();
	}
}
