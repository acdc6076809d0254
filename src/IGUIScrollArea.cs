using UnityEngine;

/// <summary>
/// A channel's scroll area; messages are parented under ContentParent.
/// </summary>
public interface IGUIScrollArea
{
    Transform ContentParent { get; }
    void Init(GUI_ContentManager contentManager, string identifier);
}
