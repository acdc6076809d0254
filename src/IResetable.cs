/// <summary>
/// State that can be stored once and brought back to that stored state later.
/// </summary>
public interface IResetable
{
    void SaveInitialState();
    void Reset();
}
