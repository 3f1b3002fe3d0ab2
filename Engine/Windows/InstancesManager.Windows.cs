public static partial class InstancesManager
{
    static WindowsManager windowsManager;

    /// <summary>The window manager, made on first use; set a new one to start afresh.</summary>
    public static WindowsManager WindowsManager
    {
        get { return windowsManager ?? (windowsManager = new WindowsManager()); }
        set { windowsManager = value; }
    }
}
