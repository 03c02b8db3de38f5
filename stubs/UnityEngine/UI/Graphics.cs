// Stand-in for the Unity engine (UnityEngine.UI graphics): keeps what is set; nothing is drawn.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public interface ILayoutElement
    {
        float preferredWidth { get; }
    }

    [RequireComponent(typeof(RectTransform))] // as Unity's: a UI graphic lays out on a RectTransform
    public abstract class Graphic : UIBehaviour
    {
        public Color color { get; set; } = Color.white;
        static Material s_DefaultMaterial;
        Material m_Material;
        /// <summary>As in Unity, a graphic without a material of its own reads the (shared) default UI material.</summary>
        public Material material
        {
            get { return m_Material ?? s_DefaultMaterial ?? (s_DefaultMaterial = new Material(null) { name = "Default UI Material" }); }
            set { m_Material = value; }
        }
        public bool raycastTarget { get; set; } = true;
        protected bool useLegacyMeshGeneration { get; set; } = true;

        public RectTransform rectTransform { get { return transform as RectTransform; } }

        /// <summary>As Unity's: the CanvasRenderer that a graphic requires (added when missing).</summary>
        public CanvasRenderer canvasRenderer
        {
            get { return GetComponent<CanvasRenderer>() ?? gameObject.AddComponent<CanvasRenderer>(); }
        }

        /// <summary>Fades the CanvasRenderer alpha; plain: the target alpha applies at once.</summary>
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            canvasRenderer.SetAlpha(alpha);
        }

        protected virtual void OnPopulateMesh(VertexHelper vh) { vh.Clear(); }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic, ILayoutElement
    {
        public enum Type { Simple }

        float m_FillAmount = 1f;

        public Sprite sprite { get; set; }
        public Sprite overrideSprite { get { return sprite; } }
        public Type type { get; set; }
        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
        public int fillOrigin { get; set; }
        public float preferredWidth { get { return sprite == null ? 0f : sprite.rect.width; } }

        /// <summary>Sizes the rect to the sprite's pixel size.</summary>
        public void SetNativeSize()
        {
            if (sprite != null && rectTransform != null)
                rectTransform.sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height);
        }
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }
    }

    public class Text : MaskableGraphic, ILayoutElement
    {
        string m_Text = "";

        public string text { get { return m_Text; } set { m_Text = value ?? ""; } }
        public Font font { get; set; }
        public int fontSize { get; set; } = 14;
        public float lineSpacing { get; set; } = 1f;
        public bool supportRichText { get; set; } = true;

        /// <summary>Plain estimate: half the font size per character of the longest line.</summary>
        public float preferredWidth
        {
            get
            {
                int longest = 0;
                foreach (var line in m_Text.Split('\n')) longest = System.Math.Max(longest, line.Length);
                return longest * fontSize * 0.5f;
            }
        }

        public float preferredHeight { get { return m_Text.Split('\n').Length * fontSize * lineSpacing; } }
    }

    public abstract class BaseMeshEffect : UIBehaviour
    {
        public abstract void ModifyMesh(VertexHelper vh);
    }

    public class Outline : BaseMeshEffect
    {
        public override void ModifyMesh(VertexHelper vh) { }
    }

    public struct UIVertex
    {
        public Vector3 position;
        public Color32 color;
        public Vector2 uv0;
    }

    /// <summary>Holds a mesh's vertices and triangle indices.</summary>
    public class VertexHelper
    {
        readonly List<UIVertex> verts = new List<UIVertex>();
        readonly List<int> indices = new List<int>();

        public int currentVertCount { get { return verts.Count; } }
        public int currentIndexCount { get { return indices.Count; } }

        public void Clear() { verts.Clear(); indices.Clear(); }
        public void PopulateUIVertex(ref UIVertex vertex, int i) { vertex = verts[i]; }
        public void SetUIVertex(UIVertex vertex, int i) { verts[i] = vertex; }

        public void AddUIVertexStream(List<UIVertex> verts, List<int> indices)
        {
            int start = this.verts.Count;
            this.verts.AddRange(verts);
            foreach (int i in indices) this.indices.Add(start + i);
        }

        /// <summary>One vertex per index, in triangle order.</summary>
        public void GetUIVertexStream(List<UIVertex> stream)
        {
            stream.Clear();
            foreach (int i in indices) stream.Add(verts[i]);
        }
    }
}
