/*
 * Checks the save string: its format, how it reaches the watch manager, how a watch save is merged
 * in, how saved choices are replayed in order, and what the save file keeps until ClearData. The
 * constructor gives each test a fresh engine, a watch manager to receive saves, and cleared save
 * data. Tests that need a specific starting save install it with Own.
 */
using UnityEngine;
using Xunit;

public class SavegameTests {
    public SavegameTests() {
        EngineHost.Reset();
        new GameObject("Watch").AddComponent<WatchCommunicationManager>();
        Savegame.ClearData();
    }

    /// <summary>
    /// The save is parsed from a string and assigned to Savegame.I, so later calls act on it.
    /// </summary>
    static Savegame Own(string save) {
        return Savegame.I = Savegame.GenerateSaveFromString(save);
    }

    [Fact]
    public void SaveStringRoundTripsAndReachesTheWatch() {
        // Each channel appears once in the string, its nodes follow in save order, and 999 is kept
        // as is. The string was the last one sent to the watch, and parsing it returns the same
        // string.
        Savegame.I.SaveNode("channel_1", "n2", 1);
        Savegame.I.SaveNode("channel_2", "mc_2", 0);
        Savegame.I.SaveNode("channel_1", "n5", 999);
        string save = Savegame.I.ToString();
        Assert.Equal(save, WatchCommunicationManager.I.LastSentSavegame);
        Assert.EndsWith(":mc_2|channel_1,n2:1,n5:999|channel_2,mc_2:0", save);
        Assert.Equal(save, Savegame.GenerateSaveFromString(save).ToString());
    }

    [Fact]
    public void SaveFromBeforeAClearIsRejected() {
        Savegame.I.SaveNode("channel_1", "n2", 1);
        string old = Savegame.I.ToString();
        // After ClearData an older string no longer parses. Getting it from the watch leaves the
        // save empty.
        Savegame.ClearData();
        Assert.Null(Savegame.GenerateSaveFromString(old));
        Savegame.GotNewSaveStringFromWatch(old);
        Assert.True(Savegame.I.isEmpty);
    }

    [Theory]
    [InlineData("channel_1,n2:1", "channel_1,n2:1|channel_2,mc_2:1", "date:0105140709:n5|channel_1,n2:1|channel_2,mc_2:1", "channel_2", "mc_2", 1)]
    [InlineData("channel_1,n2:1", "channel_2,mc_2:1|channel_1,n2:1", "date:0105140709:n5|channel_1,n2:1|channel_2,mc_2:1", "channel_2", "mc_2", 1)]
    [InlineData("channel_1,n2:-1", "channel_1,n2:1,n5:0", "date:0105140709:n5|channel_1,n2:-1,n5:0", "channel_1", "n5", 0)]
    [InlineData("channel_1,n2:1", "channel_1,n2:2,n5:0", "date:0101000000:n2|channel_1,n2:1", "channel_1", "n5", -1)]
    public void WatchSaveMergesIntoOwn(string own, string watch, string merged, string channel, string node, int next) {
        Own("date:0101000000:n2|" + own);
        Savegame.GotNewSaveStringFromWatch("date:0105140709:n5|" + watch);
        Assert.EndsWith("|" + merged, Savegame.I.ToString());
        Assert.Equal(next, Savegame.I.GetNextSave(channel, node));
    }

    [Fact]
    public void ReplayGivesSavedChoicesInOrderAndCutsAtAMismatch() {
        // Saved choices are answered in order from the loading list. The first node that does not
        // match, n3, returns -1, empties the list and cuts the save after n2.
        Own("date:0101000000:n6|channel_1,n1:0,n2:1,n5:0,n6:2").BuildLoadingList();
        Assert.Equal(0, Savegame.I.GetNextSave("channel_1", "n1"));
        Assert.Equal(1, Savegame.I.GetNextSave("channel_1", "n2"));
        Assert.True(Savegame.I.HasNodesInLoadingList());
        Assert.Equal(-1, Savegame.I.GetNextSave("channel_1", "n3"));
        Assert.False(Savegame.I.HasNodesInLoadingList());
        Assert.EndsWith("|channel_1,n1:0,n2:1", Savegame.I.ToString());

        // A peek, as the loop makes where it stops, cuts from the node it looked at.
        Savegame.I.BuildLoadingList();
        // After a rebuild the list starts again from n1.
        Assert.Equal(0, Savegame.I.GetNextSave("channel_1", "n1"));
        Assert.Equal(-1, Savegame.I.GetNextSave("channel_1", "n3", true));
        Assert.EndsWith("|channel_1,n1:0", Savegame.I.ToString());
    }

    [Fact]
    public void ReplayLastsUntilHannasChannelAsksPastItsEnd() {
        Own("date:0101000000:n2|channel_1,n2:1|channel_2,mc_2:1").BuildLoadingList();
        // Channel_2's entry is taken first. The list stays loaded after channel_1's n2 and ends
        // only when channel_1 asks for n5, beyond its saved choices; the save stays whole.
        Assert.Equal(1, Savegame.I.GetNextSave("channel_2", "mc_2"));
        Assert.Equal(1, Savegame.I.GetNextSave("channel_1", "n2"));
        Assert.True(Savegame.I.HasNodesInLoadingList());
        Assert.Equal(-1, Savegame.I.GetNextSave("channel_1", "n5"));
        Assert.False(Savegame.I.HasNodesInLoadingList());
        Assert.EndsWith("|channel_1,n2:1|channel_2,mc_2:1", Savegame.I.ToString());
    }

    [Fact]
    public void SaveFileKeepsHistoryWaitsLandmarksAndTreasonUntilCleared() {
        Own("date:0101000000:n2|channel_1,n2:1");
        Savegame.I.SaveLandmark("tower", 1);
        // The second landmark state replaces the first, and CommitTreason(false) stores -1.
        Savegame.I.SaveLandmark("tower", 2);
        Savegame.I.CommitTreason(false);
        Savegame.I.SaveWait("channel_1", "n10", "first");
        // Two waits are stored for the same node. DeleteWait removes one of them, and "second" is
        // left.
        Savegame.I.SaveWait("channel_1", "n10", "second");
        Savegame.I = null;
        // With Savegame.I null, the watch string and Load keep the watch save as the latest entry.
        // Landmarks, treason and waits come back from the file.
        Savegame.GotNewSaveStringFromWatch("date:0202000000:mc_2|channel_1,n2:1|channel_2,mc_2:1");
        Savegame.Load();
        Assert.EndsWith("|date:0202000000:mc_2|channel_1,n2:1|channel_2,mc_2:1", Savegame.I.ToString());
        Assert.Equal(2, Savegame.I.GetSavestateByIdentifier("tower"));
        Assert.Equal(-1, Savegame.I.commitedTreason);
        Savegame.I.DeleteWait("channel_1", "n10");
        Assert.Equal("second", Assert.Single(Savegame.I.GetAllWaitTimes()).dateTimeString);

        // After ClearData and Load the save is empty: no waits, landmark -1 and treason 0.
        Savegame.ClearData();
        Savegame.Load();
        Assert.True(Savegame.I.isEmpty);
        Assert.Empty(Savegame.I.GetAllWaitTimes());
        Assert.Equal(-1, Savegame.I.GetSavestateByIdentifier("tower"));
        Assert.Equal(0, Savegame.I.commitedTreason);
    }
}
