using System.Collections.Generic;

/// <summary>
/// Anything that shows or plays the mood set by the light commands.
/// </summary>
public interface I_MoodEffect
{
    void SetMood(MoodHandler.Mood mood);
    void SetMoodsOverTime(List<MoodHandler.Mood> mood, float totalTime);
}
