using System;

/// <summary>
/// What the commands need from a channel's content target.
/// </summary>
public interface I_GUIContentManagerBasics
{
    void ChangeMessageStyle(string styleIdentifier);
    void StartEncryptionArea(int loopID, int difficulty, Action solveCallback);
    void EndEncryptionArea(int loopID);
}
