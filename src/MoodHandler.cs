using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Reads the mood words of a channel's light commands.
/// </summary>
public class MoodHandler
{
    public enum Mood { none, calm, joy, action, sadness, fear }

    private readonly Story_Holder channel;

    public MoodHandler(Story_Holder channel)
    {
        this.channel = channel;
    }

    /// <summary>
    /// Takes one word from the front of commandBits. An unknown word logs an error and gives none.
    /// </summary>
    public Mood GetMood(List<string> commandBits)
    {
        string word = commandBits.Dequeue();
        foreach (Mood mood in Enum.GetValues(typeof(Mood)))
        {
            if (mood.ToString().Equals(word, StringComparison.OrdinalIgnoreCase)) return mood;
        }

        Debug.LogError("Game: " + channel.identifier + ": unknown mood: " + word);
        return Mood.none;
    }
}
