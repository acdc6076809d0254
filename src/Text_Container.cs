using System;

/// <summary>
/// A text for the UI. GetText is read again on every use; OnTextChanged asks holders to read it
/// again.
/// </summary>
public class Text_Container
{
    public event Action OnTextChanged;

    public virtual string GetText()
    {
        return string.Empty;
    }

    protected void RaiseTextChanged()
    {
        if (OnTextChanged != null) OnTextChanged();
    }
}
