// Plain stand-in for the Unity engine (5.x API): renderers, materials, animator, particles and the
// camera. Nothing is drawn; the state the scripts set is kept to be read. Written for this project
// so its scripts run under .NET; not the engine's code.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        /// <summary>
        /// Always returns a new shader in this stub; Unity returns null when no shader of that name
        /// exists.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Material : Object
    {
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();

        public Material(string name) { this.name = name; }
        public Material(Shader shader) { name = shader != null ? shader.name : "Material"; }
        public Material(Material source) { name = source.name; colors = new Dictionary<string, Color>(source.colors); }

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public void SetColor(string propertyName, Color value) { colors[propertyName] = value; }
        public Color GetColor(string propertyName) { return colors.TryGetValue(propertyName, out Color c) ? c : Color.white; }
    }

    public class Sprite : Object
    {
        public Sprite(string name) { this.name = name; }
    }

    public class Texture2D : Object
    {
        public Texture2D(string name) { this.name = name; }
    }

    public class TextAsset : Object
    {
        public string text { get; private set; }

        public TextAsset(string name, string text) { this.name = name; this.text = text; }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        Material[] mats;

        public Material material
        {
            // There is no separate shared material here; in Unity this getter hands out a copy of
            // the shared material made for this renderer alone.
            get { if (mats == null || mats.Length == 0) mats = new[] { new Material("Default-Material") }; return mats[0]; }
            set { if (mats == null || mats.Length == 0) mats = new Material[1]; mats[0] = value; }
        }

        public Material[] materials
        {
            get { if (mats == null) mats = new[] { material }; return mats; }
            set { mats = value; }
        }

        internal override void OnCloned()
        {
            if (mats == null) return;
            var copy = new Material[mats.Length];
            for (int i = 0; i < mats.Length; i++) copy[i] = mats[i] != null ? new Material(mats[i]) : null;
            mats = copy;
        }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class LineRenderer : Renderer
    {
        Vector3[] positions = new Vector3[0];
        public bool useWorldSpace = true;

        public int positionCount { get { return positions.Length; } }

        public void SetVertexCount(int count) { System.Array.Resize(ref positions, count); }
        public void SetPosition(int index, Vector3 position) { positions[index] = position; }
        public Vector3 GetPosition(int index) { return positions[index]; }
        /// <summary>
        /// Widths and colours are dropped in this stub, unlike Unity, which keeps them and draws
        /// the line with them.
        /// </summary>
        public void SetWidth(float start, float end) { }
        public void SetColors(Color start, Color end) { }
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        readonly List<string> layers = new List<string> { "Base Layer" };
        readonly Dictionary<int, float> weights = new Dictionary<int, float>();

        /// <summary>
        /// Any name is stored here, while Unity warns and ignores a parameter that its controller
        /// does not define.
        /// </summary>
        public void SetFloat(string name, float value) { parameters[name] = value; }
        public float GetFloat(string name) { return parameters.TryGetValue(name, out object v) && v is float f ? f : 0f; }
        public void SetBool(string name, bool value) { parameters[name] = value; }
        public bool GetBool(string name) { return parameters.TryGetValue(name, out object v) && v is bool b && b; }
        public void SetTrigger(string name) { parameters[name] = true; }
        public void ResetTrigger(string name) { parameters[name] = false; }

        public int GetLayerIndex(string layerName)
        {
            // An unknown layer name is added as a new layer here, while Unity returns -1 for it.
            if (!layers.Contains(layerName)) layers.Add(layerName);
            return layers.IndexOf(layerName);
        }

        public float GetLayerWeight(int layerIndex) { return weights.TryGetValue(layerIndex, out float w) ? w : layerIndex == 0 ? 1f : 0f; }
        public void SetLayerWeight(int layerIndex, float weight) { weights[layerIndex] = weight; }
    }

    public class ParticleSystem : Component
    {
        public float startLifetime = 5f;
        public float startSize = 1f;
        bool playing = true;

        /// <summary>Host: particles emitted by Emit calls, in all.</summary>
        public int EmittedCount { get; private set; }

        public bool isPlaying { get { return playing; } }
        public void Play() { playing = true; }
        public void Stop() { playing = false; }
        public void Emit(int count) { EmittedCount += count; }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;

        public static Camera main
        {
            get
            {
                foreach (GameObject g in GameObject.FindGameObjectsWithTag("MainCamera"))
                {
                    Camera c = g.GetComponent<Camera>();
                    if (c != null && c.enabled) return c;
                }
                return null;
            }
        }

        float Focal { get { return Screen.height * 0.5f / Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); } }

        public Ray ScreenPointToRay(Vector3 position)
        {
            var local = new Vector3(position.x - Screen.width * 0.5f, position.y - Screen.height * 0.5f, Focal);
            return new Ray(transform.position, transform.rotation * local);
        }

        /// <summary>Pixels from the bottom left; z is the depth in front of the camera.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float k = Focal / local.z;
            return new Vector3(Screen.width * 0.5f + local.x * k, Screen.height * 0.5f + local.y * k, local.z);
        }
    }
}
