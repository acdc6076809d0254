using UnityEngine;

/// <summary>
/// Marks the "is writing" object of a loop; it is only shown and hidden.
/// </summary>
public class GUI_WritingIndicator : MonoBehaviour {
}
