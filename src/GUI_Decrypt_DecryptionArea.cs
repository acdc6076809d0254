using System;
using UnityEngine;

/// <summary>
/// Holds one loop's encrypted messages. Winning the scene's connect-the-dots minigame solves it.
/// </summary>
public class GUI_Decrypt_DecryptionArea : MonoBehaviour {
    private ConnectDots minigame;
    private Action solveCallback;
    private bool open;

    /// <summary>
    /// The minigame has a single difficulty, so the value is not used.
    /// </summary>
    public void StartNewArea(int difficulty, Action solveCallback) {
        this.solveCallback = solveCallback;
        open = true;
        minigame = FindObjectOfType<ConnectDots>();
        if (minigame == null) {
            Debug.LogError("No ConnectDots minigame to solve the encryption area");
            return;
        }
        minigame.OnGameSuccess += Solve;
    }

    /// <summary>
    /// Once the area is closed it takes no more messages; a late one is dropped.
    /// </summary>
    public void AddTextfield(GameObject messageObject, Text_Container text) {
        if (!open) {
            Debug.LogError("Encryption area is closed, dropping: " + text.GetText());
            Destroy(messageObject);
            return;
        }
        messageObject.transform.SetParent(transform, false);
    }

    /// <summary>
    /// Closes the area to new messages. It can still be solved, so a waiting loop goes on.
    /// </summary>
    public void FinishedWritingArea() {
        open = false;
    }

    private void Solve() {
        minigame.OnGameSuccess -= Solve;
        Action callback = solveCallback;
        solveCallback = null;
        if (callback != null) callback();
    }

    private void OnDestroy() {
        if (minigame != null) minigame.OnGameSuccess -= Solve;
    }
}
