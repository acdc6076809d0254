using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The military channel's content target. Its texts go to the info line, so it only keeps the
/// channel and lets the minigame solve the encryption areas.
/// </summary>
public class ES_LocationScrollerController : MonoBehaviour, I_GUIContentManagerBasics {
    [SerializeField]
    private ConnectDots minigame;
    private string identifier;
    private Dictionary<int, Action> solveCallbacksByLoop = new Dictionary<int, Action>();

    public void Init(string identifier) {
        this.identifier = identifier;
    }

    public void ChangeMessageStyle(string styleIdentifier) { }

    /// <summary>
    /// A second area for the same loop replaces the first one's callback.
    /// </summary>
    public void StartEncryptionArea(int loopID, int difficulty, Action solveCallback) {
        if (minigame == null) {
            Debug.LogError("No minigame to solve the encryption area of " + identifier);
            return;
        }
        if (solveCallbacksByLoop.Count == 0) minigame.OnGameSuccess += Solve;
        solveCallbacksByLoop[loopID] = solveCallback;
    }

    /// <summary>
    /// No texts go into the area, so there is nothing to close; the minigame can still solve it.
    /// </summary>
    public void EndEncryptionArea(int loopID) { }

    /// <summary>
    /// One win solves every open area, each once.
    /// </summary>
    private void Solve() {
        minigame.OnGameSuccess -= Solve;
        List<Action> callbacks = new List<Action>(solveCallbacksByLoop.Values);
        solveCallbacksByLoop.Clear();
        foreach (Action callback in callbacks) {
            if (callback != null) callback();
        }
    }

    private void OnDestroy() {
        if (minigame != null) minigame.OnGameSuccess -= Solve;
    }
}
