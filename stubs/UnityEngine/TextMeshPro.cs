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

        public float fontSize
        {
            get { return m_fontSize; }
            set { m_fontSize = value; }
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
