using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The military channel's info line, a left and a right text that fade in and out together.
/// </summary>
public class GUI_SystemMessageAnimator : MonoBehaviour
{
    private const float FADETIME = 0.3f;

    [SerializeField]
    private Text left;

    [SerializeField]
    private Text right;

    [SerializeField]
    private CanvasGroup group;

    private Coroutine runningAnimation;

    /// <summary>
    /// Fades the shown line out, lets onTextChange set the new texts and fades them in. After
    /// duration seconds they fade out again; a negative duration keeps them until StopAnimation.
    /// A new call replaces a running one.
    /// </summary>
    public void StartAnimation(float duration, Action onTextChange)
    {
        if (runningAnimation != null) StopCoroutine(runningAnimation);
        runningAnimation = StartCoroutine(AnimationCo(duration, onTextChange));
    }

    public void StopAnimation()
    {
        if (runningAnimation != null) StopCoroutine(runningAnimation);
        runningAnimation = null;
        Fade(0);
    }

    public void ChangeLeftText(string text)
    {
        left.text = text;
    }

    public void ChangeRightText(string text)
    {
        right.text = text;
    }

    private IEnumerator AnimationCo(float duration, Action onTextChange)
    {
        if (group.alpha > 0)
        {
            Fade(0);
            yield return new WaitForSeconds(FADETIME);
        }
        if (onTextChange != null) onTextChange();
        Fade(1);
        if (duration < 0) yield break;

        yield return new WaitForSeconds(duration);
        Fade(0);
        runningAnimation = null;
    }

    private void Fade(float alpha)
    {
        group.DOKill();
        group.DOFade(alpha, FADETIME);
    }
}
