using UnityEngine;

namespace JalnoVik.Host
{
    /// <summary>
    /// A game scene's own "Main Camera" object, as the scene file holds it: a camera tagged
    /// MainCamera, so Camera.main is the game's camera and not the menu's.
    /// </summary>
    public class SceneCamera : MonoBehaviour
    {
        private void Awake()
        {
            gameObject.tag = "MainCamera";
            gameObject.AddComponent<Camera>();
        }
    }
}
