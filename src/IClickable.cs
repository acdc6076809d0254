/// <summary>
/// A decision whose buttons can be clicked by index.
/// </summary>
public interface IClickable
{
    void Click_Decision(int buttonID);
}
