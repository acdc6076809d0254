using DG.Tweening;
using UnityEngine;

/// <summary>
/// Fades the military channel's overlay in when the minigame is won and out when it resets.
/// </summary>
public class MilitaryChannelFadeManager : WonderSingleton<MilitaryChannelFadeManager>
{
    private const float FADETIME = 0.5f;

    [SerializeField]
    private CanvasGroup group;

    public void FadeIn()
    {
        group.DOKill();
        group.DOFade(1, FADETIME);
    }

    public void FadeOut()
    {
        group.DOKill();
        group.DOFade(0, FADETIME);
    }
}
