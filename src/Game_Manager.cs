using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Starts the game: loads items and the savegame, starts Hanna's channel and keeps the loading
/// screen up while the saved history replays.
/// </summary>
public class Game_Manager : WonderSingleton<Game_Manager> {
    [SerializeField]
    private VoiceVisualizerEffect voiceVisualizer;

    public event Action LoadingFinished;

    private void Start() {
        GUI_LoadingScreen.I.ShowFor(0);
        Game_ItemHolder.I.Reset();
        foreach (Story_Item item in Story_Holder.LoadItems()) {
            Game_ItemHolder.AddGeneralItem(item);
        }
        Savegame.Load();
        Savegame.I.BuildLoadingList();
        voiceVisualizer.Init(ChannelNames.IDENT_CHANNEL_HANNA);
        StartLoop(ChannelNames.IDENT_CHANNEL_HANNA, Story_Holder.GetHolder(ChannelNames.IDENT_CHANNEL_HANNA).GetFirstNode().identifier);
        StartCoroutine(FinishLoading());
    }

    /// <summary>
    /// Waits a frame, so that every Start has run and subscribed, then until the replay is done.
    /// </summary>
    private IEnumerator FinishLoading() {
        yield return null;
        while (Savegame.I.HasNodesInLoadingList()) yield return null;
        GUI_LoadingScreen.I.ShowFor(-1);
        UI_IngameButtonElementsManager.I.ToggleUIButtons(true);
        if (LoadingFinished != null) LoadingFinished();
    }

    public void StartLoop(string channelIdentifier, string nodeIdentifier) {
        WonderSingleton<GUI_LoopFactory>.I.GetLoopManagerForChannel(Story_Holder.GetHolder(channelIdentifier)).StartLoop(nodeIdentifier);
    }

    public void HideTreasonButton() {
        TreasonButtonManager.I.HideTreasonButton();
    }

    private void OnApplicationPause(bool paused) {
        if (paused) Savegame.Save();
    }
}
