// Stand-in for the PoolManager object-pool library (PathologicalGames), written from the game's
// calls: a registry of named pools; Spawn reuses a despawned instance or makes a new one and sends
// OnSpawned before it returns; Despawn, now or after a delay, sends OnDespawned and deactivates.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace PathologicalGames
{
	/// <summary>
	/// A registry of named pools, filled by Create or by a named pool's Awake. Spawn hands back a
	/// despawned instance of the prefab, or else a new copy parented under the pool, and then
	/// broadcasts OnSpawned. Despawn broadcasts OnDespawned, deactivates the instance and puts it
	/// back under the pool.
	/// </summary>
	public static class PoolManager
	{
		public static readonly SpawnPoolsDict Pools = new SpawnPoolsDict();
	}

	public class SpawnPoolsDict
	{
		private readonly Dictionary<string, SpawnPool> pools = new Dictionary<string, SpawnPool>();

		// A pool destroyed with its scene is gone from the registry.
		public bool ContainsKey(string poolName)
		{
			SpawnPool pool;
			return pools.TryGetValue(poolName, out pool) && pool != null;
		}

		public SpawnPool this[string key]
		{
			get
			{
				if(!ContainsKey(key))
					throw new KeyNotFoundException("No pool named " + key);
				return pools[key];
			}
		}

		public SpawnPool Create(string poolName)
		{
			GameObject go = new GameObject(poolName + "Pool");
			SpawnPool pool = go.AddComponent<SpawnPool>();
			pool.poolName = poolName;
			Add(pool);
			return pool;
		}

		internal void Add(SpawnPool pool) { pools[pool.poolName] = pool; }
	}

	public class PrefabsDict
	{
		private readonly Dictionary<string, Transform> prefabs = new Dictionary<string, Transform>();

		public Transform this[string key] { get { return prefabs[key]; } }
		public bool ContainsKey(string prefabName) { return prefabs.ContainsKey(prefabName); }
		internal void Add(Transform prefab) { prefabs[prefab.name] = prefab; }
	}

	public class SpawnPool : MonoBehaviour
	{
		public string poolName = "";
		// The prefabs a pool made in a prefab starts with.
		public List<Transform> prefabList = new List<Transform>();
		public PrefabsDict prefabs = new PrefabsDict();
		private readonly Dictionary<Transform, List<Transform>> instances = new Dictionary<Transform, List<Transform>>();
		private readonly HashSet<Transform> despawned = new HashSet<Transform>();

		public bool dontDestroyOnLoad
		{
			// The getter reads false here even after true was set, and setting false does nothing,
			// unlike the library, whose property returns the stored value.
			get { return false; }
			set
			{
				if(value)
					DontDestroyOnLoad(gameObject);
			}
		}

		void Awake()
		{
			foreach(Transform prefab in prefabList)
				prefabs.Add(prefab);
			if(poolName != "")
				PoolManager.Pools.Add(this);
		}

		public Transform Spawn(GameObject prefab) { return Spawn(prefab, prefab.transform.position, prefab.transform.rotation); }

		public Transform Spawn(GameObject prefab, Vector3 pos, Quaternion rot)
		{
			List<Transform> list;
			if(!instances.TryGetValue(prefab.transform, out list))
			{
				instances[prefab.transform] = list = new List<Transform>();
				if(!prefabs.ContainsKey(prefab.name))
					prefabs.Add(prefab.transform);
			}
			list.RemoveAll(t => t == null);
			Transform inst = list.FirstOrDefault(t => despawned.Contains(t));
			despawned.Remove(inst);
			if(inst == null)
			{
				inst = ((GameObject)Instantiate(prefab, pos, rot)).transform;
				inst.parent = transform;
				list.Add(inst);
			}
			else
			{
				inst.position = pos;
				inst.rotation = rot;
				inst.gameObject.SetActive(true);
			}
			Engine.Broadcast(inst.gameObject, "OnSpawned", this);
			return inst;
		}

		public void Despawn(Transform instance)
		{
			if(!instances.Values.Any(l => l.Contains(instance)))
			{
				Debug.Log(poolName + " pool: " + instance.name + " was not spawned here");
				return;
			}
			if(!despawned.Add(instance))
				return;
			Engine.Broadcast(instance.gameObject, "OnDespawned", this);
			instance.gameObject.SetActive(false);
			// Back under the pool, where despawned instances wait.
			if(instance.parent != transform)
				instance.parent = transform;
		}

		public void Despawn(Transform instance, float seconds) { StartCoroutine(DespawnLater(instance, seconds)); }

		private IEnumerator DespawnLater(Transform instance, float seconds)
		{
			yield return new WaitForSeconds(seconds);
			if(instance != null)
				Despawn(instance);
		}
	}
}
