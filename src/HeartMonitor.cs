/*
 * Makes a dot image blink between two colors and glide from one heart-rate mood to the next. On
 * Awake it registers with HeartMonitorManager.I and takes the manager's current rate. Each frame,
 * Update ping-pongs the dot between currentStartColor and currentTargetColor. While a target mood
 * is set, it also lerps those colors and the blink speed from startHeartRateColor toward
 * endHeartRateColor over the target's transitionToDuration. When that time runs out, the target
 * becomes the start and the next mood queued by SetHeartRatesOverTime becomes the target.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class HeartMonitor : MonoBehaviour, I_HeartMonitor
{
    /// <summary>
    /// Settings for one mood, looked up by heartRate in the serialized array.
    /// </summary>
    [System.Serializable]
    public class HeartRateColor
    {
        public HeartMonitorManager.HeartRate heartRate;

        public float blinkSpeed;

        public float transitionToDuration;
        
        public Color startColor = Color.white;
        
        public Color endColor = Color.white;
    }

    [SerializeField]
    private HeartMonitorManager.HeartRate startMood;
    
    [SerializeField]
    private HeartRateColor[] heartRateColor;

    [SerializeField]
    private Image dot;

    private Tweener blinking;

    private Sequence masterSequence;

    private Color currentStartColor;

    private Color currentTargetColor;
    
    private float currentBlinkSpeed;

    private float yoyoAlpha;

    private float time;
    
    private float yoyoTime;

    private List<HeartRateColor> heartRateColors = new List<HeartRateColor>();

    private HeartRateColor startHeartRateColor;
    private HeartRateColor endHeartRateColor;

    private void Awake()
    {
        HeartMonitorManager.I.AddNewHeartMonitor(this);
        
        SetMood(HeartMonitorManager.I.currentHeartrate);
    }

    private void OnDestroy()
    {
        HeartMonitorManager.I.RemoveHeartMonitor(this);
    }

    private void Update()
    {
        // Nothing is drawn until a mood has been set; a rate with no configured entry leaves this
        // null.
        if (startHeartRateColor == null)
        {
            return;
        }

        // The blink phase advances faster at higher speed. With speed 2, after 0.75s yoyoTime is
        // 1.5, and PingPong gives 0.5 on the way back down.
        yoyoTime += Time.deltaTime * currentBlinkSpeed;
        yoyoAlpha = Mathf.PingPong(yoyoTime, 1f);
        dot.color = Color.Lerp(currentStartColor, currentTargetColor, yoyoAlpha);

        if (endHeartRateColor == null)
        {
            return;
        }

        time += Time.deltaTime;
        // Color.Lerp and Mathf.Lerp clamp progress at 1, so frames past the duration hold the
        // target values.
        var progress = time / endHeartRateColor.transitionToDuration;

        currentStartColor = Color.Lerp(startHeartRateColor.startColor, endHeartRateColor.startColor, progress);
        currentTargetColor = Color.Lerp(startHeartRateColor.endColor, endHeartRateColor.endColor, progress);
        currentBlinkSpeed = Mathf.Lerp(startHeartRateColor.blinkSpeed, endHeartRateColor.blinkSpeed, progress);

        if (time > endHeartRateColor.transitionToDuration)
        {
            startHeartRateColor = endHeartRateColor;
            endHeartRateColor = heartRateColors.Dequeue();
            // Leftover time carries into the next step: with a 2s duration and time at 2.1, the
            // next transition starts at 0.1s. A null next target resets time to 0, and the null
            // check above then stops transitions.
            time = endHeartRateColor == null ? 0 : time - startHeartRateColor.transitionToDuration;
        }
    }

    public void SetMood(HeartMonitorManager.HeartRate heartRate)
    {
        Debug.Log(("Setting heart rate: " + heartRate).Yellow());
        // Looks the rate up; a rate with no configured entry yields null.
        SetMood(MoodColorForHeartRate(heartRate));
    }
    
    public void SetMood(HeartRateColor moodColor)
    {
        // The first mood becomes both start and target. Later moods only replace the target, and
        // time is not reset, so progress continues from the running transition.
        if (startHeartRateColor == null)
        {
            startHeartRateColor = moodColor;
        }
        endHeartRateColor = moodColor;
    }

    public void SetHeartRatesOverTime(List<HeartMonitorManager.HeartRate> heartRates, float totalTime)
    {
        // Splits the total evenly; for example, three rates over 6s give 2s each.
        var transitionTime = totalTime / heartRates.Count;
        foreach (var heartRate in heartRates)
        {
            var moodColor = MoodColorForHeartRate(heartRate);
            // The entry is the configured object itself, not a copy, so this duration stays on it
            // for later lookups of the same rate.
            moodColor.transitionToDuration = transitionTime;
            heartRateColors.Add(moodColor);
        }

        // A target is pulled only when none is active; otherwise the queued entries wait until the
        // current transition finishes.
        if (endHeartRateColor == null)
        {
            endHeartRateColor = heartRateColors.Dequeue();
        }
    }

    /// <summary>
    /// Empty, so manager fades have no effect on this monitor.
    /// </summary>
    public void FadeIn()
    {
    }

    public void FadeOut()
    {
    }

    private HeartRateColor MoodColorForHeartRate(HeartMonitorManager.HeartRate heartRate)
    {
        // Linear search in which the first matching entry wins.
        foreach (var moodColor in heartRateColor)
        {
            if (heartRate == moodColor.heartRate)
            {
                return moodColor;
            }
        }

        return null;
    }
}
