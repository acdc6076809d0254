using UnityEngine;

/// <summary>
/// The options screen; while it is open the channels can't be swiped.
/// </summary>
public class Data_Options : WonderSingleton<Data_Options> {
    [SerializeField]
    private GameObject panel;

    public bool IsActive {
        get { return panel.activeSelf; }
    }
}
