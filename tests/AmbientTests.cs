/*
 * Checks that ambient commands resolved through Game_Ambients fade the sky by mood, blend the
 * heart dot through heart rates, move Hanna's marker on the grid, and refuse malformed commands.
 * Each test starts a fresh scene with Game.Start, resolves one command on a new Game_Ambients,
 * runs the game for some seconds and compares the colours on screen with the sky's own gradient
 * table, read by reflection. Resolve errors reach the test through the static
 * onCommandResolveError hook, which the constructor sets and Dispose clears so that no later test
 * writes into this list.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Mood = MoodHandler.Mood;

public class AmbientTests : IDisposable {
    readonly List<string> errors = new List<string>();

    public AmbientTests() {
        Game_Ambients.onCommandResolveError = (channel, error) => errors.Add(error);
    }

    public void Dispose() {
        Game_Ambients.onCommandResolveError = null;
    }

    /// <summary>
    /// The grid defaults to null; only the setlocation tests pass the scene's grid.
    /// </summary>
    static Game_Ambients Ambients(GridKoordinates grid = null) {
        return new Game_Ambients(Story_Holder.GetHolder("channel_1"), HeartMonitorManager.I, grid);
    }

    /// <summary>
    /// The top colour the scene's sky has for a mood.
    /// </summary>
    internal static Color Sky(Mood mood) {
        SkyboxGradient sky = UnityEngine.Object.FindObjectOfType<SkyboxGradient>();
        // Reads the private gradientByMood table, so the expected colour follows whatever the
        // scene sets up instead of a copied constant.
        var gradients = (SkyboxGradient.GradientByMood[])typeof(SkyboxGradient).GetField("gradientByMood", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(sky);
        return Array.Find(gradients, g => g.mood == mood).gradient.topColor;
    }

    /// <summary>
    /// Sums the absolute red, green and blue differences and ignores alpha: (1,0,0) against
    /// (0.99,0.01,0) gives 0.02.
    /// </summary>
    static float Off(Color a, Color b) {
        return Math.Abs(a.r - b.r) + Math.Abs(a.g - b.g) + Math.Abs(a.b - b.b);
    }

    /// <summary>
    /// The bound is strict, so the 0.02 example above fails.
    /// </summary>
    internal static void Near(Color expected, Color actual) {
        Assert.True(Off(expected, actual) < 0.02f, expected.r + "," + expected.g + "," + expected.b + " != " + actual.r + "," + actual.g + "," + actual.b);
    }

    [Fact]
    public void OneMoodFadesTheSkyToItsColours() {
        Example game = Game.Start(seconds: 3);
        Image top = game.Scene.skyTop;
        Color before = top.color;
        Assert.True(Ambients().Resolve("Light Joy", null, 1));
        game.Run(1);
        // Checks that the colour is mid-fade: at least 0.05 away from the start and at least 0.05
        // short of joy's colour.
        Assert.InRange(Off(before, top.color), 0.05f, Off(before, Sky(Mood.joy)) - 0.05f);
        game.Run(1.1f);
        Near(Sky(Mood.joy), top.color);

        // An override shows its mood at once; a reset brings the finished mood back.
        SkyboxGradient sky = UnityEngine.Object.FindObjectOfType<SkyboxGradient>();
        // An override takes effect without running a frame.
        sky.OverrideMood(Mood.fear);
        Near(Sky(Mood.fear), top.color);
        sky.ResetMood();
        game.Run(0.1f);
        Near(Sky(Mood.joy), top.color);

        // A mood the sky doesn't list fades to white.
        FieldInfo gradients = typeof(SkyboxGradient).GetField("gradientByMood", BindingFlags.NonPublic | BindingFlags.Instance);
        // Removes calm from the sky's table, so calm becomes an unlisted mood; Game.Start builds a
        // new scene for every test.
        gradients.SetValue(sky, Array.FindAll((SkyboxGradient.GradientByMood[])gradients.GetValue(sky), g => g.mood != Mood.calm));
        Assert.True(Ambients().Resolve("light calm", null, 1));
        game.Run(2.1f);
        Near(Color.white, top.color);
    }

    [Fact]
    public void MoodChainFadesThroughEachMoodInTurn() {
        Example game = Game.Start(seconds: 3);
        // The fade of 4 s is split into 2 s steps: sadness at 2 s, fear after about 4 s.
        Assert.True(Ambients().Resolve("light sadness to fear fade 4", null, 1));
        game.Run(2);
        Near(Sky(Mood.sadness), game.Scene.skyTop.color);
        game.Run(2.1f);
        Near(Sky(Mood.fear), game.Scene.skyTop.color);
    }

    /// <summary>
    /// The scene's heart rates differ in the dot's green, 0.1 a step from Low.
    /// </summary>
    [Fact]
    public void HeartRateChainBlendsTheDotThroughEachRate() {
        Example game = Game.Start(seconds: 3);
        Assert.True(Ambients().Resolve("light action heart rate low to veryhigh fade 2", null, 1));
        game.Run(1);
        // The dot shows Low's green of 0 after the first step, and VeryHigh's 0.6 after the
        // second.
        Assert.Equal(0f, game.Scene.heartDot.color.g, 0.03f);
        game.Run(1.2f);
        Assert.Equal(0.6f, game.Scene.heartDot.color.g, 0.03f);
        Assert.Equal(HeartMonitorManager.HeartRate.VeryHigh, HeartMonitorManager.I.currentHeartrate);
        Near(Sky(Mood.action), game.Scene.skyTop.color);
        // HeartMonitorManager.I is shared by all tests, so the rate is set back.
        HeartMonitorManager.I.SetMood(default);
    }

    [Theory]
    [InlineData("setlocation hanna 3/7", 300, 700)]
    [InlineData("setLocation Hanna River", 500, 900)]
    public void SetLocationMovesHannasMarker(string command, float x, float y) {
        Example game = Game.Start();
        // Command words and names match in any case; "3/7" places the marker at (300, 700).
        Assert.True(Ambients(game.Scene.grid).Resolve(command, null, 1));
        Vector2 at = game.Scene.hanna.transform.parent.GetComponent<RectTransform>().anchoredPosition;
        Assert.Equal(new[] { x, y }, new[] { at.x, at.y });
    }

    [Theory]
    [InlineData("light calm to joy slowly", "there is no fade command")]
    [InlineData("light calm to joy fade soon", "fade command was not followed by integer")]
    [InlineData("heart beat fast", "missing the word rate")]
    [InlineData("setlocation hanna", "does not provide the location")]
    [InlineData("setlocation hanna 3/north", "coordinates are wrong values")]
    public void BrokenAmbientIsLoggedAndNotResolved(string command, string error) {
        // Each malformed command returns false and logs exactly one error that contains the
        // phrase.
        Assert.False(Ambients().Resolve(command, null, 1));
        Assert.Contains(error, Assert.Single(errors));
    }
}
