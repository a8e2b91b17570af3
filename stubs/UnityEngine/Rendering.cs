// Stand-in for the Unity engine: the rendering classes as data holders only (nothing is drawn):
// Renderer, SpriteRenderer, MeshRenderer, Sprite, Texture, Texture2D, Material (named colours,
// floats, textures and texture offsets), SortingLayer, plus the TextAsset asset type. Bounds
// come from the transform's position and scale.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField]
        private bool m_Enabled = true;
        [SerializeField]
        private Material[] m_Materials = new Material[0];
        [SerializeField]
        private int m_SortingOrder;
        [SerializeField]
        private int m_SortingLayerID;
        private bool materialInstanced;

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        public int sortingOrder
        {
            get { return m_SortingOrder; }
            set { m_SortingOrder = value; }
        }

        public int sortingLayerID
        {
            get { return m_SortingLayerID; }
            set { m_SortingLayerID = value; }
        }

        public string sortingLayerName
        {
            get { return SortingLayers.NameOf(m_SortingLayerID); }
            set { m_SortingLayerID = SortingLayers.IdOf(value); }
        }

        /// <summary>This renderer's own copy of its first material (made on first access, as in
        /// Unity).</summary>
        public Material material
        {
            get
            {
                InstanceMaterials();
                return m_Materials[0];
            }
            set
            {
                if (m_Materials == null || m_Materials.Length == 0) m_Materials = new Material[1];
                m_Materials[0] = value;
                materialInstanced = true;
            }
        }

        public Material[] materials
        {
            get
            {
                InstanceMaterials();
                return (Material[])m_Materials.Clone();
            }
            set
            {
                m_Materials = value != null ? (Material[])value.Clone() : new Material[0];
                materialInstanced = true;
            }
        }

        private void InstanceMaterials()
        {
            if (materialInstanced && m_Materials != null && m_Materials.Length > 0) return;
            if (m_Materials == null || m_Materials.Length == 0) m_Materials = new Material[1];
            for (int i = 0; i < m_Materials.Length; i++)
            {
                Material source = m_Materials[i];
                Material copy = source != null ? new Material(source) : new Material("Default-Material");
                copy.name = (source != null ? source.name : "Default-Material") + " (Instance)";
                m_Materials[i] = copy;
            }
            materialInstanced = true;
        }

        /// <summary>World box: centred on the transform, as large as its lossy scale (a unit
        /// mesh).</summary>
        public virtual Bounds bounds
        {
            get { return new Bounds(transform.position, Abs(transform.lossyScale)); }
        }

        internal static Vector3 Abs(Vector3 v)
        {
            return new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z));
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SpriteRenderer : Renderer
    {
        [SerializeField]
        private Sprite m_Sprite;
        [SerializeField]
        private Color m_Color = Color.white;
        [SerializeField]
        private Vector2 m_Size = Vector2.one;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set
            {
                m_Sprite = value;
                if (value != null) m_Size = value.rect.size / value.pixelsPerUnit;
            }
        }

        public Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        public Vector2 size
        {
            get { return m_Size; }
            set { m_Size = value; }
        }

        /// <summary>The sprite's box scaled by the transform; empty without a sprite.</summary>
        public override Bounds bounds
        {
            get
            {
                if (m_Sprite == null) return new Bounds(transform.position, Vector3.zero);
                Bounds local = m_Sprite.bounds;
                return new Bounds(transform.TransformPoint(local.center), Vector3.Scale(local.size, Abs(transform.lossyScale)));
            }
        }
    }

    public class Sprite : Object
    {
        private Texture2D m_Texture;
        private Rect m_Rect;
        private Vector2 m_Pivot;
        private float m_PixelsPerUnit = 100f;

        private Sprite()
        {
        }

        /// <summary>pivot is relative to the rect (0..1); pixelsPerUnit maps pixels to world
        /// units.</summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            if (texture == null) throw new ArgumentNullException("texture");
            if (pixelsPerUnit <= 0f) pixelsPerUnit = 100f;
            Sprite sprite = new Sprite();
            sprite.m_Texture = texture;
            sprite.m_Rect = rect;
            sprite.m_Pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height);
            sprite.m_PixelsPerUnit = pixelsPerUnit;
            sprite.name = texture.name;
            return sprite;
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return Create(texture, rect, pivot, 100f);
        }

        public Texture2D texture { get { return m_Texture; } }
        public Rect rect { get { return m_Rect; } }

        /// <summary>Pivot in pixels from the rect's lower left corner, as in Unity.</summary>
        public Vector2 pivot { get { return m_Pivot; } }

        public float pixelsPerUnit { get { return m_PixelsPerUnit; } }

        /// <summary>Local box in world units around the pivot.</summary>
        public Bounds bounds
        {
            get
            {
                Vector3 size = new Vector3(m_Rect.width / m_PixelsPerUnit, m_Rect.height / m_PixelsPerUnit, 0f);
                Vector3 center = new Vector3((m_Rect.width / 2f - m_Pivot.x) / m_PixelsPerUnit, (m_Rect.height / 2f - m_Pivot.y) / m_PixelsPerUnit, 0f);
                return new Bounds(center, size);
            }
        }
    }

    public class Texture : Object
    {
        [SerializeField]
        private int m_Width;
        [SerializeField]
        private int m_Height;

        protected Texture()
        {
        }

        /// <summary>
        /// Width and height can be assigned here on any texture, Texture2D included; in Unity the
        /// base Texture setters throw NotImplementedException, so assigning width or height on a
        /// Texture2D throws there.
        /// </summary>
        public virtual int width
        {
            get { return m_Width; }
            set { m_Width = value; }
        }

        public virtual int height
        {
            get { return m_Height; }
            set { m_Height = value; }
        }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    public class Material : Object
    {
        private readonly Dictionary<string, object> properties = new Dictionary<string, object>();

        internal Material(string name)
        {
            this.name = name;
        }

        public Material(Material source)
        {
            if (source == null) throw new ArgumentNullException("source");
            name = source.name;
            foreach (KeyValuePair<string, object> pair in source.properties) properties[pair.Key] = pair.Value;
        }

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public Vector2 mainTextureOffset
        {
            get { return GetTextureOffset("_MainTex"); }
            set { SetTextureOffset("_MainTex", value); }
        }

        public void SetTexture(string name, Texture value)
        {
            properties[name] = value;
        }

        public void SetTextureOffset(string name, Vector2 value)
        {
            properties[name + "_Offset"] = value;
        }

        public Vector2 GetTextureOffset(string name)
        {
            object value;
            return properties.TryGetValue(name + "_Offset", out value) && value is Vector2 ? (Vector2)value : Vector2.zero;
        }

        public void SetFloat(string name, float value)
        {
            properties[name] = value;
        }

        public void SetColor(string name, Color value)
        {
            properties[name] = value;
        }

        public Color GetColor(string name)
        {
            object value;
            if (properties.TryGetValue(name, out value) && value is Color) return (Color)value;
            return name == "_Color" ? Color.white : Color.clear;
        }
    }

    public class TextAsset : Object
    {
        private readonly string m_Text;

        public TextAsset() : this(string.Empty)
        {
        }

        public TextAsset(string text)
        {
            m_Text = text ?? string.Empty;
        }

        public string text { get { return m_Text; } }
        public byte[] bytes { get { return System.Text.Encoding.UTF8.GetBytes(m_Text); } }

        public override string ToString()
        {
            return m_Text;
        }
    }

    /// <summary>The sorting layers. The project's layers are not declared here: a name gets an
    /// id the first time it is used (Default is 0).</summary>
    public struct SortingLayer
    {
        private int m_Id;

        public int id { get { return m_Id; } }
        public string name { get { return SortingLayers.NameOf(m_Id); } }

        public static int NameToID(string name)
        {
            return SortingLayers.IdOf(name);
        }
    }

    /// <summary>
    /// An id here is the name's position in order of first use, so the same layer can get a
    /// different id depending on which names were used earlier in the run; in Unity, ids are unique
    /// numbers fixed in the project settings and do not follow the layer order.
    /// </summary>
    internal static class SortingLayers
    {
        private static readonly List<string> names = new List<string> { "Default" };

        internal static string NameOf(int id)
        {
            return id >= 0 && id < names.Count ? names[id] : string.Empty;
        }

        internal static int IdOf(string name)
        {
            if (string.IsNullOrEmpty(name)) return 0;
            int index = names.IndexOf(name);
            if (index >= 0) return index;
            names.Add(name);
            return names.Count - 1;
        }
    }
}
