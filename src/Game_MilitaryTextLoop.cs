/*
 * Each StartLoop runs its own coroutine with a fresh loop ID. For each node it resolves the
 * command, waiting frame by frame while a minigame is unsolved, then follows only the edge taken
 * without a choice and paces its lines by their length. It uses no savegame, so a downtime always
 * waits its full seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays channel_2. It has no feed: each line is shown on the military channel's info line and
/// reported as a new message for the channel.
/// </summary>
public class Game_MilitaryTextLoop : MonoBehaviour, I_Game_Loop {
    [SerializeField]
    private GUI_SystemMessageAnimator infoText;

    private Story_Holder channel;
    private Game_Commands commands;
    /// <summary>
    /// Counts started loops; the pre-increment in StartLoop gives the first loop ID 1 and each
    /// later loop a new one.
    /// </summary>
    private int loopIndexes;

    public void Init(Story_Holder channel, Game_Commands commands) {
        this.channel = channel;
        this.commands = commands;
    }

    public void StartLoop(string nodeIdentifier) {
        StartCoroutine(Play(++loopIndexes, channel.GetNodeByIdentifier(nodeIdentifier)));
    }

    private IEnumerator Play(int loopID, Story_Node node) {
        while (node != null) {
            Game_Commands.Reactions reaction = commands.Resolve(node.command, node, loopID);
            // Resolve is asked again every frame until it returns some other reaction.
            while (reaction == Game_Commands.Reactions.waitForMinigameSuccess) {
                yield return null;
                reaction = commands.Resolve(node.command, node, loopID);
            }
            if (reaction == Game_Commands.Reactions.breakLoop || reaction == Game_Commands.Reactions.storyEnded) yield break;
            if (reaction == Game_Commands.Reactions.downtime) {
                yield return new WaitForSeconds(Game_Loop.DowntimeSeconds(node));
            }

            // The military channel offers no choices: only the edge followed without one is taken.
            Story_Edge nextEdge;
            // Passing null ambients means the node's ambient is not run here.
            Game_NodeInterpreter.Interpret(node, commands, null, loopID, out nextEdge);
            if (nextEdge == null) yield break;

            foreach (Story_Line line in nextEdge.content) {
                string text = line.text.GetText();
                // A 40-character line gives 40 × 0.03 = 1.2 seconds, both for its display time and
                // before the next line starts.
                float time = text.Length * Game_Loop.TYPINGTIMEPERCHARACTER;
                NewMessageManager.I.NewMessage(channel.identifier);
                // The next line's StartAnimation replaces this one, fading the old text out before
                // its callback sets the new one.
                infoText.StartAnimation(time, () => {
                    infoText.ChangeLeftText(text);
                    infoText.ChangeRightText(string.Empty);
                });
                yield return new WaitForSeconds(time);
            }
            node = channel.GetNodeByIdentifier(nextEdge.nextNodeIdentifier);
        }
    }
}
