// Stand-in for TMPro (TextMesh Pro): text components as data holders (text, color, font size and
// material, sorting). Nothing is drawn; a "show" command can list the texts of the active ones.
using UnityEngine;

namespace TMPro
{
    public abstract class TMP_Text : UnityEngine.UI.Graphic
    {
        [SerializeField]
        protected string m_text = string.Empty;
        [SerializeField]
        protected float m_fontSize = 36f;
        [SerializeField]
        protected Material m_fontMaterial;

        public virtual string text
        {
            get { return m_text; }
            set { m_text = value; }
        }

        public float alpha
        {
            get { return color.a; }
            set
            {
                Color c = color;
                c.a = value;
                color = c;
            }
        }

        /// <summary>Local box of the laid-out text, estimated (nothing is laid out): each line is
        /// 1.2 em high and each visible character (rich-text tags left out) 0.5 em wide, an em
        /// being the font size * UnitsPerPoint; centred on the origin. Empty text gives an empty box.</summary>
        public Bounds textBounds
        {
            get
            {
                string visible = System.Text.RegularExpressions.Regex.Replace(text ?? string.Empty, "<[^>]*>", string.Empty);
                string[] lines = visible.Replace("\r", string.Empty).Split('\n');
                int longest = 0;
                foreach (string line in lines) longest = System.Math.Max(longest, line.Length);
                if (longest == 0) return new Bounds(Vector3.zero, Vector3.zero);
                float em = m_fontSize * UnitsPerPoint;
                return new Bounds(Vector3.zero, new Vector3(longest * 0.5f * em, lines.Length * 1.2f * em, 0f));
            }
        }

        /// <summary>Size of one font point in the text's local units.</summary>
        internal virtual float UnitsPerPoint { get { return 1f; } }

        /// <summary>This text's own font material (made on first access).</summary>
        public virtual Material fontMaterial
        {
            get
            {
                if (m_fontMaterial == null) m_fontMaterial = new Material(FontMaterialName + " (Instance)");
                return m_fontMaterial;
            }
            set { m_fontMaterial = value; }
        }

        private const string FontMaterialName = "TMP Font Material";
    }

    /// <summary>3D text, drawn by its MeshRenderer.</summary>
    [RequireComponent(typeof(MeshRenderer))]
    public class TextMeshPro : TMP_Text
    {
        /// <summary>A 3D text's point is a tenth of a world unit.</summary>
        internal override float UnitsPerPoint { get { return 0.1f; } }

        public Renderer renderer
        {
            get { return GetComponent<MeshRenderer>(); }
        }

        public int sortingOrder
        {
            get
            {
                Renderer r = renderer;
                return r != null ? r.sortingOrder : 0;
            }
            set
            {
                Renderer r = renderer;
                if (r != null) r.sortingOrder = value;
            }
        }

        public int sortingLayerID
        {
            get
            {
                Renderer r = renderer;
                return r != null ? r.sortingLayerID : 0;
            }
            set
            {
                Renderer r = renderer;
                if (r != null) r.sortingLayerID = value;
            }
        }
    }

    /// <summary>Text on a UI canvas.</summary>
    public class TextMeshProUGUI : TMP_Text
    {
    }
}
