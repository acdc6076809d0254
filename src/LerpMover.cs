using DG.Tweening;
using UnityEngine;

/// <summary>
/// Moves its object between a military and a main position along with the channel swipe.
/// </summary>
public class LerpMover : MonoBehaviour {
    [SerializeField]
    private Vector2 mainPosition;
    [SerializeField]
    private Vector2 militaryPosition;
    private RectTransform tr;
    private Tween moveTween;

    private void Awake() {
        tr = GetComponent<RectTransform>();
    }

    /// <summary>
    /// Alpha 0 is the military position and 1 the main one. A drag stops a running move.
    /// </summary>
    public void UpdateDrag(float alpha) {
        moveTween.Kill();
        tr.anchoredPosition = Vector2.Lerp(militaryPosition, mainPosition, alpha);
    }

    public void MoveTo(bool mainChannel, float duration) {
        moveTween.Kill();
        moveTween = DOTween.To(() => tr.anchoredPosition, x => tr.anchoredPosition = x, mainChannel ? mainPosition : militaryPosition, duration).SetEase(Ease.OutQuart);
    }
}
