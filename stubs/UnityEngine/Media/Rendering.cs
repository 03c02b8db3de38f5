// Stand-in for the Unity engine (renderers, materials, textures, sprites, fonts): keeps what is set;
// nothing is drawn. Downloaded images give their size from the PNG/JPEG header.
using System;

namespace UnityEngine
{
    public class Renderer : Component
    {
        Material m_Material;
        /// <summary>
        /// This array is kept apart from m_Material, so setting one leaves the other unchanged
        /// here, whereas in Unity the single material is the first of the array. The materials
        /// getter also hands out shared materials without making per-renderer instances, unlike
        /// Unity.
        /// </summary>
        Material[] m_Materials = new Material[0];

        public bool enabled { get; set; } = true;
        public string sortingLayerName { get; set; } = "Default";
        public int sortingOrder { get; set; }

        public Material sharedMaterial { get { return m_Material; } set { m_Material = value; } }

        /// <summary>As in Unity, the first read gives this renderer its own copy of the shared material.</summary>
        public Material material
        {
            get
            {
                if (m_Material == null || !m_Material.instance) m_Material = new Material(m_Material) { instance = true };
                return m_Material;
            }
            set { m_Material = value; }
        }

        /// <summary>A copy of the array, as in Unity.</summary>
        public Material[] materials { get { return (Material[])m_Materials.Clone(); } set { m_Materials = value ?? new Material[0]; } }

        /// <summary>Plain: a point at the object's position.</summary>
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;

        /// <summary>The sprite's bounds scaled and moved by the transform (no rotation).</summary>
        public override Bounds bounds
        {
            get
            {
                if (sprite == null) return base.bounds;
                Bounds b = sprite.bounds;
                Vector3 s = transform.lossyScale;
                return new Bounds(transform.position + Vector3.Scale(b.center, s), Vector3.Scale(b.size, new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z))));
            }
        }
    }

    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { }
    public sealed class TrailRenderer : Renderer { }
    [RequireComponent(typeof(ParticleSystem))] public sealed class ParticleSystemRenderer : Renderer { } // always with its system, as in Unity

    public class Material : Object
    {
        internal bool instance;

        public Material(Material source)
        {
            if (source == null) return;
            name = source.name; color = source.color; renderQueue = source.renderQueue; mainTexture = source.mainTexture;
        }

        public Color color { get; set; } = Color.white;
        public int renderQueue { get; set; } = 2000;
        public Texture mainTexture { get; set; }
        /// <summary>
        /// Both texture setters have empty bodies, so offset and scale are dropped here, whereas
        /// Unity stores them on the material's named texture property.
        /// </summary>
        public void SetTextureOffset(string name, Vector2 value) { }
        public void SetTextureScale(string name, Vector2 value) { }
    }

    public class Texture : Object
    {
        public int width { get; internal set; }
        public int height { get; internal set; }
    }

    public sealed class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }

        /// <summary>Takes the size from a PNG or JPEG header; false (size unchanged) if neither.</summary>
        internal bool LoadImage(byte[] data)
        {
            // Only the size changes here and no pixels are decoded, whereas Unity's LoadImage
            // decodes the image into the texture.
            int w, h;
            if (!ReadSize(data, out w, out h)) return false;
            width = w; height = h;
            return true;
        }

        internal static bool ReadSize(byte[] d, out int w, out int h)
        {
            w = h = 0;
            if (d == null) return false;
            if (d.Length >= 24 && d[0] == 0x89 && d[1] == (byte)'P' && d[2] == (byte)'N' && d[3] == (byte)'G')
            {
                w = (d[16] << 24) | (d[17] << 16) | (d[18] << 8) | d[19];
                h = (d[20] << 24) | (d[21] << 16) | (d[22] << 8) | d[23];
                return true;
            }
            if (d.Length < 4 || d[0] != 0xFF || d[1] != 0xD8) return false;
            for (int i = 2; i + 9 < d.Length;)
            {
                if (d[i] != 0xFF) { i++; continue; }
                byte marker = d[i + 1];
                int len = (d[i + 2] << 8) | d[i + 3];
                if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                {
                    h = (d[i + 5] << 8) | d[i + 6];
                    w = (d[i + 7] << 8) | d[i + 8];
                    return true;
                }
                i += 2 + len;
            }
            return false;
        }
    }

    /// <summary>A quad over a texture area: rect and pivot in pixels, bounds and vertices in units.</summary>
    public sealed class Sprite : Object
    {
        float pixelsPerUnit = 100f;

        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            return new Sprite
            {
                texture = texture, rect = rect, pixelsPerUnit = pixelsPerUnit,
                pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height)
            };
        }

        public Bounds bounds
        {
            get
            {
                var size = new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f);
                var center = new Vector3((rect.width / 2f - pivot.x) / pixelsPerUnit, (rect.height / 2f - pivot.y) / pixelsPerUnit, 0f);
                return new Bounds(center, size);
            }
        }

        public Vector2[] vertices
        {
            get
            {
                Bounds b = bounds;
                return new[] { new Vector2(b.min.x, b.min.y), new Vector2(b.min.x, b.max.y), new Vector2(b.max.x, b.max.y), new Vector2(b.max.x, b.min.y) };
            }
        }

        public ushort[] triangles { get { return new ushort[] { 0, 1, 2, 2, 3, 0 }; } }

        public Vector2[] uv
        {
            get
            {
                float tw = texture != null && texture.width > 0 ? texture.width : Math.Max(1f, rect.width);
                float th = texture != null && texture.height > 0 ? texture.height : Math.Max(1f, rect.height);
                float x0 = rect.x / tw, y0 = rect.y / th, x1 = rect.xMax / tw, y1 = rect.yMax / th;
                return new[] { new Vector2(x0, y0), new Vector2(x0, y1), new Vector2(x1, y1), new Vector2(x1, y0) };
            }
        }
    }

    public enum FontStyle { Normal = 0 }

    public enum TextAnchor { MiddleCenter = 4 }

    public struct CharacterInfo
    {
        public int advance;
    }

    public sealed class Font : Object
    {
        /// <summary>No glyphs are rendered here, so no character info is available.</summary>
        public bool GetCharacterInfo(char ch, out CharacterInfo info)
        {
            info = default(CharacterInfo);
            return false;
        }
    }

    public static class GL
    {
        /// <summary>
        /// Empty body: the plugin callback is never called here, whereas Unity runs it on the
        /// render thread with the event ID.
        /// </summary>
        public static void IssuePluginEvent(IntPtr callback, int eventID) { }
        public static void InvalidateState() { }
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;
    }
}
