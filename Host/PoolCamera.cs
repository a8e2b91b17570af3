using UnityEngine;

namespace JalnoVik.Host
{
    /// <summary>
    /// The synchronized swimming training's "Main Camera", as its scene file holds it: tagged
    /// MainCamera, drawn over the menu's camera and looking down on the pool, so the rows of
    /// swimmers stand apart on the screen and a click picks the swimmer it is on. Wide enough for
    /// the third level's four columns.
    /// </summary>
    public class PoolCamera : MonoBehaviour
    {
        private void Awake()
        {
            gameObject.tag = "MainCamera";
            Camera camera = gameObject.AddComponent<Camera>();
            camera.orthographicSize = 10f;
            camera.depth = 1f;
            transform.eulerAngles = new Vector3(50f, 0f, 0f);
        }
    }
}
