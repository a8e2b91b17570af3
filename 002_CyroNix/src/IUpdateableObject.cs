namespace CyroNix
{
    /// <summary>
    /// Objects that reload their content once the application has finished initializing (for
    /// example sprites that come from asset bundles).
    /// </summary>
    public interface IUpdateableObject
    {
        void UpdateObject();
    }
}
