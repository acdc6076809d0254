/// <summary>
/// Rich-text colours for log messages.
/// </summary>
public static class StringExtensions
{
    public static string Yellow(this string s)
    {
        return "<color=yellow>" + s + "</color>";
    }

    public static string Green(this string s)
    {
        return "<color=green>" + s + "</color>";
    }
}
