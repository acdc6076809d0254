using System.Collections.Generic;

/// <summary>
/// Keeps one incoming-message effect per channel and passes style changes on to it.
/// </summary>
public class IncomingMessageEffectManager
{
    public static readonly IncomingMessageEffectManager I = new IncomingMessageEffectManager();

    private Dictionary<string, I_IncomingMessageEffect> effects = new Dictionary<string, I_IncomingMessageEffect>();

    /// <summary>
    /// A new effect for a channel replaces the old one and fades in.
    /// </summary>
    public void AddNewEffectObject(I_IncomingMessageEffect effect, string channelIdentifier)
    {
        if (channelIdentifier == null) return;
        effects[channelIdentifier] = effect;
        effect.AnimateFadeIn();
    }

    public void RemoveEffectObject(string channelIdentifier)
    {
        if (channelIdentifier != null) effects.Remove(channelIdentifier);
    }

    public void ChangeStyle(MessageEffectStyles style, string channelIdentifier)
    {
        I_IncomingMessageEffect effect;
        if (channelIdentifier != null && effects.TryGetValue(channelIdentifier, out effect)) effect.ChangeStyle(style);
    }
}
