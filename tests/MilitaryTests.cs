/*
 * Plays the military channel in the example scene: the info line and its question buttons, the
 * yes/no answers and their treason values, the decryption minigame with its tutorial, and swiping
 * between the channels. The small static helpers read scene state such as alphas, positions,
 * playing sounds and analytics counts, so the tests can assert on it. Several tests depend on the
 * main channel reaching its timed choice first, through Game.PlayToTimedChoice.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;
using WKSoundManagement;
using Xunit;

/// <summary>
/// The military channel played through the example's scene: its info line, the treason question,
/// the minigame that decrypts Hanna's messages, and swiping between the channels.
/// </summary>
public class MilitaryTests {
    /// <summary>
    /// Texts compared on the info lines and in the feed; Decoded is the feed line that appears once
    /// the minigame is won.
    /// </summary>
    const string Question = "Give them Hanna's position?", Transmitted = "Position transmitted. Squad on the way.",
        Silent = "Transmitter silent. Case closed.", Decoded = "You got it! Thank you.";

    /// <summary>
    /// Hanna's first choice answered: channel_2 starts, and its question is open from about 8 s.
    /// </summary>
    static Example PlayToQuestion() {
        Example game = Game.PlayToTimedChoice();
        game.Run(2);
        return game;
    }

    /// <summary>
    /// Both of Hanna's choices answered: the story has switched to the military channel and
    /// waits for the minigame.
    /// </summary>
    static Example PlayToMinigame() {
        Example game = Game.PlayToTimedChoice();
        game.Do("2");
        game.RunUntilWaiting();
        return game;
    }

    /// <summary>
    /// Swipes to the military channel unless the story has switched to it, and lets it slide in.
    /// </summary>
    static void ShowMilitary(Example game) {
        if (ChannelSwiping.I.onMainChannel) game.Do("swipe");
        game.Run(0.5f);
    }

    /// <summary>
    /// The question counts as shown while the yes button's parent is active in the hierarchy.
    /// </summary>
    static bool QuestionButtonsShown(Example game) {
        return game.Scene.yes.transform.parent.gameObject.activeInHierarchy;
    }

    /// <summary>
    /// The info line's visibility is the alpha of the CanvasGroup on infoLeft's parent.
    /// </summary>
    static float InfoLineAlpha(Example game) {
        return game.Scene.infoLeft.transform.parent.GetComponent<CanvasGroup>().alpha;
    }

    /// <summary>
    /// Visibility of the decrypted overlay is the alpha of the fade manager's CanvasGroup.
    /// </summary>
    static float DecryptedAlpha() {
        return MilitaryChannelFadeManager.I.GetComponent<CanvasGroup>().alpha;
    }

    static Vector2 ChannelsPosition() {
        return ChannelSwiping.I.GetComponent<RectTransform>().anchoredPosition;
    }

    /// <summary>
    /// A sound counts as playing when any AudioSource under the sound manager has a clip named
    /// after the enum value and is playing.
    /// </summary>
    static bool Playing(System.Enum sound) {
        return new List<AudioSource>(Sound_Manager.I.GetComponentsInChildren<AudioSource>()).Exists(s => s.clip.name == sound.ToString() && s.isPlaying);
    }

    static int OpenedMilitaryEvents() {
        return Analytics.sentEvents.FindAll(e => e.name == "Opened Military Channel").Count;
    }

    [Fact]
    public void MilitaryLinesReachTheInfoLineAndPulseTheIndicatorOnTheMainChannel() {
        Example game = Game.Start();
        game.RunUntilWaiting();
        game.Do("1");
        List<string> lines = new List<string>();
        float pulse = 0;
        // Over 180 frames, the loop records each new non-empty infoLeft text once. A text is
        // skipped when it repeats the previous entry, and the loop keeps the strongest alpha the
        // new-message indicator reached.
        for (int i = 0; i < 180; i++) {
            EngineHost.Step(Example.FRAME);
            pulse = Mathf.Max(pulse, game.Scene.newMessage.color.a);
            string line = game.Scene.infoLeft.text;
            if (line.Length > 0 && (lines.Count == 0 || lines[lines.Count - 1] != line)) lines.Add(line);
        }
        Assert.True(ChannelSwiping.I.onMainChannel);
        Assert.Equal(new[] { "Unknown transmitter active near sector 3/7.", "Command requests a decision." }, lines);
        Assert.True(pulse > 0.9f);
        // Both lines arrive while the main channel stays in front, and the indicator pulses above
        // 0.9.
        Assert.True(Playing(ChannelSwitch.NewMessages));

        game.Do("swipe");
        game.Run(1);
        // Swiping to the military channel clears the indicator.
        Assert.Equal(0, game.Scene.newMessage.color.a);
    }

    [Fact]
    public void YesStartsTheNodeCommitsTreasonAndReplaysWithoutTheQuestion() {
        Example game = PlayToQuestion();
        Assert.Equal(Question, game.Scene.infoRight.text);
        Assert.True(QuestionButtonsShown(game));
        ShowMilitary(game);
        // "yes" closes the question, shows Transmitted and stores treason as 1.
        game.Do("yes");
        game.Run(2);
        Assert.False(QuestionButtonsShown(game));
        Assert.Equal(Transmitted, game.Scene.infoLeft.text);
        Assert.Equal(1, Savegame.I.commitedTreason);
        EngineHost.Pause(true);

        game = Game.Start(keepSave: true);
        bool asked = false;
        // For 240 frames after the restart, neither the buttons nor the question text may appear
        // even once. Transmitted comes back from the save.
        for (int i = 0; i < 240; i++) {
            EngineHost.Step(Example.FRAME);
            asked |= QuestionButtonsShown(game) || game.Scene.infoRight.text == Question;
        }
        Assert.False(asked);
        Assert.Equal(Transmitted, game.Scene.infoLeft.text);
    }

    [Fact]
    public void NoChangesTheStoryOnlyWhileHannaIsDying() {
        Example game = PlayToQuestion();
        ShowMilitary(game);
        game.Do("no");
        // Before the timeout item exists, "no" only closes the question: the info line is empty
        // and treason stays 0.
        game.Run(3);
        Assert.False(QuestionButtonsShown(game));
        Assert.Equal("", game.Scene.infoLeft.text);
        Assert.Equal(0, Savegame.I.commitedTreason);

        game = PlayToQuestion();
        // Letting the main channel's choice time out grants v108_1_die. With that item, "no" shows
        // Silent and stores treason as -1.
        game.Run(6);
        Assert.True(Game_ItemHolder.I.CheckForItem("v108_1_die"));
        ShowMilitary(game);
        game.Do("no");
        game.Run(2);
        Assert.False(QuestionButtonsShown(game));
        Assert.Equal(Silent, game.Scene.infoLeft.text);
        Assert.Equal(-1, Savegame.I.commitedTreason);
    }

    [Fact]
    public void UnansweredQuestionIsTakenBackLaterInTheStory() {
        Example game = PlayToMinigame();
        Assert.True(QuestionButtonsShown(game));
        // The question stays open through the minigame. When the story reaches the paywall it is
        // withdrawn, and the info line is hidden without any treason being stored.
        game.Do("dots");
        game.Run(20);
        Assert.True(PaywallManager.I.Visible);
        Assert.False(QuestionButtonsShown(game));
        Assert.Equal(0, InfoLineAlpha(game));
        Assert.Equal(0, Savegame.I.commitedTreason);
    }

    [Fact]
    public void TappingHannaShowsHerInfoForAWhileButNotOverTheQuestion() {
        Example game = PlayToQuestion();
        ShowMilitary(game);
        // While the question is open, tapping the character leaves infoLeft empty and keeps the
        // question on infoRight.
        game.Do("hanna");
        game.Run(1);
        Assert.Equal("", game.Scene.infoLeft.text);
        Assert.Equal(Question, game.Scene.infoRight.text);

        game.Do("no");
        // Once "no" has closed the question, the same tap shows the info text at alpha 1. Four
        // seconds later it has faded to 0.
        game.Do("hanna");
        game.Run(1);
        Assert.Equal("Hanna, field medic. Last signal: sector 3/7", game.Scene.infoLeft.text);
        Assert.Equal("", game.Scene.infoRight.text);
        Assert.Equal(1, InfoLineAlpha(game));
        game.Run(4);
        Assert.Equal(0, InfoLineAlpha(game));
    }

    [Fact]
    public void PartialDragRewindsWithoutWinningAndFullDragDecryptsAndLetsTheStoryGoOn() {
        Example game = PlayToMinigame();
        Assert.False(ChannelSwiping.I.onMainChannel);
        GUI_Decrypt_DecryptionArea area = game.Scene.feed.GetComponentInChildren<GUI_Decrypt_DecryptionArea>();
        // The decryption area shows the one encrypted line before anything is dragged.
        Assert.Equal(new[] { "Coordinates of the checkpoint: grid 4 by 2." }, new List<Text>(area.GetComponentsInChildren<Text>()).ConvertAll(t => t.text));
        game.Tap(game.Scene.tutorial);
        game.Run(1);

        // A drag through only 2 landmarks does not win. After 10 seconds the overlay is still at 0
        // and the thank-you line has not appeared.
        game.DragThroughLandmarks(2);
        game.Run(10);
        Assert.Equal(0, DecryptedAlpha());
        Assert.DoesNotContain(Decoded, game.FeedTexts());

        // A full drag wins at once: the overlay is at 1 and the feed continues. The overlay fades
        // back to 0 within 10 seconds.
        game.DragThroughLandmarks();
        game.Run(1);
        Assert.Equal(1, DecryptedAlpha());
        Assert.Contains(Decoded, game.FeedTexts());
        game.Run(10);
        Assert.Equal(0, DecryptedAlpha());
    }

    [Fact]
    public void DemoIgnoresDragsUntilItsTutorialIsStoppedForGood() {
        Example game = PlayToMinigame();
        // Before the tutorial has been tapped, the demo ignores a full drag.
        game.DragThroughLandmarks();
        game.Run(1);
        Assert.Equal(0, DecryptedAlpha());
        Assert.DoesNotContain(Decoded, game.FeedTexts());

        // Stopped while the demo's line is on its way to the second point.
        List<Vector2> points = (List<Vector2>)typeof(ConnectDots).GetField("points", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Object.FindObjectOfType<ConnectDots>());
        // The private points list of ConnectDots is read through reflection. The loop steps up to
        // 300 frames until the demo line has exactly 2 points, so the tap lands mid-line.
        for (int i = 0; i < 300 && points.Count != 2; i++) EngineHost.Step(Example.FRAME);
        game.Tap(game.Scene.tutorial);
        game.Run(1.5f);
        // The tutorial is destroyed with no logged exceptions, and it stays absent after a restart
        // with the kept save.
        Assert.True(game.Scene.tutorial == null);
        Assert.Empty(EngineHost.Exceptions);
        EngineHost.Pause(true);
        game = Game.Start(keepSave: true, seconds: Example.FRAME);
        Assert.True(game.Scene.tutorial == null);
    }

    [Fact]
    public void SwipePastAFifthSlidesToTheMilitaryChannelWithItsSoundMixAndAnalytics() {
        Example game = Game.Start();
        game.RunUntilWaiting();
        EngineHost.Touch(new Vector2(900, 960), TouchPhase.Began);
        EngineHost.Touch(new Vector2(880, 960), TouchPhase.Moved);
        // The finger moves 540 px left from its first move and is still down. The channels follow
        // to -540, and the mixer already weighs the military mix at 0.75.
        EngineHost.Touch(new Vector2(360, 960), TouchPhase.Moved);
        game.Run(3 * Example.FRAME);
        Assert.Equal(new Vector2(-540, 0), ChannelsPosition());
        Assert.Equal(new[] { 0.25f, 0.75f }, game.Scene.mixer.lastWeights);

        EngineHost.Touch(new Vector2(360, 960), TouchPhase.Ended);
        // On release the channels slide to a full channel width of -1080. The mixer moves entirely
        // to the military side, its switch sound plays, and one analytics event is sent with
        // Session 1.
        game.Run(1);
        Assert.False(ChannelSwiping.I.onMainChannel);
        Assert.Equal(new Vector2(-1080, 0), ChannelsPosition());
        Assert.Equal(new[] { 0f, 1f }, game.Scene.mixer.lastWeights);
        Assert.True(Playing(ChannelSwitch.ToMilitary));
        Assert.Equal(1, OpenedMilitaryEvents());
        Assert.Equal(1, (int)Analytics.sentEvents.Find(e => e.name == "Opened Military Channel").data["Session"]);

        game.Do("swipe");
        game.Run(1);
        Assert.True(ChannelSwiping.I.onMainChannel);
        Assert.Equal(Vector2.zero, ChannelsPosition());
        Assert.Equal(new[] { 1f, 0f }, game.Scene.mixer.lastWeights);
        Assert.True(Playing(ChannelSwitch.ToMain));
        // Swiping back plays the return sound and resets the mix without sending another open
        // event.
        Assert.Equal(1, OpenedMilitaryEvents());
    }

    [Fact]
    public void ShortVerticalAndBlockedSwipesStayOnTheMainChannel() {
        Example game = Game.Start();
        game.RunUntilWaiting();
        // A 200 px drag moves the channels more than 100 px while held, but they spring back to
        // zero afterwards.
        EngineHost.Swipe(new Vector2(900, 960), new Vector2(700, 960), 5);
        Assert.True(ChannelsPosition().x < -100);
        game.Run(1);
        Assert.Equal(Vector2.zero, ChannelsPosition());

        // A mostly vertical drag never moves the channels.
        EngineHost.Swipe(new Vector2(700, 1500), new Vector2(400, 400), 5);
        Assert.Equal(Vector2.zero, ChannelsPosition());

        // With the options panel open, the swipe is blocked entirely and no open event is sent.
        game.Scene.options.SetActive(true);
        game.Do("swipe");
        game.Run(1);
        Assert.True(ChannelSwiping.I.onMainChannel);
        Assert.Equal(Vector2.zero, ChannelsPosition());
        Assert.Equal(0, OpenedMilitaryEvents());
    }
}
