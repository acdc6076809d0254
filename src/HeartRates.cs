using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Reads the heart rate words of a channel's heart rate commands.
/// </summary>
public class HeartRates
{
    private readonly Story_Holder channel;

    public HeartRates(Story_Holder channel)
    {
        this.channel = channel;
    }

    /// <summary>
    /// Takes one word from the front of commandBits. An unknown word logs an error and gives Low.
    /// </summary>
    public HeartMonitorManager.HeartRate GetHeartRateCommand(List<string> commandBits)
    {
        string word = commandBits.Dequeue();
        foreach (HeartMonitorManager.HeartRate rate in Enum.GetValues(typeof(HeartMonitorManager.HeartRate)))
        {
            if (rate.ToString().Equals(word, StringComparison.OrdinalIgnoreCase)) return rate;
        }

        Debug.LogError("Game: " + channel.identifier + ": unknown heart rate: " + word);
        return default(HeartMonitorManager.HeartRate);
    }
}
