using UnityEngine;

/// <summary>
/// Marks the debug object of the plain content managers; GUI_LoopFactory switches it on or off.
/// </summary>
public class Debug_ContentManager : MonoBehaviour {
}
