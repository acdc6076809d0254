using System.Collections.Generic;

/// <summary>
/// Anything that shows or plays the heart rate.
/// </summary>
public interface I_HeartMonitor
{
    void SetMood(HeartMonitorManager.HeartRate heartRate);
    void SetHeartRatesOverTime(List<HeartMonitorManager.HeartRate> heartRates, float totalTime);
    void FadeIn();
    void FadeOut();
}
