/*
 * Enums for button audio kinds, where Null is the default value 0, and for pointer event states.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace CyroNix.UI
{
    public enum ButtonAudioType
    {
        Null,
        Neutral,
        Positive,
        Negative
    }

    public enum ButtonState
    {
        Down,
        Up,
        UpAsButton,
        Enter,
        Exit,
        Hold,
        Moved,
    }
}
