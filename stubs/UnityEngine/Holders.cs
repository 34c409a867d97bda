// Stand-in for the Unity engine, not the engine itself: plain holders for sound, animation,
// meshes, materials, render textures and UI, with no device behind them.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float pitch = 1;
        public bool loop;
        public bool isPlaying { get; private set; }

        /// <summary>Writes the clip's name to the log; a disabled source stays silent.</summary>
        public void Play()
        {
            if (!isActiveAndEnabled) return;
            isPlaying = true;
            Debug.Log("sound: " + clip?.name);
        }

        public void Stop() => isPlaying = false;
    }

    /// <summary>Stores the values that the scripts set.</summary>
    public class Animator : Behaviour
    {
        [NonSerialized] public Dictionary<string, object> values = new Dictionary<string, object>();
        public void SetFloat(string name, float value) => values[name] = value;
        public void SetTrigger(string name) => values[name] = true;
        public void SetLayerWeight(int layerIndex, float weight) => values["layer " + layerIndex] = weight;
    }

    public class ParticleSystem : Component { }

    public class Mesh : Object
    {
        public Vector3[] vertices;
        public int[] triangles;
        public Vector2[] uv, uv2;
    }

    public class MeshFilter : Component
    {
        public Mesh mesh;
    }

    public class Renderer : Component
    {
        Material shared;
        /// <summary>
        /// Unity gives each renderer its own copy of the material on first read; this stub never
        /// copies, returning the stored material itself and, when none is set, making one with a
        /// null shader.
        /// </summary>
        public Material material { get => shared ?? (shared = new Material(null)); set => shared = value; }
    }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh;
    }

    public class Shader : Object { }

    public class Material : Object
    {
        public Shader shader;
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly Dictionary<string, Vector4> vectors = new Dictionary<string, Vector4>();
        public Material(Shader shader) { this.shader = shader; }
        public void SetFloat(string name, float value) => floats[name] = value;
        public float GetFloat(string name) => floats.TryGetValue(name, out var v) ? v : 0;
        public void SetVector(string name, Vector4 value) => vectors[name] = value;
        public Vector4 GetVector(string name) => vectors.TryGetValue(name, out var v) ? v : default;
    }

    public class RenderTexture : Object { }

    public static class Graphics
    {
        /// <summary>No pixels are drawn.</summary>
        public static void Blit(RenderTexture source, RenderTexture dest, Material mat) { }
    }

    public class CanvasGroup : Component
    {
        public float alpha = 1;
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
    }

    public class Button : Behaviour
    {
        public bool interactable = true;
    }
}
