/*
 * A scroll view for one channel that eases to the bottom after new content and lets the user
 * cancel that. New content restarts a countdown from autoScrollTime, and Update lerps the vertical
 * position toward 0 with a factor that grows as the countdown drops. Content that arrives while
 * the view is hidden jumps straight to the end and may be counted as unseen.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUI_ScrollAreaManager : MonoBehaviour, IGUIScrollArea {
    [SerializeField]
    private ScrollRect scrollRect;
    [SerializeField]
    private Transform contentParent;
    string identifier;
    float timeSinceAutoscrolling;
    [SerializeField]
    float autoScrollTime = 2;
    [SerializeField]
    float selfScrollAllowTime = 1.5f;
    bool scrollToZero = true;

    public Transform ContentParent {
        get {
            return contentParent;
        }
    }

    public void Init(GUI_ContentManager contentManager, string identifier) {
        contentManager.OnNewContentAdded += OnScrollContentChange;
        WonderSingleton<GUI_ChannelSwitcher>.I.AddNewChannelScrollArea(this, identifier);
        this.identifier = identifier;
    }

    public void OnScrollContentChange(bool onMessageAdded) {
        if (!gameObject.activeSelf) {
            if (onMessageAdded) WonderSingleton<GUI_ChannelSwitcher>.I.AddNewOffscreenMessage(identifier);
            InstantScrollToEnd();
            return;
        }
        timeSinceAutoscrolling = autoScrollTime;
        scrollToZero = true;
    }

    public void OnScrollingInArea() {
        // With the defaults of 2 and 1.5, user scrolling cancels autoscroll only from 0.5 s after
        // the last content change; earlier scrolling is ignored.
        if (timeSinceAutoscrolling < selfScrollAllowTime) {
            scrollToZero = false;
        }
    }

    // Update is called once per frame
    void Update() {
        timeSinceAutoscrolling -= Time.deltaTime;
        if (scrollToZero) {
            // Example: 0.5 s after new content the factor is (2 - 1.5) / 2 = 0.25. Mathf.Lerp
            // clamps factors above 1, so the view stays pinned to the bottom until autoscroll is
            // cancelled.
            scrollRect.verticalNormalizedPosition = Mathf.Lerp(scrollRect.verticalNormalizedPosition, 0, (autoScrollTime - timeSinceAutoscrolling) / autoScrollTime);
        }
    }

    public void OnClick() {
        scrollToZero = false;
    }

    public void InstantScrollToEnd() {
        scrollRect.verticalNormalizedPosition = 0;
        scrollToZero = false;
    }

    public void ToggleActive(bool enable) {
        gameObject .SetActive(enable);
        if (enable) {
            InstantScrollToEnd();
        }
    }
}
