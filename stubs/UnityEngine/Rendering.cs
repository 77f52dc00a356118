// Stand-in for the Unity engine (not Unity's code): renderers, sprites, camera, shaders and the Animator; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        private bool m_enabled = true;
        private int m_sortingOrder;
        private string m_sortingLayerName = "Default";
        private Material m_material;

        public bool enabled { get { return m_enabled; } set { m_enabled = value; } }
        public int sortingOrder { get { return m_sortingOrder; } set { m_sortingOrder = value; } }
        public string sortingLayerName { get { return m_sortingLayerName; } set { m_sortingLayerName = value; } }
        public Material material { get { return m_material; } set { m_material = value; } }
    }

    public class SpriteRenderer : Renderer
    {
        private Sprite m_sprite;
        private Color m_color = Color.white;
        private bool m_flipX;

        public Sprite sprite { get { return m_sprite; } set { m_sprite = value; } }
        public Color color { get { return m_color; } set { m_color = value; } }
        public bool flipX { get { return m_flipX; } set { m_flipX = value; } }
    }

    public sealed class Sprite : Object
    {
        private Rect m_rect;

        public Rect rect { get { return m_rect; } }

        // Stand-in overload: a sprite with a name and a pixel rect.
        public static Sprite Create(string name, Rect rect)
        {
            Sprite sprite = new Sprite();
            sprite.name = name;
            sprite.m_rect = rect;
            return sprite;
        }
    }

    public class Texture : Object
    {
        private int m_width;
        private int m_height;

        public int width { get { return m_width; } set { m_width = value; } }
        public int height { get { return m_height; } set { m_height = value; } }
    }

    public sealed class RenderTexture : Texture
    {
        /// <summary>
        /// The depth argument is dropped in this stub; in Unity it sets the precision of the depth
        /// buffer.
        /// </summary>
        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
        }
    }

    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, float> s_globalFloats = new Dictionary<string, float>();

        public static void SetGlobalFloat(string name, float value) { s_globalFloats[name] = value; }

        public static float GetGlobalFloat(string name)
        {
            float value;
            return s_globalFloats.TryGetValue(name, out value) ? value : 0f;
        }
    }

    public class Material : Object
    {
        private Shader m_shader;

        public Material(Shader shader) { m_shader = shader; }

        public Shader shader { get { return m_shader; } set { m_shader = value; } }
    }

    public static class Graphics
    {
        /// <summary>
        /// Both Blit overloads do nothing in this stub, so dest keeps its contents; Unity copies
        /// source into dest, drawing through the material's shader in the second overload.
        /// </summary>
        public static void Blit(Texture source, RenderTexture dest) { }
        public static void Blit(Texture source, RenderTexture dest, Material mat) { }
    }

    // An orthographic camera looking down -z; rotation is ignored.
    public class Camera : Behaviour
    {
        private Rect m_rect = new Rect(0f, 0f, 1f, 1f);
        private bool m_orthographic = true;
        private float m_orthographicSize = 5f;

        public static Camera main
        {
            get
            {
                foreach (GameObject go in Engine.s_objects)
                {
                    if (go.isLive && go.tag == "MainCamera")
                    {
                        foreach (Component c in go.m_components)
                        {
                            if (c is Camera cam && cam.enabled)
                            {
                                return cam;
                            }
                        }
                    }
                }
                return null;
            }
        }

        // Only set while a camera renders, which the stand-in never does.
        public static Camera current { get { return null; } }

        public Rect rect { get { return m_rect; } set { m_rect = value; } }
        public bool orthographic { get { return m_orthographic; } set { m_orthographic = value; } }
        public float orthographicSize { get { return m_orthographicSize; } set { m_orthographicSize = value; } }
        public int pixelWidth { get { return Mathf.RoundToInt(Screen.width * m_rect.width); } }
        public int pixelHeight { get { return Mathf.RoundToInt(Screen.height * m_rect.height); } }
        public float aspect { get { return pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f; } }

        /// <summary>
        /// These conversions use the orthographic formulas whatever orthographic holds, while Unity
        /// projects through a perspective when it is false.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 viewport = new Vector3(
                (position.x - m_rect.x * Screen.width) / Math.Max(1, pixelWidth),
                (position.y - m_rect.y * Screen.height) / Math.Max(1, pixelHeight),
                position.z);
            return ViewportToWorldPoint(viewport);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            Vector3 c = transform.position;
            return new Vector3(
                c.x + (position.x * 2f - 1f) * m_orthographicSize * aspect,
                c.y + (position.y * 2f - 1f) * m_orthographicSize,
                c.z + position.z);
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 c = transform.position;
            return new Vector3(
                (position.x - c.x) / (2f * m_orthographicSize * aspect) + 0.5f,
                (position.y - c.y) / (2f * m_orthographicSize) + 0.5f,
                position.z - c.z);
        }
    }

    public struct AnimatorStateInfo
    {
        private readonly int m_fullPathHash;
        private readonly bool m_loop;
        private readonly float m_normalizedTime;

        internal AnimatorStateInfo(int fullPathHash, bool loop, float normalizedTime)
        {
            m_fullPathHash = fullPathHash;
            m_loop = loop;
            m_normalizedTime = normalizedTime;
        }

        public int fullPathHash { get { return m_fullPathHash; } }
        public bool loop { get { return m_loop; } }
        public float normalizedTime { get { return m_normalizedTime; } }
    }

    // Keeps parameters and triggers; one state whose normalizedTime advances by deltaTime / stateLength each frame.
    public class Animator : Behaviour
    {
        public float stateLength = 1f;
        public bool loop;
        [NonSerialized] public List<string> triggers = new List<string>();
        [NonSerialized] private readonly Dictionary<string, object> m_parameters = new Dictionary<string, object>();
        [NonSerialized] private int m_stateHash;
        [NonSerialized] private float m_normalizedTime;

        public string lastTrigger { get { return triggers.Count > 0 ? triggers[triggers.Count - 1] : null; } }

        public void SetTrigger(string name) { triggers.Add(name); }
        public void SetBool(string name, bool value) { m_parameters[name] = value; }
        public bool GetBool(string name) { return Get(name, false); }

        private T Get<T>(string name, T fallback)
        {
            object value;
            return m_parameters.TryGetValue(name, out value) && value is T t ? t : fallback;
        }

        /// <summary>
        /// The layer argument is ignored in this stub, which keeps one state for all layers; in
        /// Unity it chooses which layer plays the state.
        /// </summary>
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = 0f)
        {
            m_stateHash = stateNameHash;
            m_normalizedTime = normalizedTime;
        }

        /// <summary>
        /// layerIndex is ignored here, so every layer reports the same single state; in Unity each
        /// layer has its own.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo(m_stateHash, loop, m_normalizedTime);
        }

        internal void Advance(float dt)
        {
            m_normalizedTime += stateLength > 0f ? dt / stateLength : 1f;
        }
    }
}

namespace UnityStandardAssets.ImageEffects
{
    using UnityEngine;

    public class ImageEffectBase : MonoBehaviour
    {
        public Shader shader;
        [System.NonSerialized] private Material m_material;

        public Material material
        {
            get
            {
                if (m_material == null)
                {
                    m_material = new Material(shader);
                }
                return m_material;
            }
        }
    }
}
