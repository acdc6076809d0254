using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows a text container in textObj and shows it again whenever the container's text changes.
/// </summary>
public class GUI_TextComponent : MonoBehaviour {
    [SerializeField]
    protected Text textObj;
    protected Text_Container text;

    /// <summary>
    /// A handler a subclass adds after calling this runs after the refresh.
    /// </summary>
    public virtual void SetText(Text_Container text) {
        if (this.text != null) this.text.OnTextChanged -= ShowText;
        this.text = text;
        if (text != null) text.OnTextChanged += ShowText;
        ShowText();
    }

    protected void ShowText() {
        textObj.text = text != null ? text.GetText() : string.Empty;
    }

    private void OnDestroy() {
        if (text != null) text.OnTextChanged -= ShowText;
    }
}
