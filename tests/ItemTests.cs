/*
 * Checks the global item holder: start items, counts, errors for unknown identifiers, and one-shot
 * snapshots of all counts. Each test first rebuilds the catalog through Catalog, so items left
 * over from other tests do not change the counts checked here.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Xunit;

public class ItemTests {
    /// <summary>
    /// A fresh item catalog known to the game's own holder only; a trailing '*' marks a start item.
    /// </summary>
    public static Game_ItemHolder Catalog(params string[] items) {
        // Through reflection, the holder's static onItemAdded delegate is pointed at
        // Game_ItemHolder.I's AddGeneralItemIntern. Items added with the static AddGeneralItem
        // then land in this instance, before Reset clears its state.
        typeof(Game_ItemHolder).GetField("onItemAdded", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, Delegate.CreateDelegate(typeof(Action<Story_Item>), Game_ItemHolder.I, "AddGeneralItemIntern"));
        Game_ItemHolder.I.Reset();
        // "radio*" becomes identifier "radio" with isStartItem true, while "map" becomes "map"
        // with isStartItem false.
        foreach (string item in items) Game_ItemHolder.AddGeneralItem(new Story_Item { identifier = item.TrimEnd('*'), isStartItem = item.EndsWith("*") });
        return Game_ItemHolder.I;
    }

    [Fact]
    public void StartItemsBeginAtOneAndRemoveAllReturnsToThem() {
        Game_ItemHolder items = Catalog("radio*", "map");
        Assert.True(items.CheckForItem("radio"));
        Assert.False(items.CheckForItem("map"));
        items.AddItem("map", 2);
        items.RemoveItem("radio");
        // RemoveAllItems resets counts to the start state: radio goes back to 1 even though it was
        // removed, and map goes back to 0 after being at 2.
        items.RemoveAllItems();
        Assert.Equal(1, items.GetItemCount("radio"));
        Assert.Equal(0, items.GetItemCount("map"));
    }

    [Fact]
    public void UnknownItemIsReportedAndCountsAsNone() {
        Game_ItemHolder items = Catalog("radio*");
        List<string> errors = new List<string>();
        // Errors are collected through onItemError. The finally block clears it so later tests do
        // not add to this list.
        items.onItemError = errors.Add;
        try {
            Assert.False(items.CheckForItem("sword"));
            items.AddItem("sword");
            items.RemoveItem("sword");
            Assert.Equal(0, items.GetItemCount("sword"));
            // Check, add, remove and count each report the unknown "sword" once, which gives 4
            // errors.
            Assert.Equal(4, errors.FindAll(e => e.EndsWith("does not exist: sword")).Count);
        } finally {
            items.onItemError = null;
        }
    }

    [Fact]
    public void SnapshotRestoresItsCountsOnlyOnce() {
        Game_ItemHolder items = Catalog("radio*", "map");
        int first = items.SnapshotItems();
        items.AddItem("map");
        int second = items.SnapshotItems();
        items.AddItem("map");
        items.RemoveItem("radio");
        // Loading the second snapshot restores map to 1. The first snapshot then restores map 0
        // and radio 1.
        items.LoadSnapshot(second);
        Assert.Equal(1, items.GetItemCount("map"));
        items.LoadSnapshot(first);
        Assert.Equal(0, items.GetItemCount("map"));
        Assert.Equal(1, items.GetItemCount("radio"));
        items.AddItem("map", 5);
        // The first snapshot has already been loaded, so loading it again changes nothing and map
        // stays at 5.
        items.LoadSnapshot(first);
        Assert.Equal(5, items.GetItemCount("map"));
    }
}
