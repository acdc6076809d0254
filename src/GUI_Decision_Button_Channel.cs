using UnityEngine;

public class GUI_Decision_Button_Channel : GUI_Decision_Button {
    private int unreadMessageCount;

    /// <summary>
    /// Rebinds the handler so the unread suffix is appended again after every text change.
    /// </summary>
    public override void SetText(Text_Container text) {
        if (text != null) text.OnTextChanged -= CheckMessageCount;
        base.SetText(text);
        if (text != null) text.OnTextChanged += CheckMessageCount;
    }

    public void AddUnreadMessage() {
        unreadMessageCount++;
        CheckMessageCount();
    }

    public void ClearUnreadMessages() {
        unreadMessageCount = 0;
        CheckMessageCount();
    }

    /// <summary>
    /// With a count of 3 this appends " (3)" to the shown text. At zero the text is left unchanged.
    /// </summary>
    private void CheckMessageCount() {
        if (unreadMessageCount > 0) {
            textObj.text += " (" + unreadMessageCount + ")";
        }
    }
}
