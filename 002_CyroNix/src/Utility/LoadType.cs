/*
 * Load modes, where Single and Overlay are aliases equal to Default and Additive.
 */
namespace CyroNix.Utility
{
    public enum LoadType
    {
        Default,
        Additive,
        Async,
        Single = Default,
        Overlay = Additive
    }
}
