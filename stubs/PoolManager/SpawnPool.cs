// Stand-in for PoolManager (PathologicalGames): SpawnPool. Accepts any prefab; Spawn reuses a despawned instance
// of the same prefab (its state is not reset) or clones the prefab, and returns it active at the pose under group.
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames {
    public class SpawnPool : MonoBehaviour {
        private readonly Dictionary<Transform, GameObject> prefabOf = new Dictionary<Transform, GameObject>();
        private readonly Dictionary<GameObject, List<Transform>> despawned = new Dictionary<GameObject, List<Transform>>();

        public Transform group { get { return transform; } }

        public Transform Spawn(Transform prefab, Vector3 pos, Quaternion rot) {
            return Spawn(prefab.gameObject, pos, rot);
        }

        public Transform Spawn(GameObject prefab, Vector3 pos, Quaternion rot) {
            List<Transform> idle;
            if (despawned.TryGetValue(prefab, out idle)) {
                idle.RemoveAll(t => t == null);
                if (idle.Count > 0) {
                    Transform inst = idle[idle.Count - 1];
                    idle.RemoveAt(idle.Count - 1);
                    inst.SetParent(group, true);
                    inst.position = pos;
                    inst.rotation = rot;
                    inst.gameObject.SetActive(true);
                    return inst;
                }
            }
            GameObject clone = (GameObject)Object.Instantiate(prefab, pos, rot);
            Transform created = clone.transform;
            created.SetParent(group, true);
            clone.SetActive(true);
            prefabOf[created] = prefab;
            return created;
        }

        // Deactivates the instance and keeps it for the next Spawn of its prefab.
        public void Despawn(Transform instance) {
            GameObject prefab;
            if (instance == null || !prefabOf.TryGetValue(instance, out prefab)) {
                Debug.LogError("SpawnPool " + name + ": " + (instance == null ? "null" : instance.name) + " not found in SpawnPool");
                return;
            }
            List<Transform> idle;
            if (!despawned.TryGetValue(prefab, out idle)) {
                idle = new List<Transform>();
                despawned[prefab] = idle;
            }
            if (idle.Contains(instance)) return;
            instance.gameObject.SetActive(false);
            idle.Add(instance);
        }
    }
}
