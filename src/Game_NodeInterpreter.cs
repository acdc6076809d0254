using System.Collections.Generic;

/// <summary>
/// Works out which ways out of a node are open.
/// </summary>
public static class Game_NodeInterpreter
{
    /// <summary>
    /// Runs the node's ambient (when ambients is given) and every edge's option command; an
    /// option command giving skipLine hides its edge. Returns the shown edges with option text,
    /// the player's choices. nextEdge is the first shown edge without option text, the one taken
    /// without a choice or when a choice times out, else null.
    /// </summary>
    public static List<Story_Edge> Interpret(Story_Node node, Game_Commands commands, Game_Ambients ambients, int loopID, out Story_Edge nextEdge)
    {
        nextEdge = null;
        var choices = new List<Story_Edge>();

        if (ambients != null) ambients.Resolve(node.ambient, node, loopID);

        foreach (Story_Edge edge in node.edges)
        {
            if (commands.Resolve(edge.option.command, edge, loopID) == Game_Commands.Reactions.skipLine) continue;

            if (edge.option.text != null) choices.Add(edge);
            else if (nextEdge == null) nextEdge = edge;
        }
        return choices;
    }
}
