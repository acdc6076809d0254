/*
 * A single shared instance forwards mood and fade calls to every registered monitor. It remembers
 * the last rate and whether monitors are faded in, so a monitor that registers later can catch up.
 * It implements I_HeartMonitor itself, so it accepts the same calls it broadcasts.
 */
using System.Collections.Generic;

public class HeartMonitorManager : I_HeartMonitor
{
    public static readonly HeartMonitorManager I = new HeartMonitorManager();

    public HeartRate currentHeartrate
    {
        get { return _currentHeartrate; }
    }

    public enum HeartRate
    {
        Low,
        Medium,
        Normal,
        Increased,
        SlighlyHigher,
        High,
        VeryHigh,
        Flatline
    }

    /// <summary>
    /// Starts as Low, the first enum member, until a rate is set.
    /// </summary>
    private HeartRate _currentHeartrate;

    private bool isActive;

    private List<I_HeartMonitor> monitors = new List<I_HeartMonitor>();

    public void AddNewHeartMonitor(I_HeartMonitor monitor)
    {
        // Duplicates are ignored; a monitor added while active is faded in at once.
        if (monitors.Contains(monitor))
        {
            return;
        }
        monitors.Add(monitor);

        if (isActive)
        {
            monitor.FadeIn();
        }
    }

    public void RemoveHeartMonitor(I_HeartMonitor monitor)
    {
        monitors.Remove(monitor);
    }

    public void FadeIn()
    {
        isActive = true;
        foreach (var monitor in monitors)
        {
            monitor.FadeIn();
        }
    }

    public void FadeOut()
    {
        isActive = false;
        foreach (var monitor in monitors)
        {
            monitor.FadeOut();
        }
    }

    public void SetMood(HeartRate heartRate)
    {
        _currentHeartrate = heartRate;
        foreach (var monitor in monitors)
        {
            monitor.SetMood(heartRate);
        }
    }

    public void SetHeartRatesOverTime(List<HeartRate> heartRates, float totalTime)
    {
        // Records the rate the sequence ends on, so monitors added later start from it. An empty
        // list throws here before any monitor is called.
        _currentHeartrate = heartRates[heartRates.Count - 1];
        foreach (var monitor in monitors)
        {
            monitor.SetHeartRatesOverTime(heartRates, totalTime);
        }
    }
}
