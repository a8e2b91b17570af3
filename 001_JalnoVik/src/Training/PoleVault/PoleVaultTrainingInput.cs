/*
 * Turns left mouse button presses and releases into "Down" and "Up" broadcasts on
 * PoleVaultInputEvent; ResetButton reloads build scene 0 when its collider is clicked.
 */
using UnityEngine;
using CyroNix.Utility;

public class ResetButton : MonoBehaviour
{
    void OnMouseDown()
    {
        UnityEngine.SceneManagement.SceneManager.LoadScene(0);
    }
}

namespace JalnoVik.Training.PoleVault
{
    public class PoleVaultTrainingInput : MonoBehaviour
    {

        void Update()
        {
            if (Input.GetMouseButtonDown(0))
            {
                Messenger.Broadcast("PoleVaultInputEvent", "Down");

            }

            if (Input.GetMouseButtonUp(0))
            {
                Messenger.Broadcast("PoleVaultInputEvent", "Up");

            }
        }
    }
}
