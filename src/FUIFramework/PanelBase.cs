namespace FUIFramework
{
    /// <summary>A panel: the packages it needs (AssetsGroup, Resources paths) and the window it opens first.</summary>
    public abstract class PanelBase
    {
        public abstract string FirstWinName { get; }
        public abstract bool IsUnLoad { get; }
        public abstract string PackageName { get; }
        public abstract string[] AssetsGroup { get; }
    }
}
