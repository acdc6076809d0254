/*
 * A timed decision button whose fill bar grows from empty to full over the given seconds. When the
 * decision closes, the bar is set to full or empty.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GUI_Decision_Button_Timer: GUI_Decision_Button {
    [SerializeField]
    private Image fillBar;
    private Coroutine fillBarCo;

    public void StartFilling(float time) {
        fillBarCo = StartCoroutine(FillBarCo(time));
    }

    private IEnumerator FillBarCo(float time) {
        float _t = 0;
        while (_t < time) {
            yield return null;
            _t += Time.deltaTime;
            // Example: with a time of 4, the bar is 0.25 full after 1 s.
            fillBar.fillAmount = _t / time;
        }
        fillBar.fillAmount = 1;
    }

    public override void Deactivate(bool noButtonSelected) {
        base.Deactivate(noButtonSelected);
        StopCoroutine(fillBarCo);
        // Full means the decision timed out without a choice; empty means a button was chosen.
        if (noButtonSelected) fillBar.fillAmount = 1;
        else fillBar.fillAmount = 0;
    }
}
