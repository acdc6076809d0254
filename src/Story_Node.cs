using System.Collections.Generic;

/// <summary>
/// A point in the story. Its command goes to Game_Commands, its ambient to Game_Ambients.
/// </summary>
public class Story_Node
{
    public string identifier;
    public string command;
    public string ambient;
    public List<Story_Edge> edges = new List<Story_Edge>();

    /// <summary>
    /// Seconds the player has for a quick-time decision; set by the quicktimedecisions command.
    /// </summary>
    public float decisionTime;
}
