using UnityEngine;

/// <summary>
/// The debug object of the ES feed setup; it points at the channel's scroller controller.
/// </summary>
public class ES_Debug_ContentManager : MonoBehaviour {
    public ES_ScrollerController controller;
}
