// Stand-in for the Unity engine, not the engine itself: a plain navmesh without path planning.
// The navmesh is the top faces of the colliders last handed to Bake; faces whose tops differ by at
// most 0.5 and that overlap or share an edge longer than 0.5 are joined into one area. Agents walk
// straight toward their target across their own area only.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.AI
{
    public enum NavMeshPathStatus { PathComplete, PathPartial, PathInvalid }

    public class NavMeshPath
    {
        public NavMeshPathStatus status = NavMeshPathStatus.PathInvalid;
    }

    public struct NavMeshHit
    {
        public Vector3 position;
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;
        const float Epsilon = 1e-3f;

        internal class Piece
        {
            public float x0, x1, z0, z1, y;
            public int area;
        }

        static List<Piece> pieces = new List<Piece>();

        /// <summary>The stand-in's own entry: one piece per collider, replacing the previous navmesh.</summary>
        public static void Bake(IEnumerable<Collider> colliders)
        {
            pieces = colliders.Select(c => new Piece { x0 = c.min.x, x1 = c.max.x, z0 = c.min.z, z1 = c.max.z, y = c.max.y }).ToList();
            var root = Enumerable.Range(0, pieces.Count).ToArray();
            int Find(int i) => root[i] == i ? i : root[i] = Find(root[i]);
            for (int i = 0; i < pieces.Count; i++)
                for (int j = i + 1; j < pieces.Count; j++)
                    if (Joined(pieces[i], pieces[j])) root[Find(i)] = Find(j);
            for (int i = 0; i < pieces.Count; i++) pieces[i].area = Find(i);
        }

        static bool Joined(Piece a, Piece b)
        {
            float ox = Math.Min(a.x1, b.x1) - Math.Max(a.x0, b.x0), oz = Math.Min(a.z1, b.z1) - Math.Max(a.z0, b.z0);
            return Math.Abs(a.y - b.y) <= 0.5f && (ox > Epsilon && oz > Epsilon || ox > -Epsilon && oz > 0.5f || oz > -Epsilon && ox > 0.5f);
        }

        /// <summary>The piece nearest p, and the nearest point on it.</summary>
        internal static Piece Nearest(Vector3 p, out Vector3 point)
        {
            Piece best = null;
            point = p;
            foreach (var piece in pieces)
            {
                var q = new Vector3(Math.Clamp(p.x, piece.x0, piece.x1), piece.y, Math.Clamp(p.z, piece.z0, piece.z1));
                if (best == null || (q - p).sqrMagnitude < (point - p).sqrMagnitude) { best = piece; point = q; }
            }
            return best;
        }

        /// <summary>A piece of the area under the point, the one whose top is nearest y.</summary>
        internal static Piece Under(int area, Vector3 p) => pieces
            .Where(q => q.area == area && p.x >= q.x0 - Epsilon && p.x <= q.x1 + Epsilon && p.z >= q.z0 - Epsilon && p.z <= q.z1 + Epsilon)
            .OrderBy(q => Math.Abs(q.y - p.y)).FirstOrDefault();

        /// <summary>The nearest point of any piece within maxDistance; otherwise false, and the position is p.</summary>
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            bool found = Nearest(sourcePosition, out var point) != null && (point - sourcePosition).magnitude <= maxDistance;
            hit = new NavMeshHit { position = found ? point : sourcePosition };
            return found;
        }
    }

    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f, angularSpeed = 120;
        public bool isStopped;
        public Vector3 velocity { get; set; }
        Vector3 destination;
        bool hasDestination;

        /// <summary>Invalid when the agent is off or the target is not within 1 of the navmesh; complete when
        /// the target's piece is in the area of the agent's own piece, else partial.</summary>
        public bool CalculatePath(Vector3 targetPosition, NavMeshPath path)
        {
            var end = NavMesh.Nearest(targetPosition, out var point);
            path.status = NavMeshPathStatus.PathInvalid;
            if (!isActiveAndEnabled || end == null || (point - targetPosition).magnitude > 1) return false;
            path.status = NavMesh.Nearest(transform.position, out _).area == end.area ? NavMeshPathStatus.PathComplete : NavMeshPathStatus.PathPartial;
            return true;
        }

        public bool SetDestination(Vector3 target)
        {
            destination = target;
            hasDestination = true;
            return true;
        }

        /// <summary>One frame's straight step toward the destination, at the height of the area; a step that
        /// would leave the area is not taken.</summary>
        internal void Step(float deltaTime)
        {
            velocity = Vector3.zero;
            if (!hasDestination || isStopped || !isActiveAndEnabled || deltaTime <= 0) return;
            Vector3 pos = transform.position, d = destination - pos;
            d.y = 0;
            var here = NavMesh.Nearest(pos, out _);
            if (here == null || d.magnitude < 1e-4f) return;
            Vector3 next = pos + d.normalized * Math.Min(speed * deltaTime, d.magnitude);
            var piece = NavMesh.Under(here.area, next);
            if (piece == null) return;
            next.y = piece.y;
            velocity = (next - pos) / deltaTime;
            transform.position = next;
            transform.rotation = Quaternion.LookRotation(d);
        }
    }
}
