/// <summary>
/// One line of a story: a message, or the option of an edge. A message always has a text; an
/// option's text is null when the edge is taken without a choice.
/// </summary>
public class Story_Line
{
    public Text_Localized text;
    public string command;
}
