/// <summary>
/// Log of the bonus windows; it writes through DgLog with its own prefix.
/// </summary>
public static class RendaTix
{
    public static void Log(string message)
    {
        DgLog.Log("[RendaTix] " + message);
    }
}
