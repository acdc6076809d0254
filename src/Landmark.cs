using DG.Tweening;
using UnityEngine;

/// <summary>
/// A dot of the connect-the-dots minigame, placed under the minigame's line parent.
/// </summary>
public class Landmark : MonoBehaviour
{
    private RectTransform rectTransform;

    private void Awake()
    {
        rectTransform = GetComponent<RectTransform>();
    }

    /// <summary>
    /// In the line parent's space, the same as the line's points.
    /// </summary>
    public Vector2 Position
    {
        get { return rectTransform.anchoredPosition; }
    }

    /// <summary>
    /// True when the world point lies within the landmark's screen rect.
    /// </summary>
    public bool PointInRect(Vector2 worldPoint)
    {
        Vector2 center = rectTransform.position;
        Vector2 half = rectTransform.sizeDelta / 2;
        return Mathf.Abs(worldPoint.x - center.x) <= half.x && Mathf.Abs(worldPoint.y - center.y) <= half.y;
    }

    public void PlayHitAnimation()
    {
        // A running punch is finished first, so the scale always returns to where it began.
        transform.DOKill(true);
        transform.DOPunchScale(new Vector3(0.3f, 0.3f), 0.4f, 1, 1);
    }
}
