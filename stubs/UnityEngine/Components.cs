/*
 * Stand-in for the game engine's audio, rendering, particle, physics and gizmo parts (namespace
 * UnityEngine). Nothing is heard or drawn: each keeps what a script did to it so that it can be
 * read back.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum AudioRolloffMode { Linear, Logarithmic }

    public class AudioClip : Object
    {
        public float length { get; private set; }

        // HOST: makes a clip of lengthSamples at frequency samples a second.
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            // channels and stream are ignored and no sample data is made; a Unity clip keeps its
            // channel count and can be created as a streamed clip.
            return new AudioClip { name = name, length = (float)lengthSamples / frequency };
        }
    }

    public class AudioSource : Component
    {
        public float spatialBlend;
        public bool playOnAwake = true;
        public AudioRolloffMode rolloffMode;
        public AudioClip clip;

        // READ: each clip played, with its volume and the time it started.
        public readonly List<(AudioClip clip, float volume, float time)> Played = new List<(AudioClip, float, float)>();

        public void PlayOneShot(AudioClip clip, float volumeScale) { Played.Add((clip, volumeScale, Time.time)); }
    }

    public static class Shader
    {
        private static readonly Dictionary<string, int> Ids = new Dictionary<string, int>();

        public static int PropertyToID(string name)
        {
            if (!Ids.TryGetValue(name, out int id)) Ids[name] = id = Ids.Count + 1;
            return id;
        }
    }

    public class MaterialPropertyBlock
    {
        internal Dictionary<int, float> Values = new Dictionary<int, float>();

        public void SetFloat(int nameID, float value) { Values[nameID] = value; }

        // READ
        public float GetFloat(int nameID) { return Values.TryGetValue(nameID, out float value) ? value : 0f; }
    }

    public class Renderer : Component
    {
        private Dictionary<int, float> values = new Dictionary<int, float>();

        public bool enabled = true;

        public void GetPropertyBlock(MaterialPropertyBlock properties) { properties.Values = new Dictionary<int, float>(values); }
        public void SetPropertyBlock(MaterialPropertyBlock properties) { values = new Dictionary<int, float>(properties.Values); }
    }

    public class ParticleSystem : Component
    {
        // READ: particles emitted so far.
        public int Emitted;

        public void Emit(int count) { Emitted += count; }
    }

    public struct LayerMask
    {
        private int mask;

        public static implicit operator int(LayerMask layerMask) { return layerMask.mask; }
        public static implicit operator LayerMask(int intVal) { return new LayerMask { mask = intVal }; }
    }

    public struct RaycastHit
    {
        public Vector3 point, normal;
        public float distance;
    }

    public class Collider : Component { }

    // A sphere around its transform's position.
    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
    }

    public static class Physics
    {
        // The nearest sphere the ray enters within maxDistance; a ray that starts inside one
        // passes through it.
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default(RaycastHit);
            bool hit = false;
            Vector3 d = direction.normalized;
            // Only SphereColliders are tested, and an object is skipped only by its own active
            // flag; Unity's raycast tests every collider shape and also skips disabled colliders
            // and those under an inactive parent.
            foreach (SphereCollider s in Engine.Objects.Where(o => o.activeSelf && (layerMask & (1 << o.layer)) != 0).SelectMany(o => o.Components).OfType<SphereCollider>())
            {
                Vector3 oc = origin - s.transform.position;
                float b = Vector3.Dot(oc, d), c = Vector3.Dot(oc, oc) - s.radius * s.radius;
                if (c < 0f || b * b - c < 0f) continue;
                float t = -b - (float)Math.Sqrt(b * b - c);
                if (t < 0f || t > maxDistance || (hit && t >= hitInfo.distance)) continue;
                hit = true;
                hitInfo.distance = t;
                hitInfo.point = origin + d * t;
                hitInfo.normal = (hitInfo.point - s.transform.position).normalized;
            }
            return hit;
        }
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }

        public static Color yellow { get { return new Color(1f, 1f, 0f, 1f); } }
        public static Color red { get { return new Color(1f, 0f, 0f, 1f); } }
    }

    public static class Gizmos
    {
        public static Color color;

        // READ: what was drawn, with its colour.
        public static readonly List<(Color color, Vector3 from, Vector3 to)> Lines = new List<(Color, Vector3, Vector3)>();
        public static readonly List<(Color color, Vector3 center, float radius)> WireSpheres = new List<(Color, Vector3, float)>();

        public static void DrawLine(Vector3 from, Vector3 to) { Lines.Add((color, from, to)); }
        public static void DrawWireSphere(Vector3 center, float radius) { WireSpheres.Add((color, center, radius)); }
    }
}
