using System.Collections.Generic;

/// <summary>
/// A way out of a node: the option the player picks, the lines shown when it is taken, and the
/// node it leads to. An option without text is taken without a choice.
/// </summary>
public class Story_Edge
{
    public string edgeIdentifier;
    public Story_Line option = new Story_Line();
    public List<Story_Line> content = new List<Story_Line>();
    public string nextNodeIdentifier;
}
