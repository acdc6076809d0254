/// <summary>
/// A loop that plays one channel's story.
/// </summary>
public interface I_Game_Loop
{
    void StartLoop(string nodeIdentifier);
}
