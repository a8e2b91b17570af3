/*
 * Switches every TouchableObject under this panel on or off together, so the whole panel starts or
 * stops reacting to touches as one.
 */
using CyroNix.UI.Canvas;
using System;
using UnityEngine;

namespace CyroNix.UI
{
    [Serializable]
    public class PanelHandler : MonoBehaviour
    {
        public void ActivatePanel()
        {
            // Passing true includes inactive children, so hidden parts of the panel are toggled as
            // well.
            TouchableObject[] panelObjects = GetComponentsInChildren<TouchableObject>(true);
            foreach (TouchableObject panelObject in panelObjects)
            {
                panelObject.ActivateObject();
            }
        }

        public void DeactivatePanel()
        {
            TouchableObject[] panelObjects = GetComponentsInChildren<TouchableObject>(true);
            foreach (TouchableObject panelObject in panelObjects)
            {
                panelObject.DeactivateObject();
            }
        }

    }
}
