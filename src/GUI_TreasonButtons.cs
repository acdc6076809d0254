using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The yes and no answers to the treason question. Hidden, the group's object is inactive, so
/// the buttons can't be tapped.
/// </summary>
public class GUI_TreasonButtons : MonoBehaviour
{
    private const float FADETIME = 0.3f;

    [SerializeField]
    private Button yes;

    [SerializeField]
    private Button no;

    [SerializeField]
    private CanvasGroup group;

    private void Awake()
    {
        yes.onClick.AddListener(TreasonButtonManager.I.Click_YesTreason);
        no.onClick.AddListener(TreasonButtonManager.I.Click_NoTreason);
        // Taps reach the buttons through FullScreenChannelSwiping, which clicks only inside a
        // non-interactable group, as it sets up the channel groups.
        group.interactable = false;
    }

    public void Show()
    {
        group.DOKill();
        group.alpha = 0;
        group.gameObject.SetActive(true);
        group.DOFade(1, FADETIME);
    }

    public void Hide()
    {
        group.DOKill();
        group.gameObject.SetActive(false);
    }
}
