/*
 * Plays the example scene through the Game and Example helpers, taps options by their labels and
 * advances time with Run, Step and RunUntilWaiting. Each test then checks the visible feed texts,
 * the Savegame string, the item holder, the timer bars or the analytics events. The restart tests
 * call EngineHost.Pause(true) before Game.Start(keepSave: true), so the second run sees only what
 * the kept save carries. The feed is expected to come back unchanged, and the story to continue or
 * wait from the same point.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Hanna's channel played through the example's scene, with taps where a finger would tap.
/// </summary>
public class GameFlowTests {
    /// <summary>
    /// Shared feed lines: Greeting opens the feed, Chased precedes the timed choice, and TimedOut
    /// appears only when that choice runs out.
    /// </summary>
    const string Greeting = "Hello? Is anyone on this channel?", Chased = "Someone is coming! What do I do?", TimedOut = "Why don't you answer?!";

    /// <summary>
    /// Answers the timed choice with option "2" and runs until the story stops at the minigame. It
    /// then solves the minigame with "dots" and runs 3 more seconds, which puts the channel into
    /// its offline downtime.
    /// </summary>
    static Example PlayToDowntime() {
        Example game = Game.PlayToTimedChoice();
        game.Do("2");
        game.RunUntilWaiting();
        game.Do("dots");
        game.Run(3);
        return game;
    }

    /// <summary>
    /// Reads the fill Image from child index 1 of every timer button in the feed. The timeout test
    /// expects each bar at 1 and the answered test expects each at 0, so this relies on that child
    /// order.
    /// </summary>
    static List<Image> TimerBars(Example game) {
        return new List<GUI_Decision_Button_Timer>(game.Scene.feed.GetComponentsInChildren<GUI_Decision_Button_Timer>()).ConvertAll(b => b.transform.GetChild(1).GetComponent<Image>());
    }

    [Fact]
    public void StartShowsLoadingScreenThenHannasFirstMessagesAndChoices() {
        Example game = Game.Start();
        // After a single frame the loading screen is still up; it is hidden only once the story
        // has run to its first wait.
        EngineHost.Step(Example.FRAME);
        Assert.True(GUI_LoadingScreen.I.gameObject.activeSelf);
        game.RunUntilWaiting();
        Assert.False(GUI_LoadingScreen.I.gameObject.activeSelf);
        // The feed holds the greeting, one more line and the two option texts, in that order.
        Assert.Equal(new[] { Greeting, "It's me, Hanna. I found this radio in the ruins.", "I hear you. Where are you?", "Sorry. Wrong channel." }, game.FeedTexts());
    }

    [Fact]
    public void TappingAnOptionFollowsItsEdgeAndSavesTheDecision() {
        Example game = Game.PlayToTimedChoice();
        List<string> feed = game.FeedTexts();
        Assert.Contains("Somewhere north of the river, I think.", feed);
        Assert.DoesNotContain("Oh. Well, goodbye then.", feed);
        // Chased sits third from the end, with the two entries after it being the new choice's
        // options.
        Assert.Equal(Chased, feed[feed.Count - 3]);
        // "n2:0" records option index 0 taken at node n2 of channel_1. The next assert shows that
        // the same string was the last one handed to the watch manager.
        Assert.EndsWith("channel_1,n2:0", Savegame.I.ToString());
        Assert.Equal(Savegame.I.ToString(), WonderSingleton<WatchCommunicationManager>.I.LastSentSavegame);
    }

    [Fact]
    public void OptionBehindAnItemCheckIsOfferedOnlyWithTheItem() {
        Example game = Game.Start();
        game.RunUntilWaiting();
        // Without the map, the item check hides this option.
        Assert.DoesNotContain("Look at your map.", game.FeedTexts());

        game = Game.Start();
        // The map is added after one frame but before the story reaches the checked option; adding
        // it after RunUntilWaiting would be too late for this choice.
        EngineHost.Step(Example.FRAME);
        Game_ItemHolder.I.AddItem("map");
        game.RunUntilWaiting();
        Assert.Contains("Look at your map.", game.FeedTexts());
    }

    [Fact]
    public void TimedChoiceLeftAloneTakesTheTimeoutEdge() {
        Example game = Game.PlayToTimedChoice();
        // Six seconds with no tap lets the choice expire.
        game.Run(6);
        Assert.Contains(TimedOut, game.FeedTexts());
        Assert.All(TimerBars(game), bar => Assert.Equal(1, bar.fillAmount));
        // Index 2 is the timeout edge, after option indices 0 and 1. Taking it also grants the
        // v108_1_die item, which MilitaryTests relies on.
        Assert.EndsWith("n5:2", Savegame.I.ToString());
        Assert.True(Game_ItemHolder.I.CheckForItem("v108_1_die"));
    }

    [Fact]
    public void AnsweredTimedChoiceDoesNotTimeOutLater() {
        Example game = Game.PlayToTimedChoice();
        game.Do("2");
        // The same six seconds pass after the answer, but the timer must no longer fire; the bars
        // stay empty and the save records option index 1.
        game.Run(6);
        Assert.DoesNotContain(TimedOut, game.FeedTexts());
        Assert.Contains("I'm hiding behind the wall, quiet now.", game.FeedTexts());
        Assert.All(TimerBars(game), bar => Assert.Equal(0, bar.fillAmount));
        Assert.EndsWith("n5:1", Savegame.I.ToString());
    }

    [Fact]
    public void ChannelButtonShowsOneUnreadCountOfItsOwnTextAndNoneWhenCleared() {
        EngineHost.Reset();
        GameObject holder = new GameObject("Channel");
        holder.AddComponent<Button>();
        Text label = holder.AddComponent<Text>();
        // The button is built by hand, so its private textObj is wired through
        // EngineHost.SetField.
        GUI_Decision_Button_Channel button = holder.AddComponent<GUI_Decision_Button_Channel>();
        EngineHost.SetField(button, "textObj", label);
        Text_Localized first = new Text_Localized(), second = new Text_Localized();
        second.SetText("en", "Military");
        button.SetText(first);
        // The second SetText replaces the first. That is why changing first's text below does not
        // reach the label.
        button.SetText(second);
        button.AddUnreadMessage();
        button.AddUnreadMessage();
        first.SetText("en", "Hanna");
        // Two unread messages show as one "(2)" suffix on the current text, not as one suffix per
        // message.
        Assert.Equal("Military (2)", label.text);
        button.ClearUnreadMessages();
        Assert.Equal("Military", label.text);
    }

    [Fact]
    public void DowntimeShowsBusyNoteWaitsAndStartsTheNextSession() {
        Example game = PlayToDowntime();
        Assert.Contains("Hanna is offline.", game.FeedTexts());
        // Exactly one wait time is stored for the downtime.
        Assert.Single(Savegame.I.GetAllWaitTimes());
        // Five seconds are not enough to finish the wait, while eleven are.
        game.Run(5);
        Assert.DoesNotContain("I'm back. Are you still there?", game.FeedTexts());
        game.Run(6);
        Assert.Contains("I'm back. Are you still there?", game.FeedTexts());
        // Finishing the wait deletes its stored entry, moves the channel's loop to session 2 and
        // sends a SessionReached event carrying 2.
        Assert.Empty(Savegame.I.GetAllWaitTimes());
        Assert.Equal(2, ((Game_Loop)WonderSingleton<GUI_LoopFactory>.I.GetLoopManagerForChannel(Story_Holder.GetHolder("channel_1"))).Session);
        Assert.Contains(Analytics.sentEvents, e => e.name == "SessionReached" && (int)e.data["SessionReached"] == 2);
    }

    [Fact]
    public void RestartDuringDowntimeWaitsWhatIsLeftOfIt() {
        PlayToDowntime();
        EngineHost.Pause(true);
        Example game = Game.Start(keepSave: true, seconds: 1);
        // The restart skips the loading screen, and after one second the wait is still running.
        // The next session arrives within the following 10 seconds.
        Assert.False(GUI_LoadingScreen.I.gameObject.activeSelf);
        Assert.DoesNotContain("I'm back. Are you still there?", game.FeedTexts());
        game.Run(10);
        Assert.Contains("I'm back. Are you still there?", game.FeedTexts());
    }

    [Fact]
    public void RestartWaitsForAMinigameNotWonYet() {
        Example game = Game.PlayToTimedChoice();
        game.Do("2");
        game.RunUntilWaiting();
        EngineHost.Pause(true);
        // The minigame reached before the restart is not counted as won. The thank-you line waits
        // for "dots" to be played again.
        game = Game.Start(keepSave: true, seconds: 20);
        Assert.False(GUI_LoadingScreen.I.gameObject.activeSelf);
        Assert.DoesNotContain("You got it! Thank you.", game.FeedTexts());
        game.Do("dots");
        game.Run(3);
        Assert.Contains("You got it! Thank you.", game.FeedTexts());
    }

    [Fact]
    public void PaywallStopsTheStoryAndBlocksSwiping() {
        Example game = PlayToDowntime();
        // Twenty more seconds carry the story past the downtime into the paywall.
        game.Run(20);
        Assert.True(PaywallManager.I.Visible);
        List<string> feed = game.FeedTexts();
        Assert.StartsWith("Thank you for staying with me.", feed[feed.Count - 1]);
        // While the paywall is visible, swiping is ignored and the feed stays exactly as it was.
        game.Do("swipe");
        game.Run(2);
        Assert.True(ChannelSwiping.I.onMainChannel);
        Assert.Equal(feed, game.FeedTexts());
        Assert.Contains(Analytics.sentEvents, e => e.name == "SessionReached");

        EngineHost.Pause(true);
        game = Game.Start(keepSave: true, seconds: 1);
        Assert.False(GUI_LoadingScreen.I.gameObject.activeSelf);
        Assert.True(PaywallManager.I.Visible);
        Assert.Equal(feed, game.FeedTexts());
        // The event list no longer holds the earlier SessionReached after the restart. Replaying
        // up to the paywall sends no new one.
        Assert.DoesNotContain(Analytics.sentEvents, e => e.name == "SessionReached");
    }

    [Fact]
    public void EndClosesTheStory() {
        Example game = Game.Start();
        game.RunUntilWaiting();
        // Option "2" at the first choice leads to the goodbye line and the story's end.
        game.Do("2");
        game.Run(30);
        List<string> feed = game.FeedTexts();
        Assert.Equal("Oh. Well, goodbye then.", feed[feed.Count - 1]);
        // The ended story's loop is parented under the object named "Content", and the sky returns
        // to the colour of Mood.none.
        Assert.Equal("Content", Object.FindObjectOfType<GUI_ContentManager>().GetLoopParent(1).name);
        AmbientTests.Near(AmbientTests.Sky(MoodHandler.Mood.none), game.Scene.skyTop.color);
    }

    [Fact]
    public void RestartReplaysTheFeedAndContinuesAtTheOpenChoice() {
        List<string> feed = Game.PlayToTimedChoice().FeedTexts();
        EngineHost.Pause(true);

        Example game = Game.Start(keepSave: true);
        game.Run(Example.FRAME);
        // One frame after the restart replays the whole saved feed unchanged. Do returning true
        // shows that the open choice accepts the tap.
        Assert.Equal(feed, game.FeedTexts());
        Assert.True(game.Do("2"));
        game.Run(3);
        Assert.Contains("I'm hiding behind the wall, quiet now.", game.FeedTexts());
    }

    [Fact]
    public void WatchSaveHandedInBeforeStartIsMergedAndReplayed() {
        // A save string produced by a separate earlier run stands in for what the watch sent.
        string watchSave = Game.PlayToTimedChoice().Scene.root.GetComponentInChildren<WatchCommunicationManager>().LastSentSavegame;

        Example game = Game.Start();
        // The string is handed in after Start but before the first frame. It must be merged and
        // replayed within that frame, so the feed shows the n2 answer and the save ends with n2:0.
        WonderSingleton<WatchCommunicationManager>.I.WatchSaveString = watchSave;
        EngineHost.Step(Example.FRAME);
        Assert.Contains("Somewhere north of the river, I think.", game.FeedTexts());
        Assert.EndsWith("n2:0", Savegame.I.ToString());
    }
}
