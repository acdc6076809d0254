/// <summary>
/// Styles of the incoming-message effect: a message is being written, or nothing is.
/// </summary>
public enum MessageEffectStyles
{
    baseMessage,
    silence
}
