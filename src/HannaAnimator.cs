/*
 * Drives a looping pulse on a bulb image and a figure image, adds a recurring shake of the whole
 * object, and swaps an on-screen message between an info line and a treason question. Start builds
 * both looping sequences and hands the show and hide handlers to TreasonButtonManager.I as
 * callbacks. Those handlers set and clear _showingTreasonButtons, and Click_Handler checks it to
 * skip the info message while the buttons are up. OnDestroy kills the shake tweens and both
 * sequences.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class HannaAnimator : MonoBehaviour
{
    [SerializeField]
    private Image bulb;

    [SerializeField]
    private Image hanna;

    [SerializeField]
    private GUI_TreasonButtons treasonButton;

    [SerializeField]
    private GUI_SystemMessageAnimator infoText;

    private Sequence pulseAnimation;

    private Sequence movingAnimation;

    private bool _showingTreasonButtons;

    private void Start()
    {
        StartPulseAnimation();
        StartMovingAnimation();

        TreasonButtonManager.I.OnShowTreasonButton = ShowTreasonButtons;
        TreasonButtonManager.I.OnHideTreasonButton = HideTreasonButtons;
    }

    private void OnDestroy()
    {
        // DOKill targets the transform, which stops the shake tweens; the two sequences are not
        // tied to it, so each is killed on its own.
        transform.DOKill();
        if (pulseAnimation != null)
            pulseAnimation.Kill();
        pulseAnimation = null;
        if (movingAnimation != null)
            movingAnimation.Kill();
        movingAnimation = null;
    }

    private Sequence CreateHannaAnimation()
    {
        // Rises to full alpha over 0.3s, then settles back to 0.8 over 0.8s, for 1.1s in total.
        var hannaBlinking = hanna.DOFade(1f, 0.3f);
        var hannaStatic = hanna.DOFade(0.8f, 0.8f);
        Sequence sequence = DOTween.Sequence();
        sequence.Append(hannaBlinking).Append(hannaStatic);
        return sequence;
    }

    private void StartPulseAnimation()
    {
        // Zero-duration fades snap both images to their resting alpha before the loop begins.
        bulb.DOFade(0.6f, 0f);
        hanna.DOFade(0.8f, 0f);
        var bulbPunchScale = bulb.transform.DOPunchScale(new Vector2(0.1f, 0.1f), 1f, 1, 10.1f);
        // The fade back to 0.6 runs as a separate tween started on completion, outside the
        // sequence.
        var bulbFadeIn = bulb.DOFade(1f, 0.3f).OnComplete(() =>
        {
            bulb.DOFade(0.6f, 0.8f);
        });

        // Append followed by two Joins starts the punch, the bulb fade-in and the figure blink
        // together. One cycle lasts as long as the longest of them (the 1.1s blink) plus the 0.8s
        // pause, about 1.9s, and SetLoops(-1) repeats it forever.
        pulseAnimation = DOTween.Sequence();
        var createHannaAnimation = CreateHannaAnimation();
        pulseAnimation.Append(bulbPunchScale)
            .Join(bulbFadeIn)
            .Join(createHannaAnimation)
            .AppendInterval(0.8f)
            .SetLoops(-1);
        pulseAnimation.Play();
    }

    private void StartMovingAnimation()
    {
        // The sequence holds only a 6s interval. OnStepComplete fires at the end of each loop, so
        // a new 6s shake begins about every 6s.
        movingAnimation = DOTween.Sequence();
        movingAnimation.OnStepComplete(() =>
        {
            transform.DOShakePosition(6f, 10, 0, 90f, false);
        }).AppendInterval(6f).SetLoops(-1, LoopType.Incremental);
    }

    public void Click_Handler()
    {
        // Analytics is recorded before the check, so clicks are counted even while the treason
        // buttons are shown.
        AppAnalytics.ClickedHannaInMilitaryChannel();

        if (_showingTreasonButtons)
        {
            return;
        }

        this.infoText.StartAnimation(4, () => {
            string translation = GeneralTranslationHolder.I.GetText(
                "Military_Channel_Hanna_Info").GetText();
            this.infoText.ChangeLeftText(translation);
            this.infoText.ChangeRightText("");
        } );
    }

    private void ShowTreasonButtons()
    {
        _showingTreasonButtons = true;
        // Mirrors the layout in Click_Handler: the question goes on the right and the left side is
        // cleared.
        infoText.StartAnimation(-1f, () => {
            this.infoText.ChangeLeftText("");
            string translation = GeneralTranslationHolder.I.GetText("Military_Channel_Treason_Question").GetText();
            this.infoText.ChangeRightText(translation);
        } );
        treasonButton.Show();
    }
    
    private void HideTreasonButtons()
    {
        // Clearing the flag lets later clicks show the info message again.
        _showingTreasonButtons = false;
        infoText.StopAnimation();
        treasonButton.Hide();
    }
}
