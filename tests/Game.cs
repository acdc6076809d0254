using System;
using System.IO;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Starts the example's scene as the app starts: a new engine, and the saved game and settings
/// wiped unless the test keeps them to restart.
/// </summary>
public static class Game {
    public static Example Start(bool keepSave = false, float seconds = 0) {
        EngineHost.Reset();
        ChannelSwitchManager.I.Reset();
        // Item holders made by earlier tests (the tree analyzer's) stay subscribed to the item
        // catalog and would take the start's items twice; the app has only its own holder.
        typeof(Game_ItemHolder).GetField("onItemAdded", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, Delegate.CreateDelegate(typeof(Action<Story_Item>), Game_ItemHolder.I, "AddGeneralItemIntern"));
        if (!keepSave) {
            Directory.Delete(Application.persistentDataPath, true);
            Savegame.ClearData();
        }
        Example game = new Example(SceneBuilder.Build());
        game.Scene.root.SetActive(true);
        if (seconds > 0) game.Run(seconds);
        return game;
    }

    /// <summary>
    /// Hanna's first choice answered: her timed choice is open.
    /// </summary>
    public static Example PlayToTimedChoice() {
        Example game = Start();
        game.RunUntilWaiting();
        Xunit.Assert.True(game.Do("1"));
        game.RunUntilWaiting();
        return game;
    }
}
