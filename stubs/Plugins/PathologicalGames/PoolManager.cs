// Stand-in for PathologicalGames' PoolManager: named pools that spawn blank placeholder objects (the effects are missing art) and reuse despawned ones.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
    public static class PoolManager
    {
        /// <summary>Every live SpawnPool by its poolName.</summary>
        public static readonly Dictionary<string, SpawnPool> Pools = new Dictionary<string, SpawnPool>();
    }

    public class SpawnPool : MonoBehaviour
    {
        public string poolName = "pool";
        readonly List<Transform> despawned = new List<Transform>();

        void Awake()
        {
            PoolManager.Pools[poolName] = this;
        }

        void OnDestroy()
        {
            SpawnPool p;
            if (PoolManager.Pools.TryGetValue(poolName, out p) && p == this)
                PoolManager.Pools.Remove(poolName);
        }

        /// <summary>A despawned object of that name made active again, or a new empty one under the pool.</summary>
        public Transform Spawn(string prefabName, Vector3 pos, Quaternion rot)
        {
            despawned.RemoveAll(t => t == null);
            Transform inst = despawned.Find(t => t.name == prefabName);
            if (inst != null)
                despawned.Remove(inst);
            else
                inst = new GameObject(prefabName).transform;
            inst.parent = transform;
            inst.position = pos;
            inst.rotation = rot;
            inst.gameObject.SetActive(true);
            return inst;
        }

        /// <summary>Deactivates the object after delay seconds and keeps it for reuse.</summary>
        public void Despawn(Transform instance, float delay)
        {
            StartCoroutine(DespawnLater(instance, delay));
        }

        IEnumerator DespawnLater(Transform instance, float delay)
        {
            yield return new WaitForSeconds(delay);
            if (instance == null || despawned.Contains(instance))
                yield break;
            instance.gameObject.SetActive(false);
            instance.parent = transform;
            despawned.Add(instance);
        }
    }
}
