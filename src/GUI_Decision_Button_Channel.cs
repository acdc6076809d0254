using UnityEngine;

public class GUI_Decision_Button_Channel : GUI_Decision_Button {
    private int unreadMessageCount;

    /// <summary>
    /// Rebinds the handler so the unread suffix is appended again after every text change.
    /// </summary>
    public override void SetText(Text_Container text) {
        if (this.text != null) this.text.OnTextChanged -= CheckMessageCount;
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
    /// Shows the text again, with " (3)" appended for a count of 3. At zero it shows no count.
    /// </summary>
    private void CheckMessageCount() {
        ShowText();
        if (unreadMessageCount > 0) {
            textObj.text += " (" + unreadMessageCount + ")";
        }
    }
}
