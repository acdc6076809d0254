/*
 * Keeps item definitions in a static registry and, per holder, a case-insensitive table of counts
 * that item commands read and change. Each holder copies the definitions present at construction
 * and subscribes to a static event, so items registered later through AddGeneralItem reach it as
 * well. Counts can be saved as numbered snapshots and restored once each.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Game_ItemHolder : IResetable {
    /// <summary>
    /// Static initializers run in textual order, so this instance is built while allItems is still
    /// null; the null check in the constructor exists for that case.
    /// </summary>
    public static readonly Game_ItemHolder I = new Game_ItemHolder();

    public Action<string> onItemError;

    /// <summary>
    /// Definitions shared by every holder, keyed case-sensitively.
    /// </summary>
    private static Dictionary<string, Story_Item> allItems = new Dictionary<string, Story_Item>();

    private Dictionary<string, Game_Item> itemsByIdentifier = new Dictionary<string, Game_Item>(StringComparer.OrdinalIgnoreCase);

    private static Action<Story_Item> onItemAdded;

    /// <summary>
    /// Snapshot ID to item counts; IDs start at 1 and are never reused, even after ClearSnapshots.
    /// </summary>
    private Dictionary<int, Dictionary<string, int>> snapshots = new Dictionary<int, Dictionary<string, int>>();
    private int snapshotIDs = 0;

    public static void AddGeneralItem(Story_Item item) {
        Story_Item itemCopy = new Story_Item() { identifier = item.identifier, note = item.note, isStartItem = item.isStartItem };

        // Dictionary.Add throws on a duplicate identifier, so each item can be registered once
        // until Reset.
        allItems.Add(itemCopy.identifier, itemCopy);
        if (onItemAdded != null) onItemAdded(itemCopy);
    }

    public Game_ItemHolder() {
        if (allItems != null) {
            foreach (KeyValuePair<string, Story_Item> item in allItems) {
                AddGeneralItemIntern(item.Value);
            }
        }

        // Later registrations reach this holder through this subscription; the finalizer removes
        // it.
        onItemAdded += AddGeneralItemIntern;
    }

    ~Game_ItemHolder() {
        onItemAdded -= AddGeneralItemIntern;
    }

    private void AddGeneralItemIntern(Story_Item item) {
        // Keys are compared ignoring case, since commands pass lowercased names.
        itemsByIdentifier.Add(item.identifier, StoryItemToGameItem(item));
    }

    private Game_Item StoryItemToGameItem(Story_Item item) {
        // Start items begin with a count of 1 and all others with 0; RemoveAllItems restores the
        // same values.
        return new Game_Item { identifier = item.identifier, note = item.note, isStartItem = item.isStartItem, itemCount = item.isStartItem ? 1 : 0 };
    }

    /// <summary>
    /// An unknown item is reported through ShowItemError and counts as not held.
    /// </summary>
    public bool CheckForItem(string itemName) {
        if (!itemsByIdentifier.ContainsKey(itemName)) {
            ShowItemError(itemName);
            return false;
        }
        return itemsByIdentifier[itemName].itemCount > 0;
    }

    public int GetItemCount(string itemName) {
        if (!itemsByIdentifier.ContainsKey(itemName)) {
            ShowItemError(itemName);
            return 0;
        }
        return itemsByIdentifier[itemName].itemCount;
    }

    /// <summary>
    /// No upper limit is applied to the count.
    /// </summary>
    public void AddItem(string itemName, int amount = 1) {
        if (!itemsByIdentifier.ContainsKey(itemName)) {
            ShowItemError(itemName);
            return;
        }

        itemsByIdentifier[itemName].itemCount += amount;
    }

    public void RemoveItem(string itemName, int amount = 1) {
        if (!itemsByIdentifier.ContainsKey(itemName)) {
            ShowItemError(itemName);
            return;
        }

        // The amount is clamped to what is held, so counts never go below zero: holding 3 and
        // removing 999 removes 3.
        amount = Mathf.Clamp(amount, 0, itemsByIdentifier[itemName].itemCount);
        itemsByIdentifier[itemName].itemCount -= amount;
    }
    
    public void RemoveAllItems() {
        foreach (KeyValuePair<string, Game_Item> item in itemsByIdentifier) {
            item.Value.itemCount = (item.Value.isStartItem)?1:0;
        }
    }

    private void ShowItemError(string wrongIdentifier) {
        Debug.LogError("Game: Item does not exist: " + wrongIdentifier);
        if (onItemError != null) onItemError("Item Management: Item does not exist: " + wrongIdentifier);
    }

    /// <summary>
    /// The array holds the live item objects, so changing one changes this holder's counts.
    /// </summary>
    public Game_Item[] Debug_GetAllItems() {
        List<Game_Item> items = new List<Game_Item>();
        foreach (KeyValuePair<string, Game_Item> item in itemsByIdentifier) {
            items.Add(item.Value);
        }
        return items.ToArray();

    }

    public int SnapshotItems() {
        Dictionary<string, int> currentState = new Dictionary<string, int>();
        foreach (KeyValuePair<string, Game_Item> item in itemsByIdentifier) {
            currentState.Add(item.Key, item.Value.itemCount);
        }

        snapshotIDs++;

        snapshots.Add(snapshotIDs, currentState);

        return snapshotIDs;
    }

    /// <summary>
    /// A snapshot can be restored only once; it is removed after loading.
    /// </summary>
    public void LoadSnapshot(int id) {
        if (!snapshots.ContainsKey(id)) {
            Debug.LogError("Trying to load nonexisting snapshot");
            return;
        }

        foreach(KeyValuePair<string, int> snapshot in snapshots[id]) {
            itemsByIdentifier[snapshot.Key].itemCount = snapshot.Value;
        }

        snapshots.Remove(id);
    }

    public void ClearSnapshots() {
        snapshots.Clear();
    }

    public void SaveInitialState() {
    }

    /// <summary>
    /// Clears this holder's counts and the shared definitions, but not the snapshots; other holders
    /// keep their counts.
    /// </summary>
    public void Reset() {
        itemsByIdentifier.Clear();
        allItems.Clear();
    }

    /// <summary>
    /// Adds the current count to the item's definition fields.
    /// </summary>
    public class Game_Item : Story_Item {
        public int itemCount;
    }
}
