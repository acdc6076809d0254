/*
 * Checks how Game_Commands reads story commands: item checks that show or skip a line, item counts
 * being added and removed, copying edges and contents from a story, quicktime decision times, node
 * commands that map to loop Reactions, and logic-only mode. Each test instance builds a three-item
 * catalog and gives the shared item holder three keys. The assertions expect one radio, no map and
 * three keys at the start. Resolve errors pass through the static onCommandResolveError hook,
 * prefixed with their channel, and Dispose clears that hook.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;
using Reactions = Game_Commands.Reactions;

public class CommandTests : IDisposable {
    readonly List<string> errors = new List<string>();
    /// <summary>
    /// Used as the target where a command is resolved against a node.
    /// </summary>
    readonly Story_Node node = new Story_Node { identifier = "x" };
    readonly Game_Commands commands = For("channel_1");

    public CommandTests() {
        // The catalog may spell an item with capitals; commands arrive lowercased.
        ItemTests.Catalog("radio*", "map", "Key");
        Game_ItemHolder.I.AddItem("key", 3);
        // Each error is prefixed with its channel, and UnknownWordsAreLogged checks that prefix.
        Game_Commands.onCommandResolveError = (channel, error) => errors.Add(channel + ": " + error);
    }

    public void Dispose() {
        Game_Commands.onCommandResolveError = null;
    }

    static Game_Commands For(string channel, bool logicOnly = false) {
        return new Game_Commands(Game_ItemHolder.I, Story_Holder.GetHolder(channel), null, logicOnly);
    }

    static int Count(string item) {
        return Game_ItemHolder.I.GetItemCount(item);
    }

    [Theory]
    [InlineData("check hasitem radio", true)]
    [InlineData("check hasitem map", false)]
    [InlineData("check hasnoitem map", true)]
    [InlineData("<Check HasItem not Map>", true)]
    [InlineData("check hasitem key equal 3", true)]
    [InlineData("check hasitem key more 3", false)]
    [InlineData("check hasitem key moreorequal 3", true)]
    [InlineData("check hasitem key less 3", false)]
    [InlineData("check hasitem key lessorequal 3", true)]
    [InlineData("check hasitem map or radio", true)]
    [InlineData("check hasitem radio and map", false)]
    [InlineData("check hasitem map and radio or key", false)]
    [InlineData("check hasitem key equal 3 and not map", true)]
    public void CheckShowsOrSkipsTheLine(string command, bool shown) {
        // Without a node, a passing check gives none and a failing one gives skipLine. With map 0,
        // radio 1 and key 3, "map and radio or key" is expected to be false, which fits map and
        // (radio or key), not (map and radio) or key.
        Assert.Equal(shown ? Reactions.none : Reactions.skipLine, commands.Resolve(command, 0));
        Assert.Empty(errors);
    }

    [Theory]
    [InlineData("check hasitem Radio XOR map", 1, "Cant read xor for check hasitem Radio XOR map")]
    [InlineData("check hasall radio", 1, "Cant read hasall")]
    [InlineData("item give radio", 1, "Cant read give")]
    [InlineData("item add map but key", 1, "Cant read but")]
    [InlineData("Dance", 1, "Cant read dance for Dance")]
    [InlineData("switchchannel", 2, "location for command switch channel is missing")]
    public void UnknownWordsAreLogged(string command, int count, string error) {
        // Even with unknown words the node reaction stays none; a switchchannel without a target
        // logs two errors.
        Assert.Equal(Reactions.none, commands.Resolve(command, node, 0));
        Assert.Equal(count, errors.Count);
        Assert.StartsWith("channel_1: Command-Resolver: ", errors[0]);
        Assert.Contains(error, errors[0]);
    }

    [Fact]
    public void ItemCommandsAddAndRemoveCounts() {
        // "x 2" multiplies the item before it: map goes 0 to 2, radio 1 to 2, and key stays at 3.
        commands.Resolve("item add map x 2 and radio", 0);
        Assert.Equal(new[] { 2, 2, 3 }, new[] { Count("map"), Count("radio"), Count("key") });
        // Removing 5 radios from 2 leaves 0, so counts don't go below zero.
        commands.Resolve("item remove map and radio x 5", 0);
        Assert.Equal(new[] { 1, 0, 3 }, new[] { Count("map"), Count("radio"), Count("key") });
        // removeall clears an item whatever its count, here the three keys.
        commands.Resolve("item removeall map and key", 0);
        Assert.Equal(new[] { 0, 0, 0 }, new[] { Count("map"), Count("radio"), Count("key") });
        Assert.Empty(errors);
    }

    [Fact]
    public void CopyTakesEdgesAndContentsFromTheStory() {
        Game_Commands story = new Game_Commands(Game_ItemHolder.I, StoryTests.Story(), null);
        Story_Node target = new Story_Node { identifier = "t", command = "copy v1", edges = { new Story_Edge { edgeIdentifier = "own" } } };
        // v1's edges are appended after the node's own edge, and the node's command is emptied.
        story.Resolve(target.command, target, 0);
        Assert.Equal(new[] { "own", "a1", "a2" }, target.edges.Select(e => e.edgeIdentifier));
        Assert.Equal("", target.command);

        Story_Node shorter = new Story_Node { identifier = "s", edges = { new Story_Edge() } };
        // The target has only one edge, so one error is logged, yet that edge still gets v1's
        // first edge's option command and content.
        story.Resolve("copy alledgecontents v1", shorter, 0);
        Assert.Equal("check hasnoitem key", shorter.edges[0].option.command);
        Assert.Equal("One, two", shorter.edges[0].content[0].text.GetText());
        Assert.Contains("s has less edges than 1", Assert.Single(errors));

        Story_Edge edge = new Story_Edge();
        // Copying onto an edge takes d1's content.
        story.Resolve("copy d1", edge, 0);
        Assert.Equal("Six", edge.content[0].text.GetText());
    }

    [Theory]
    [InlineData("quicktimedecisions 5", 5f, 0)]
    [InlineData("quicktimedecisions soon", 0f, 1)]
    public void QuicktimeDecisionsSetTheNodesTime(string command, float seconds, int errorCount) {
        // The preset 3 shows the change: a number sets the time, and the unreadable "soon" sets it
        // to 0 and logs one error.
        node.decisionTime = 3;
        Assert.Equal(Reactions.none, commands.Resolve(command, node, 0));
        Assert.Equal(seconds, node.decisionTime);
        Assert.Equal(errorCount, errors.Count);
    }

    [Theory]
    [InlineData("channel_1", "end", Reactions.storyEnded)]
    [InlineData("channel_2", "end", Reactions.breakLoop)]
    [InlineData("channel_1", "downtime 10", Reactions.downtime)]
    [InlineData("channel_1", "paywall", Reactions.paywall)]
    [InlineData("channel_2", "switchchannel channel_1", Reactions.switchToChannel_1)]
    [InlineData("channel_1", "SwitchChannel Channel_2", Reactions.switchToChannel_2)]
    public void NodeCommandTellsTheLoopWhatToDo(string channel, string command, Reactions reaction) {
        // "end" ends the story on channel_1 but only breaks the loop on channel_2; channel names
        // match in any case.
        Assert.Equal(reaction, For(channel).Resolve(command, node, 0));
        Assert.Empty(errors);
    }

    [Fact]
    public void LogicOnlyKeepsItemsAndEndingsButLeavesTheScreenAlone() {
        // Logic-only mode returns none for switchchannel, encryptedarea and even the unknown
        // "dance", and logs nothing, while "end" and item commands still take effect.
        Game_Commands logic = For("channel_1", true);
        Assert.Equal(Reactions.none, logic.Resolve("switchchannel channel_2", node, 0));
        Assert.Equal(Reactions.none, logic.Resolve("encryptedarea start 1", node, 0));
        Assert.Equal(Reactions.none, logic.Resolve("dance", node, 0));
        Assert.Equal(Reactions.storyEnded, logic.Resolve("end", node, 0));
        logic.Resolve("item add map", node, 0);
        Assert.Equal(1, Count("map"));
        Assert.Empty(errors);
    }
}
