// Stand-in for the Unity engine: UnityEngine.UI (uGUI). The project draws its UI with sprites and
// its own widgets; only Graphic, the coloured base of UI elements (and of TMP_Text), is here.
using UnityEngine;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField]
        private Color m_Color = Color.white;

        public virtual Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }
    }
}
