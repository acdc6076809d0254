using UnityEngine;

/// <summary>
/// Marks the scroller of the ES feed setup, which GUI_LoopFactory switches off when it is not used.
/// </summary>
public class ES_EnhancedScroller : MonoBehaviour {
}
