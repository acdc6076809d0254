using System;

/// <summary>
/// A text for the UI. GetText is read again on every use; OnTextChanged asks holders to read it
/// again.
/// </summary>
public class Text_Container
{
    public event Action OnTextChanged;

    private readonly string text;

    public Text_Container(string text = "")
    {
        this.text = text;
    }

    public virtual string GetText()
    {
        return text;
    }

    protected void RaiseTextChanged()
    {
        if (OnTextChanged != null) OnTextChanged();
    }
}
