/// <summary>
/// The effect that shows a channel's incoming messages.
/// </summary>
public interface I_IncomingMessageEffect
{
    void ChangeStyle(MessageEffectStyles newType);
    void AnimateFadeIn();
    void TriggerSpecialAnimation(string anim);
}
