/*
 * Base for tappable nodes: press with accuracy, release, and reaching the centre.
 */
using UnityEngine;
using CyroNix.Utility;

public abstract class NodeBehaviourBase : MonoBehaviour
{
    public abstract void OnPress(float accuracy);
    public abstract void OnRelease();
    public abstract void ReachCenter();
}
