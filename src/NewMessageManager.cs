using System;

/// <summary>
/// Tells listeners that a channel got a new message.
/// </summary>
public class NewMessageManager
{
    public static readonly NewMessageManager I = new NewMessageManager();

    public Action<string> onNewMessage;

    public void NewMessage(string channelIdentifier)
    {
        if (onNewMessage != null) onNewMessage(channelIdentifier);
    }
}
