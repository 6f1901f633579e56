// Stand-in for Unity's built-in components and assets (UnityEngine): camera maths, colliders and
// plain physics, renderer bounds; lights, sound and GUI textures hold data only.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum LightType { Spot, Directional, Point }

	public class Camera : Behaviour
	{
		/// <summary>
		/// The view maths below always works orthographically, whatever this flag holds, while a
		/// new Unity camera starts in perspective.
		/// </summary>
		public bool orthographic = true;
		public float orthographicSize = 5f;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;
		public Color backgroundColor;

		public float aspect { get { return (float)Screen.width / Screen.height; } }

		// The first enabled camera tagged MainCamera.
		public static Camera main
		{
			get { return Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.gameObject.tag == "MainCamera"); }
		}

		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			return new Vector3((p.x - c.x) / (2f * orthographicSize * aspect) + 0.5f, (p.y - c.y) / (2f * orthographicSize) + 0.5f, p.z - c.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 v)
		{
			Vector3 c = transform.position;
			return new Vector3(c.x + (v.x - 0.5f) * 2f * orthographicSize * aspect, c.y + (v.y - 0.5f) * 2f * orthographicSize, c.z + v.z);
		}

		public Vector3 ViewportToScreenPoint(Vector3 v) { return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z); }

		public Vector3 WorldToScreenPoint(Vector3 p) { return ViewportToScreenPoint(WorldToViewportPoint(p)); }

		public Vector3 ScreenToWorldPoint(Vector3 p) { return ViewportToWorldPoint(new Vector3(p.x / Screen.width, p.y / Screen.height, p.z)); }

		// Orthographic: the ray starts on the camera plane under the point and looks along +z.
		public Ray ScreenPointToRay(Vector3 p) { return new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, 0f)), Vector3.forward); }
	}

	public class Light : Behaviour
	{
		public LightType type = LightType.Spot;
		public float spotAngle = 30f;
		public float range = 10f;
		public float intensity = 1f;
		public Color color = Color.white;
	}

	public class AudioClip : Object
	{
		public float length { get; internal set; }
	}

	public class AudioSource : Behaviour
	{
		public float volume = 1f;
		public bool loop;
		public AudioClip clip;

		public void Play() {}
		public void Stop() {}
		public void PlayOneShot(AudioClip clip, float volumeScale) {}
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) {}
	}

	public class GUITexture : Behaviour
	{
		public Rect pixelInset;
		public Color color;
	}

	public class Material : Object
	{
		public Color color = Color.white;
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		// The size of what is drawn, in local units; the bounds follow the object's world scale.
		public Vector3 size = new Vector3(1f, 1f, 0f);
		private Material instanceMaterial;

		public Material material { get { return instanceMaterial ?? (instanceMaterial = new Material()); } }

		public Bounds bounds
		{
			get
			{
				Vector3 s = transform.lossyScale;
				return new Bounds(transform.position, new Vector3(Math.Abs(s.x * size.x), Math.Abs(s.y * size.y), Math.Abs(s.z * size.z)));
			}
		}
	}

	public class MeshRenderer : Renderer {}

	public class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];

		/// <summary>
		/// Both do nothing here, while Unity recomputes the bounds and normals from the mesh data.
		/// </summary>
		public void RecalculateBounds() {}
		public void RecalculateNormals() {}
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh = new Mesh();
	}

	public class Rigidbody : Component {}

	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;

		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;

		public override Bounds bounds
		{
			get
			{
				Vector3 s = transform.lossyScale;
				return new Bounds(transform.TransformPoint(center), new Vector3(Math.Abs(s.x * size.x), Math.Abs(s.y * size.y), Math.Abs(s.z * size.z)));
			}
		}
	}

	public static class Physics
	{
		public static bool Raycast(Ray ray, out RaycastHit hit)
		{
			RaycastHit[] hits = RaycastAll(ray);
			hit = hits.FirstOrDefault();
			return hits.Length > 0;
		}

		// Rays here look along +z (the orthographic camera), so a hit is a box under the ray's x and y.
		public static RaycastHit[] RaycastAll(Ray ray)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			foreach(Collider c in Object.FindObjectsOfType<Collider>().Where(c => c.enabled))
			{
				Bounds b = c.bounds;
				if(ray.origin.x >= b.min.x && ray.origin.x <= b.max.x && ray.origin.y >= b.min.y && ray.origin.y <= b.max.y && b.max.z >= ray.origin.z)
					hits.Add(new RaycastHit { collider = c, distance = Math.Max(0f, b.min.z - ray.origin.z) });
			}
			return hits.OrderBy(h => h.distance).ToArray();
		}
	}
}
