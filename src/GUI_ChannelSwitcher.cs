using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Knows each channel's scroll area and passes on messages that arrive while it is hidden.
/// </summary>
public class GUI_ChannelSwitcher : WonderSingleton<GUI_ChannelSwitcher> {
    private Dictionary<string, IGUIScrollArea> scrollAreasByIdentifier = new Dictionary<string, IGUIScrollArea>();

    public void AddNewChannelScrollArea(IGUIScrollArea scrollArea, string identifier) {
        scrollAreasByIdentifier[identifier] = scrollArea;
    }

    public void AddNewOffscreenMessage(string identifier) {
        if (!scrollAreasByIdentifier.ContainsKey(identifier)) {
            Debug.LogError("No scroll area for " + identifier);
            return;
        }
        NewMessageManager.I.NewMessage(identifier);
    }
}
