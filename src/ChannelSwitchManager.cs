using UnityEngine;

public class ChannelSwitchManager : IResetable
{
    public System.Action onSwitchingStarted;
    public System.Action<float> onSwitchingStateUpdated;
    public System.Action<float> onSwitchingEnded;

    public static class SiwtchState { public const float ON = 1; }

    private bool _isSwitching;

    private float _currentSwitchState = 1;
    public float currentSwitchState
    {
        get { return _currentSwitchState; }
    }

    public bool isSwitching
    {
        get { return _isSwitching; }
    }

    private ChannelSwitchManager()
    {
        SaveInitialState();
    }

    public static readonly ChannelSwitchManager I = new ChannelSwitchManager();

    public void StartedSwitching()
    {
        _isSwitching = true;
        if (onSwitchingStarted != null)
            onSwitchingStarted();
    }

    public void UpdateSwitching(float switchState)
    {
        // Listeners run before the field is updated, so reading currentSwitchState inside a
        // callback still gives the previous value.
        if (onSwitchingStateUpdated != null)
            onSwitchingStateUpdated(switchState);
        _currentSwitchState = switchState;
    }

    public void FinishedSwitching(float switchState)
    {
        _isSwitching = false;
        if (onSwitchingEnded != null)
            onSwitchingEnded(switchState);
        _currentSwitchState = switchState;
    }

    float initialSwitchState;
    bool initial_isSwitching;

    public void SaveInitialState()
    {
        initialSwitchState = _currentSwitchState;
        initial_isSwitching = _isSwitching;
    }

    /// <summary>
    /// Restores only the two state values; event subscribers stay attached.
    /// </summary>
    public void Reset()
    {
        _currentSwitchState = initialSwitchState;
        _isSwitching = initial_isSwitching;
    }
}
