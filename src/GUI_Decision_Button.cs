/*
 * A decision button that swaps between its pressed and unpressed object sets and tints its Image.
 * Deactivate is an empty hook for subclasses such as the timer button.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class GUI_Decision_Button : GUI_TextComponent {
    [SerializeField]
    private GameObject[] activeButtonObjects;
    [SerializeField]
    private GameObject[] inactiveButtonObjects;

    [SerializeField]
    private Color inactiveColor;
    [SerializeField]
    private Color activeColor;

    private Action clickCallback;
    private Button button;

    protected virtual void Awake() {
        // Must run before AddCallbackForBeingClicked, which uses this Button.
        button = GetComponent<Button>();
    }

    public virtual void ToggleVisualPressedSate(bool pressed) {
        foreach (GameObject obj in activeButtonObjects) {
            obj.SetActive(pressed);
        }
        foreach (GameObject obj in inactiveButtonObjects) {
            obj.SetActive(!pressed);
        }

        // Needs an Image on the same object; pressed uses activeColor, otherwise inactiveColor.
        GetComponent<Image>().color = pressed ? activeColor : inactiveColor;

    }

    public virtual void Deactivate(bool noButtonSelected) { }

    public void AddCallbackForBeingClicked(UnityEngine.Events.UnityAction clickCallback) {
        button.onClick.AddListener(clickCallback);
    }
}
