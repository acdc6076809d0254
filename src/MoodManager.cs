using System.Collections.Generic;

/// <summary>
/// One shared instance that takes the mood calls and passes them on to every registered effect.
/// </summary>
public class MoodManager : I_MoodEffect
{
    public static readonly MoodManager I = new MoodManager();

    private List<I_MoodEffect> effects = new List<I_MoodEffect>();

    public void AddMoodEffect(I_MoodEffect effect)
    {
        if (!effects.Contains(effect)) effects.Add(effect);
    }

    public void RemoveMoodEffect(I_MoodEffect effect)
    {
        effects.Remove(effect);
    }

    public void SetMood(MoodHandler.Mood mood)
    {
        foreach (var effect in effects)
        {
            effect.SetMood(mood);
        }
    }

    public void SetMoodsOverTime(List<MoodHandler.Mood> mood, float totalTime)
    {
        foreach (var effect in effects)
        {
            effect.SetMoodsOverTime(mood, totalTime);
        }
    }
}
