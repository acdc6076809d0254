using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using VoxelBusters.NativePlugins;
using WKSoundManagement;
using Xunit;

/// <summary>
/// What the story's moods and heart rates light and play in the example's scene, the voice
/// visualizer, the loading screen, the music and the rate dialog.
/// </summary>
public class EffectsTests {
    const HeartMonitorManager.HeartRate High = HeartMonitorManager.HeartRate.High;

    /// <summary>
    /// The source of a loop group (Sound_BGLoopManager's child named like the group) that holds
    /// the clip, or null.
    /// </summary>
    static AudioSource Loop(string group, System.Enum clip) {
        Transform manager = Sound_BGLoopManager.I.transform;
        for (int i = 0; i < manager.childCount; i++) {
            if (manager.GetChild(i).name != group) continue;
            foreach (AudioSource source in manager.GetChild(i).GetComponentsInChildren<AudioSource>()) {
                if (source.clip != null && source.clip.name == clip.ToString()) return source;
            }
        }
        return null;
    }

    static float Mixer(Example game, string parameter) {
        float value;
        game.Scene.mixer.GetFloat(parameter, out value);
        return value;
    }

    /// <summary>
    /// The highest bar of the visualizer, 0 (resting) to 1 (full height).
    /// </summary>
    static float Loudest(Example game) {
        float loudest = 0;
        foreach (Transform holder in game.Scene.visualizer.GetComponentsInChildren<Transform>()) {
            if (holder.name == "Bar") loudest = Mathf.Max(loudest, 1 + holder.GetComponent<RectTransform>().sizeDelta.y / 96);
        }
        return loudest;
    }

    static string Translation(string key) {
        return GeneralTranslationHolder.I.GetText(key).GetText();
    }

    [Fact]
    public void StoryHeartRateChangeBlendsTheDotAndFadesTheHeartbeatIn() {
        Example game = Game.Start();
        game.RunUntilWaiting();
        game.Do("1");
        // "heart rate normal to high fade 4": two steps of 2 s, Normal then High. The scene gives
        // rate r the dot green 0.1 r: Normal 0.2, High 0.5, VeryHigh 0.6.
        for (int i = 0; i < 300 && HeartMonitorManager.I.currentHeartrate != High; i++) EngineHost.Step(Example.FRAME);
        Assert.Equal(-80, Mixer(game, "c1_heart_vol"));

        game.Run(1.9f);
        Assert.Equal(0.2f, game.Scene.heartDot.color.g, 3);
        game.Run(1);
        Assert.InRange(game.Scene.heartDot.color.g, 0.3f, 0.4f);
        Assert.InRange(Mixer(game, "c1_heart_vol"), -70, -5);
        game.Run(1.2f);
        Assert.Equal(0.5f, game.Scene.heartDot.color.g, 3);
        game.Run(2);
        Assert.Equal(0, Mixer(game, "c1_heart_vol"));
        // The first rate's heartbeat came in at 2.03 s; High's comes in once that one has played
        // its 7 s, at 10.03 s, and fades in over it.
        AudioSource high = Loop("heartBeat", HeartBeats.loop_heartbeat_03);
        Assert.InRange(high.time, 1, 2);
        Assert.InRange(high.volume, 0.3f, 0.9f);
        Assert.True(Loop("heartBeat", HeartBeats.loop_heartbeat_01).isPlaying);
        Assert.Equal(high.volume, Loop("heartBeat_veins", HeartBeats.loop_veins_02).volume);

        // The timed choice runs out: "heart rate veryhigh" blends in VeryHigh's own 1 s.
        for (int i = 0; i < 300 && HeartMonitorManager.I.currentHeartrate == High; i++) EngineHost.Step(Example.FRAME);
        game.Run(0.5f);
        Assert.InRange(game.Scene.heartDot.color.g, 0.52f, 0.58f);
        game.Run(0.6f);
        Assert.Equal(0.6f, game.Scene.heartDot.color.g, 3);
    }

    [Fact]
    public void MoodChainPlaysItsLastMoodsOverlayInStepWithTheBaseLoop() {
        Example game = Game.Start();
        game.RunUntilWaiting();
        game.Run(6);
        Assert.True(new Game_Ambients(Story_Holder.GetHolder("channel_1"), HeartMonitorManager.I, game.Scene.grid).Resolve("light joy to fear fade 4", null, 1));
        game.Run(6);
        // It came in at the next switch point (10.03 s) where the base loop was, and faded in.
        Assert.Null(Loop("additionalLoops", Atmo.loop_music_joy));
        AudioSource overlay = Loop("additionalLoops", Atmo.loop_music_fear);
        Assert.InRange(overlay.time, 0.5f, 16);
        Assert.Equal(Loop("baseSound", Atmo.loop_music_base).time, overlay.time, 3);
        Assert.Equal(1, overlay.volume);
    }

    [Fact]
    public void NewTrackStartsOnTheFirstSwitchPointAfterTheMinimumRuntime() {
        Example game = Game.Start();
        // Switch points every 2 s from the first frame (1/30 s); the first heartbeat came in at
        // the first one and has played 5 s. At the next point (8.03 s) it would have played 6 s,
        // under the 7 s minimum, so the new one comes in at 10.03 s.
        game.Run(7);
        HeartMonitorManager.I.SetMood(High); // as "heart rate high" does
        AudioSource next = Loop("heartBeat", HeartBeats.loop_heartbeat_03);
        game.Run(2.9f);
        Assert.Equal(0, next.time);
        game.Run(0.2f);
        Assert.InRange(next.time, 0.05f, 0.2f);
        Assert.True(Loop("heartBeat", HeartBeats.loop_heartbeat_01).isPlaying);

        // A change during the cross-fade keeps the new heartbeat playing, and the next one waits
        // for its minimum runtime: 18.03 s.
        HeartMonitorManager.I.SetMood(HeartMonitorManager.HeartRate.VeryHigh);
        AudioSource last = Loop("heartBeat", HeartBeats.loop_heartbeat_04);
        Assert.Equal(HeartBeats.loop_heartbeat_03.ToString(), next.clip.name);
        game.Run(7.8f);
        Assert.True(next.isPlaying);
        Assert.Equal(0, last.time);
        game.Run(0.2f);
        Assert.InRange(last.time, 0.05f, 0.2f);
    }

    [Fact]
    public void HeartbeatButtonBurstsForElevenSecondsUnlessTheStoryWantsTheHeartbeat() {
        Example game = Game.Start();
        game.RunUntilWaiting();
        game.Run(3);
        Sound_BGLoopManager.I.FadeHeartbeatByButton();
        game.Run(10.8f);
        Assert.Equal(0, Mixer(game, "c1_heart_vol"));
        game.Run(2.5f);
        Assert.Equal(-80, Mixer(game, "c1_heart_vol"));

        HeartMonitorManager.I.SetMood(High);
        game.Run(1);
        float rising = Mixer(game, "c1_heart_vol");
        Sound_BGLoopManager.I.FadeHeartbeatByButton();
        game.Run(0.2f);
        Assert.InRange(Mixer(game, "c1_heart_vol"), rising + 1, -5);

        HeartMonitorManager.I.SetMood(HeartMonitorManager.HeartRate.Normal);
        game.Run(6);
        Sound_BGLoopManager.I.FadeHeartbeatByButton();
        game.Run(1);
        HeartMonitorManager.I.SetMood(High);
        game.Run(13);
        Assert.Equal(0, Mixer(game, "c1_heart_vol"));
    }

    [Fact]
    public void VisualizerMakesWavesWhileHannaTypesAndItsTapTypesTheTranscriptorStatus() {
        Random.InitState(1);
        Example game = Game.Start(seconds: 0.8f);
        float typing = 0, silent = 0;
        while (!game.FeedTexts().Contains("Sorry. Wrong channel.")) {
            EngineHost.Step(Example.FRAME);
            typing = Mathf.Max(typing, Loudest(game));
        }
        game.Run(1);
        for (int i = 0; i < 90; i++) {
            EngineHost.Step(Example.FRAME);
            silent = Mathf.Max(silent, Loudest(game));
        }
        Assert.True(typing > 0.5f);
        Assert.True(silent < 0.15f);

        game.Tap(game.Scene.visualizer);
        game.Run(1);
        Assert.Equal(Translation("Info_Transcriptor_processing"), game.Scene.visualizerStatus.text);
        game.Run(4);
        Assert.Equal(" ", game.Scene.visualizerStatus.text);

        // A second tap before the first one's fade-out starts a run of its own.
        game.Tap(game.Scene.visualizer);
        game.Run(3);
        game.Tap(game.Scene.visualizer);
        game.Run(2);
        Assert.Equal(Translation("Info_Transcriptor_processing"), game.Scene.visualizerStatus.text);
        game.Run(3);
        Assert.Equal(" ", game.Scene.visualizerStatus.text);
        Assert.Equal(0, game.Scene.visualizerStatus.transform.parent.GetComponent<CanvasGroup>().alpha);
    }

    [Fact]
    public void LoadingScreenTypesItsTextsThenTheIngameButtonsFadeIn() {
        Example game = Game.Start(seconds: Example.FRAME);
        Text[] texts = GUI_LoadingScreen.I.GetComponentsInChildren<Text>();
        Assert.Equal("Please wait", texts[2].text);
        game.Run(1);
        Assert.Equal("Resuming connection", texts[0].text);
        Assert.False(GUI_LoadingScreen.I.gameObject.activeSelf);
        Assert.Equal(1, Object.FindObjectOfType<UI_IngameButtonElement>().GetComponent<CanvasGroup>().alpha);
    }

    [Fact]
    public void MusicSwitchedOffStaysOffInANewScene() {
        Game.Start(seconds: 1);
        Assert.True(Sound_BGLoopManager.I.MusicEnabled());
        Sound_BGLoopManager.I.ToggleMusic(false);
        Example game = Game.Start(keepSave: true, seconds: Example.FRAME);
        Assert.False(Sound_BGLoopManager.I.MusicEnabled());
        Assert.Equal(-80, Mixer(game, "Music_Volume"));
    }

    [Fact]
    public void ClosedOptionsReturnToTheMixOfTheShownChannel() {
        Example game = Game.Start();
        game.RunUntilWaiting();
        game.Do("swipe");
        Sound_BGLoopManager.I.ToggleOptions(true);
        Assert.Equal(new[] { 1f }, game.Scene.mixer.lastWeights);
        Sound_BGLoopManager.I.ToggleOptions(false);
        Assert.Equal(new[] { 0f, 1f }, game.Scene.mixer.lastWeights);
    }

    [Fact]
    public void RateDialogShowsGermanTextsWithTheAppNameAndButtonsInOrder() {
        Game.Start();
        Application.systemLanguage = SystemLanguage.German;
        RateApp.TryRate();
        List<RateMyApp.Dialog> shown = NPBinding.Utility.RateMyApp.ShownDialogs;
        RateMyApp.Dialog dialog = shown[shown.Count - 1];
        Assert.Equal("Gefällt dir die Geschichte?", dialog.title);
        Assert.Equal("Wenn dir Program gefällt, nimm dir bitte kurz Zeit für eine Bewertung.", dialog.message);
        Assert.Equal(new[] { "Program bewerten", "Später erinnern", "Nein, danke" }, dialog.buttons);
    }
}
