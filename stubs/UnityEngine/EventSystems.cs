// Stand-in for the Unity engine: UnityEngine.EventSystems. Only UIBehaviour, the base of UI
// components, is here; the project handles touches with its own raycasting widgets.
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
    }
}
