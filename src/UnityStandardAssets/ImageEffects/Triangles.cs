/*
 * Builds and caches meshes holding one triangle per cell of a width-by-height grid, split across
 * several meshes so no mesh exceeds a fixed triangle count. GetMeshes returns the cache when every
 * mesh still exists and the triangle count matches, and otherwise rebuilds. Cleanup destroys the
 * meshes and clears the array. Each triangle has all three vertices at one position; only the
 * corner uv differs, while uv2 carries the cell's normalized grid position.
 */
using System;
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    internal class Triangles {
		/// <summary>
		/// Triangle count the cached meshes were built for, compared in GetMeshes to decide on
		/// reuse.
		/// </summary>
		static int currentTris = 0;
        /// <summary>
        /// Unity's overloaded equality treats destroyed meshes as null, so a destroyed entry forces
        /// a rebuild.
        /// </summary>
        static bool HasMeshes () {
            if (meshes == null) {
                return false;
            }
            for (int i = 0; i < meshes.Length; i++) {
                if (null == meshes[i]) {
                    return false;
                }
            }
            return true;
        }

		/// <summary>
		/// Destroys each remaining mesh and drops the array, so the next GetMeshes call rebuilds
		/// from scratch.
		/// </summary>
		static void Cleanup () {
			if (meshes == null) {
				return;
			}
			
			for (int i = 0; i < meshes.Length; i++) {
				if (null != meshes[i]) {
				    UnityEngine.Object.DestroyImmediate (meshes[i]);
				    meshes[i] = null;
				}
			}
			meshes = null;
		}

        static Mesh[] meshes = null;

        static Mesh[] GetMeshes (int totalWidth, int totalHeight) {
            if (HasMeshes () && currentTris == totalWidth * totalHeight) {				
                return meshes;
            }

            // 21666 triangles times 3 vertices is 64998, below the 65536 vertices a 16-bit index
            // buffer can address.
            int maxTrisPerDrawCall = 21666;
            int trisCount = totalWidth * totalHeight;
			currentTris = trisCount;
            // For example, a 320×200 grid gives 64000 triangles and ceil(64000/21666) = 3 meshes
            // of 21666, 21666 and 20668 triangles.
            int meshCount = Mathf.CeilToInt ((1.0f * trisCount) / (1.0f * maxTrisPerDrawCall));
            meshes = new Mesh[meshCount];

            int i = 0;
            int meshIndex = 0;
            for (i = 0; i < trisCount; i += maxTrisPerDrawCall) {
                // The clamp gives the final chunk only the remaining triangles.
                int tris = Mathf.FloorToInt (Mathf.Clamp (trisCount - i, 0, maxTrisPerDrawCall));

                meshes[meshIndex] = GetMesh (tris, i, totalWidth, totalHeight);
                meshIndex++;
            }

            return meshes;
        }

        static Mesh GetMesh (int triCount, int triOffset, int totalWidth, int totalHeight) {
            Mesh mesh = new Mesh ();
            // DontSave meshes are neither saved nor unloaded automatically, so they persist until
            // Cleanup destroys them.
            mesh.hideFlags = HideFlags.DontSave;

            Vector3[] vertices = new Vector3[triCount * 3];
            Vector2[] uvs = new Vector2[triCount * 3];
            Vector2[] uv2s = new Vector2[triCount * 3];
            int[] triangles = new int[triCount * 3];

            for (int i = 0; i < triCount; i++) {
                int i3 = i * 3;
                int index = triOffset + i;
                // Column and row come from integer modulo and division. For example, width 4,
                // height 2 and index 6 give column 2 and row 1, so x = 0.5 and y = 0.5.
                float x = Mathf.Floor (index % totalWidth) / totalWidth;
                float y = Mathf.Floor (index / totalWidth) / totalHeight;

                // Maps 0..1 to -1..1 at z = 1. The last column and row stop short of +1 because
                // the top value is (n-1)/n.
                Vector3 pos = new Vector3 (x * 2 - 1, y * 2 - 1, 1.0f);
                vertices[i3 + 0] = pos;
                vertices[i3 + 1] = pos;
                vertices[i3 + 2] = pos;

                // The three corners differ only in this uv, which sets them apart while they share
                // a position.
                uvs[i3 + 0] = new Vector2 (0, 0);
                uvs[i3 + 1] = new Vector2 (1, 0);
                uvs[i3 + 2] = new Vector2 (0, 1);

                uv2s[i3 + 0] = new Vector2 (x, y);
                uv2s[i3 + 1] = new Vector2 (x, y);
                uv2s[i3 + 2] = new Vector2 (x, y);

                triangles[i3 + 0] = i3 + 0;
                triangles[i3 + 1] = i3 + 1;
                triangles[i3 + 2] = i3 + 2;
            }

            mesh.vertices = vertices;
            mesh.triangles = triangles;
            mesh.uv = uvs;
            mesh.uv2 = uv2s;

            return mesh;
        }
    }
}
