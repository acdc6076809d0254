using UnityEngine;
using Xunit;

public class StartTests {
    [Fact]
    public void StartShowsLoadingScreenThenHannasFirstMessages() {
        Example game = Game.Start();
        EngineHost.Step(Example.FRAME);
        Assert.True(GUI_LoadingScreen.I.gameObject.activeSelf);
        game.Run(3);
        Assert.False(GUI_LoadingScreen.I.gameObject.activeSelf);
        Assert.Equal(new[] { "Hello? Is anyone on this channel?", "It's me, Hanna. I found this radio in the ruins.", "I hear you. Where are you?", "Sorry. Wrong channel." }, game.FeedTexts());
    }
}
