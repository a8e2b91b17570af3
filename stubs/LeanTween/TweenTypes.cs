// Stand-in for the third-party LeanTween library: the two enums the project names. Only the ease
// curves and tween kinds this stand-in runs are listed.

/// <summary>Ease curves. linear is the default of every tween.</summary>
public enum LeanTweenType
{
    linear,
    easeInQuad,
    easeOutQuad,
    easeInOutQuad,
}

/// <summary>
/// What a tween drives. LTDescr.type is read on every frame, so a caller may change it after the
/// tween was made (LeanTweenExtension turns ALPHA into CALLBACK so that only its onUpdate applies
/// the value).
/// </summary>
public enum TweenAction
{
    /// <summary>from.x → to.x, handed to the onUpdate callbacks only; nothing on the target changes.</summary>
    CALLBACK,
    /// <summary>from → to colour, handed to the colour callback only.</summary>
    CALLBACK_COLOR,
    ALPHA,
    COLOR,
    MOVE_LOCAL_X,
    MOVE_LOCAL_Y,
    SCALE,
    ROTATE_LOCAL,
    ROTATE_AROUND,
    ROTATE_AROUND_LOCAL,
}
