using UnityEngine;

namespace UnityEngine.AI {
    /// <summary>
    /// Bakes the navmesh from the colliders in its scope: every active collider, or with Children
    /// only those under this object. Each bake replaces the one before.
    /// </summary>
    public class NavMeshSurface : MonoBehaviour {
        public CollectObjects collectObjects = CollectObjects.All;

        public void BuildNavMesh() {
            NavMesh.Bake(collectObjects == CollectObjects.Children ? GetComponentsInChildren<Collider>() : FindObjectsOfType<Collider>());
        }
    }
}
