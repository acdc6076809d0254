using UnityEngine;

/// <summary>
/// The paywall that stops the story; while it shows the channels can't be swiped.
/// </summary>
public class PaywallManager : WonderSingleton<PaywallManager> {
    [SerializeField]
    private GameObject paywall;

    public bool Visible {
        get { return paywall.activeSelf; }
    }

    public void Show() {
        paywall.SetActive(true);
    }
}
