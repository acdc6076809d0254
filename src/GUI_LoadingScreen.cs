/*
 * A singleton loading overlay that starts inactive, plays a looping sound while shown and fades in
 * and out. ShowFor with a non-negative time shows the screen and counts that time down in Update
 * before hiding it. A negative time asks for an early hide.
 */
using UnityEngine;
using WKSoundManagement;
using DG.Tweening;

public class GUI_LoadingScreen : WonderSingleton<GUI_LoadingScreen> {
    [SerializeField]
    private CanvasGroup loadingIndicator;
    [SerializeField]
    private GUI_LoadingIndicator indicator;

    private const string SCREENSOUND = "checkSystem";

    private float minActiveTime = 0;

    protected override void AwakeSingleton() {
        gameObject.SetActive(false);
    }

    private void OnEnable() {
        Sound_Manager.I.PlaySound(IntroSounds.loop_checkSystem_loadingscreen, true, SCREENSOUND);
    }

    private void OnDisable() {
        if (Sound_Manager.I != null) Sound_Manager.I.StopSound(SCREENSOUND);
    }

    private void Update() {
        // The component is disabled while no countdown runs, so this only ticks for positive
        // times.
        minActiveTime -= Time.deltaTime;
        if (minActiveTime < 0) {
            HideLoadingScreen();
        }
    }

    private void HideLoadingScreen() {
        // Disabling stops Update so the hide runs once. The object is deactivated only after the
        // 0.15 s fade.
        enabled = false;
        loadingIndicator.DOFade(0, 0.15f).SetEase(Ease.InOutQuint).OnComplete(() => {
            gameObject.SetActive(false);
        });
        return;
    }

    private void ShowLoadingScreen(float activeTime) {
        // A hide still fading out would deactivate the screen just shown.
        loadingIndicator.DOKill();
        gameObject.SetActive(true);
        minActiveTime = activeTime;
        // A time of 0 leaves Update off, so the screen stays until a negative ShowFor hides it.
        enabled = minActiveTime > 0;
        if (activeTime > 2) {
            indicator.ShowLoadingFrozen();
        } else {
            indicator.AnimateLoading();
        }
        loadingIndicator.DOFade(1, 0.4f).SetEase(Ease.InOutQuint).SetDelay(0.2f);
        return;
    }

    public void ShowFor(float activeTime = 2) {
        if (activeTime >= 0) {
            ShowLoadingScreen(activeTime);
        } else {
            if (!gameObject.activeSelf)
                return;
            // Example: shown for 1 s, a hide request is ignored because the countdown ends soon.
            // Shown for 5 s with 3 s left, the screen hides at once.
            if (enabled && minActiveTime <= 2f)
                return;
            HideLoadingScreen();
        }
    }
}
