using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays channel_1 from a node: runs the node's command, shows the lines of the taken edge in the
/// feed and asks for decisions. While the savegame still has nodes in its loading list, the loop
/// replays them at once, without typing time and without saving them again.
/// </summary>
public class Game_Loop : MonoBehaviour, I_Game_Loop {
    /// <summary>
    /// Seconds of typing per character of a line.
    /// </summary>
    public const float TYPINGTIMEPERCHARACTER = 0.03f;

    private Story_Holder channel;
    private GUI_ContentManager contentManager;
    private Game_Commands commands;
    private Game_Ambients ambients;

    /// <summary>
    /// The chapter the player is in. Every finished downtime starts the next one.
    /// </summary>
    public int Session = 1;

    public void Init(Story_Holder channel, GUI_ContentManager contentManager, Game_Commands commands, Game_Ambients ambients) {
        this.channel = channel;
        this.contentManager = contentManager;
        this.commands = commands;
        this.ambients = ambients;
    }

    public void StartLoop(string nodeIdentifier) {
        StartCoroutine(Play(contentManager.StartLoopArea(), channel.GetNodeByIdentifier(nodeIdentifier)));
    }

    private IEnumerator Play(int loopID, Story_Node node) {
        while (node != null) {
            Game_Commands.Reactions reaction = commands.Resolve(node.command, node, loopID);
            // A won minigame is kept in the savegame, so a replay goes on past it.
            if (reaction == Game_Commands.Reactions.waitForMinigameSuccess && Savegame.I.GetSavestateByIdentifier(node.identifier) != 1) {
                EndReplay(node);
                while (reaction == Game_Commands.Reactions.waitForMinigameSuccess) {
                    yield return null;
                    reaction = commands.Resolve(node.command, node, loopID);
                }
                Savegame.I.SaveLandmark(node.identifier, 1);
            }

            // A node where the loop stops never reaches Interpret, so its ambient runs here.
            if (reaction == Game_Commands.Reactions.storyEnded || reaction == Game_Commands.Reactions.breakLoop || reaction == Game_Commands.Reactions.paywall) ambients.Resolve(node.ambient, node, loopID);

            switch (reaction) {
                case Game_Commands.Reactions.storyEnded:
                    contentManager.AddEndIndicator(loopID);
                    contentManager.EndLoopArea(loopID);
                    EndReplay(node);
                    yield break;
                case Game_Commands.Reactions.breakLoop:
                    contentManager.EndLoopArea(loopID);
                    EndReplay(node);
                    yield break;
                case Game_Commands.Reactions.paywall:
                    PaywallManager.I.Show();
                    EndReplay(node);
                    yield break;
                case Game_Commands.Reactions.switchToChannel_1:
                case Game_Commands.Reactions.switchToChannel_2:
                    ChannelSwiping.I.SwitchChannel(reaction == Game_Commands.Reactions.switchToChannel_1);
                    break;
                case Game_Commands.Reactions.downtime:
                    contentManager.AddBusyText(loopID);
                    // A wait saved before a restart only waits what is left of it. Replaying past a
                    // downtime that has ended does not wait at all, nor report its chapter again.
                    Savegame.SavedWaitTimes savedWait = Savegame.I.GetAllWaitTimes().Find(w => w.channelIdentifier == channel.identifier && w.identifier == node.identifier);
                    bool replayed = savedWait == null && Savegame.I.HasNodesInLoadingList();
                    float waitTime = 0;
                    if (savedWait != null) {
                        EndReplay(node);
                        waitTime = (float)(DateTime.Parse(savedWait.dateTimeString, null, System.Globalization.DateTimeStyles.RoundtripKind) - DateTime.Now).TotalSeconds;
                    } else if (!replayed) {
                        waitTime = DowntimeSeconds(node);
                        Savegame.I.SaveWait(channel.identifier, node.identifier, DateTime.Now.AddSeconds(waitTime).ToString("o"));
                    }
                    if (waitTime > 0) yield return new WaitForSeconds(waitTime);
                    Savegame.I.DeleteWait(channel.identifier, node.identifier);
                    contentManager.AddConnectionResumedText(loopID);
                    Session++;
                    if (!replayed) AppAnalytics.ReachedChapter(Session);
                    break;
            }

            Story_Edge nextEdge;
            List<Story_Edge> choices = Game_NodeInterpreter.Interpret(node, commands, ambients, loopID, out nextEdge);
            if (choices.Count > 0) {
                Text_Localized[] options = choices.ConvertAll(c => c.option.text).ToArray();
                int chosen = Savegame.I.GetNextSave(channel.identifier, node.identifier);
                if (chosen != -1) {
                    contentManager.AddNewDecision(loopID, options, chosen);
                } else {
                    contentManager.AddNewDecision(loopID, options, index => chosen = index, false, node.decisionTime);
                    while (chosen == -1) yield return null;
                    Savegame.I.SaveNode(channel.identifier, node.identifier, chosen);
                }
                // The index after the last option means the time ran out, which takes the edge
                // followed without a choice.
                if (chosen < choices.Count) nextEdge = choices[chosen];
            }
            if (nextEdge == null) {
                contentManager.EndLoopArea(loopID);
                EndReplay(node);
                yield break;
            }

            foreach (Story_Line line in nextEdge.content) {
                bool replaying = Savegame.I.HasNodesInLoadingList();
                float typingTime = replaying ? 0 : line.text.GetText().Length * TYPINGTIMEPERCHARACTER;
                contentManager.ToggleWritingIndicator(loopID, true);
                if (!replaying) yield return new WaitForSeconds(typingTime);
                contentManager.ToggleWritingIndicator(loopID, false);
                contentManager.AddNewMessage(loopID, line.text, typingTime);
            }
            node = channel.GetNodeByIdentifier(nextEdge.nextNodeIdentifier);
        }
    }

    /// <summary>
    /// The seconds after "downtime" in the node's command; 0 when none are given.
    /// </summary>
    public static float DowntimeSeconds(Story_Node node) {
        string[] bits = node.command.Split(' ');
        float seconds;
        float.TryParse(bits[bits.Length - 1], out seconds);
        return seconds;
    }

    /// <summary>
    /// The loop stops, or waits for a minigame or a saved downtime here, so the replay of this
    /// channel is over: it leaves the loading list, and a saved decision still left in it no
    /// longer fits the story.
    /// </summary>
    private void EndReplay(Story_Node node) {
        Savegame.I.GetNextSave(channel.identifier, node.identifier, true);
    }
}
