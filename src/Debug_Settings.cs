/// <summary>
/// Switches for debug output.
/// </summary>
public class Debug_Settings
{
    public static readonly Debug_Settings I = new Debug_Settings();

    public bool showDetailedDebugLogs;
}
