/*
 * Drives a text-based loading animation. A dots field loses one character at a time and refills
 * with "...", while a left text is erased character by character and retyped in a loop beside a
 * fixed right text. Both public entry points first stop any running coroutines and fetch the two
 * translated texts. They then either start the animation or show every field static. The animation
 * coroutines never end on their own and run until the next Init stops them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using WKSoundManagement;

public class GUI_LoadingIndicator : MonoBehaviour {
    [SerializeField]
    private Text textField_Dots;
    [SerializeField]
    private Text textField_Left;
    [SerializeField]
    private Text textField_Right;

    private Text_Container tcLeft;
    private Text_Container tcRight;

    public void AnimateLoading() {
        Init();
        Animate(true);
    }

    public void ShowLoadingFrozen() {
        Init();
        textField_Right.text = tcRight.GetText();
        textField_Dots.text = "...";
        textField_Left.text = tcLeft.GetText();
    }

    private void Init() {
        StopAllCoroutines();
        // Fetched lazily and kept, so each translation lookup happens only on the first call.
        if (tcLeft == null) tcLeft = GeneralTranslationHolder.I.GetText("Loading_resuming_left");
        if (tcRight == null) tcRight = GeneralTranslationHolder.I.GetText("Loading_resuming_right");
    }

    private void Animate(bool toggle) {
        if (!toggle)
            return;
        textField_Right.text = tcRight.GetText();
        StartCoroutine(AnimateDots());
        StartCoroutine(ChangeText(tcLeft.GetText()));
    }

    private IEnumerator ChangeText(string leftText) {
        Sound_Manager.I.PlaySound(Beeps.fx_writing_02);
        string _curTextLeft = textField_Left.text;
        // Blank or empty text skips erasing, as on the first run.
        if (_curTextLeft != null && _curTextLeft.Trim().Length > 0) {
            while (textField_Left.text.Length > 0) {
                _curTextLeft = textField_Left.text.Substring(0, textField_Left.text.Length - 1);
                textField_Left.DOText(_curTextLeft, 0.005f);
                yield return new WaitForSeconds(0.0045f);
            }
        }

        Sound_Manager.I.PlaySound(Beeps.fx_writing_01);
        textField_Left.DOText(leftText, 0.4f, true).SetDelay(0);
        yield return new WaitForSeconds(1.5f);



        // The coroutine restarts itself after the pause, so the erasing and retyping repeat.
        StartCoroutine(ChangeText(leftText));

        yield return null;

    }

    private IEnumerator BlinkText(Text _text, float speed = 0.4f, int loops = 3) {
        _text.DOFade(0, speed / 2).SetLoops(loops).OnComplete(() => _text.DOFade(1, speed));
        yield return null;
    }

    private IEnumerator AnimateDots() {
        string _curText = null;
        while (true) {
            // Once all three dots are gone, they are hidden, reset to "..." and faded back in over
            // 0.5 s.
            if (textField_Dots.text.Length == 0) {
                textField_Dots.DOFade(0, 0.01f).OnComplete(() => {
                    textField_Dots.text = "...";
                    textField_Dots.DOFade(1, 0.5f);
                });
                yield return new WaitForSeconds(0.5f);
            } else {
                _curText = textField_Dots.text.Substring(0, textField_Dots.text.Length - 1);
                textField_Dots.DOText(_curText, 0.0075f);
            }
            yield return new WaitForSeconds(0.0065f);
        }
    }
}
