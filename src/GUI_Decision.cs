/*
 * Shows a set of choice buttons, one per localized option, and reports the chosen index through
 * the stored action. A click on a button is mapped back to its index. With a time limit, each
 * button gets a filling timer, and the decision times out with index allButtons.Count, meaning no
 * selection. After the first choice the action is cleared, so later clicks or timeouts only update
 * the visuals.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GUI_Decision : MonoBehaviour, IClickable {
    [SerializeField]
    private GameObject button;
    [SerializeField]
    private GameObject buttonTimed;

    private Action<int> decisionAction;
    private List<GUI_Decision_Button> allButtons = new List<GUI_Decision_Button>();

    public void Init(Text_Localized[] options, Action<int> decisionAction, float time = 0) {
        if (Debug_Settings.I.showDetailedDebugLogs) Debug.Log("GUI: Init Decision Object");
        this.decisionAction = decisionAction;
        foreach (Text_Localized tl in options) {
            // A positive time picks the timed prefab, which carries the timer component that
            // StartFilling needs.
            GameObject decisionButton = Instantiate(time > 0 ? buttonTimed : button);
            // Activating the button before the lookup lets its Awake fetch its Button before a
            // click callback is added.
            decisionButton.SetActive(true);
            decisionButton.transform.SetParent(transform, false);
            GUI_Decision_Button buttonHolder = decisionButton.GetComponent<GUI_Decision_Button>();
            buttonHolder.SetText(tl);
            buttonHolder.AddCallbackForBeingClicked(() => Click_Decision(decisionButton));
            allButtons.Add(buttonHolder);
            if (time > 0) {
                decisionButton.GetComponent<GUI_Decision_Button_Timer>().StartFilling(time);
                // One timer starts per button. Only the first to expire reports, because the click
                // clears decisionAction.
                StartCoroutine(DecisionTimerCo(time));
            }
        }
    }

    /// <summary>
    /// Adds frame time up to the limit, then clicks index allButtons.Count, the "no selection"
    /// value, if the decision is still open.
    /// </summary>
    private IEnumerator DecisionTimerCo(float time) {
        float _t = 0;
        while (_t < time) {
            yield return null;
            _t += Time.deltaTime;
        }
        if (decisionAction != null) Click_Decision(allButtons.Count);
    }

    public void Click_Decision(int buttonID) {
        if (decisionAction != null) decisionAction(buttonID);
        // Cleared after the first call, so the choice is reported only once.
        decisionAction = null;
        // An out-of-range ID such as the timeout value leaves every button unpressed. Deactivate
        // gets true only for exactly allButtons.Count.
        if (buttonID < allButtons.Count && buttonID >= 0) {
            allButtons[buttonID].ToggleVisualPressedSate(true);
        }
        foreach (GUI_Decision_Button b in allButtons) {
            b.Deactivate(buttonID == allButtons.Count);
        }
    }

    public void Click_Decision(GameObject clickedButton) {
        GUI_Decision_Button clickedDecisionButton = clickedButton.GetComponent<GUI_Decision_Button>();
        for (int i = 0; i < allButtons.Count; i++) {
            if (allButtons[i] == clickedDecisionButton) {
                Click_Decision(i);
                break;
            }
        }
    }
}
