/*
 * Interprets text commands attached to story nodes and edges, performs the game action each one
 * names, and returns a Reactions value that tells the caller what to do next. Each Resolve
 * overload tokenizes the command with PrepareCommand, reads the first token, and either handles it
 * or hands the whole string to the general Resolve(command, loopID), which tokenizes it again.
 * Item checks and item changes go to the Game_ItemHolder given to the constructor, minigame areas
 * and styles go to the content manager, and new story loops go to Game_Manager. Minigame areas are
 * tracked per loop ID from their start until the minigame reports back.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class Game_Commands {

    #region Constants

    private const string copy = "copy";
    private const string copy_completeEdgeContent = "alledgecontents";
    private const string downtime = "downtime";
    private const string channel_startParallel = "startstory";
    private const string check = "check";
    private const string check_and = "and";
    private const string check_or = "or";
    private const string check_not = "not";
    private const string check_hasItem = "hasitem";
    private const string check_hasNoItem = "hasnoitem";
    private const string check_equal = "equal";
    private const string check_more = "more";
    private const string check_moreOrEqual = "moreorequal";
    private const string check_less = "less";
    private const string check_lessOrEqual = "lessorequal";
    private const string item = "item";
    private const string item_addItem = "add";
    private const string item_removeItem = "remove";
    private const string item_removeAllItems = "removeall";
    private const string item_multiple = "x";
    private const string encryptedarea = "encryptedarea";
    private const string encryptedarea_start = "start";
    private const string encryptedarea_end = "end";
    private const string encryptedarea_wait = "wait";
    private const string quickTimeDecision = "quicktimedecisions";
    private const string paywall = "paywall";
    private const string end = "end";
    private const string special = "special";
    private const string special_addMilitaryButton = "addmilitarybutton";
    private const string special_removeMilitaryButtons = "removemilitarybutton";
    private const string style = "style";
    private const string style_message = "message";
    private const string switchchannel = "switchchannel";

    #endregion

    #region Errors
    /// <summary>
    /// Result handed back to the caller: skipLine comes from a failed item check,
    /// waitForMinigameSuccess from an encrypted-area wait, storyEnded, breakLoop and the two
    /// channel switches from end and switchchannel, and downtime and paywall pass straight through
    /// from their commands.
    /// </summary>
    public enum Reactions { none, skipLine, downtime, breakLoop, waitForMinigameSuccess, paywall, storyEnded, switchToChannel_1, switchToChannel_2 }

    /// <summary>
    /// Static, so they are shared by every instance; both receive the channel identifier and a
    /// message prefixed with "Command-Resolver: ".
    /// </summary>
    public static Action<string, string> onCommandResolveError;
    public static Action<string, string> onCommandResolved;
    #endregion

    /// <summary>
    /// Raw text of the command being resolved, before lowercasing, kept for error messages;
    /// PrepareCommand overwrites it on every call, including nested ones.
    /// </summary>
    private string currentCheckedCommand = string.Empty;

    private Story_Holder channel;
    private Game_ItemHolder itemHolder;
    private I_GUIContentManagerBasics contentManager;
	/// <summary>
	/// When true, the general resolver still handles check and item commands but returns none for
	/// every other command type without acting on it.
	/// </summary>
	private bool logicOnly;

    public Game_Commands(Game_ItemHolder itemHolder, Story_Holder channel, I_GUIContentManagerBasics contentManager, bool logicOnly = false) {
        this.channel = channel;
        this.itemHolder = itemHolder;
        this.contentManager = contentManager;
		this.logicOnly = logicOnly;
    }

    #region Resolvers
    /// <summary>
    /// Node overload: handles end, copy, downtime, paywall and quicktimedecisions, which need the
    /// node or the channel, and sends every other command to the general resolver.
    /// </summary>
    public Reactions Resolve(string command, Story_Node node, int loopID) {
        if (string.IsNullOrEmpty(command)) return Reactions.none;

        // The token list is consumed as it is read, so each fallback passes the original command
        // string and lets the next overload tokenize it afresh.
        List<string> commandBits = PrepareCommand(command, ref currentCheckedCommand);

        string commandType = commandBits.Dequeue();
        if (commandType.Equals(end)) {
            LogResolveSuccess("Breaking loop.");
            // Only the channel whose identifier equals ChannelNames.IDENT_CHANNEL_HANNA reports
            // the story as ended; every other channel just breaks its loop.
            if (channel.identifier.Equals(ChannelNames.IDENT_CHANNEL_HANNA))
                return Reactions.storyEnded;

            return Reactions.breakLoop;
        }

        if (commandType.Equals(copy)) return ResolveCopy_Node(commandBits, node);
        else if (commandType.Equals(downtime)) return Reactions.downtime;
        else if (commandType.Equals(paywall)) return Reactions.paywall;
        else if (commandType.Equals(quickTimeDecision)) return ResolveQuicktimeDecision(commandBits, node);

		if (logicOnly)
			return Resolve(command, loopID);

        return Resolve(command, loopID);
    }

    /// <summary>
    /// Edge overload: only copy is handled against the edge; any other command, including end, goes
    /// to the general resolver.
    /// </summary>
    public Reactions Resolve(string command, Story_Edge edge, int loopID) {
        if (string.IsNullOrEmpty(command)) return Reactions.none;

        List<string> commandBits = PrepareCommand(command, ref currentCheckedCommand);

        if (commandBits.Dequeue().Equals(copy)) return ResolveCopy_Edge(commandBits, edge);

        return Resolve(command, loopID);
    }

    /// <summary>
    /// General resolver for commands that need no node or edge; unknown command types fall through
    /// to the error log and return none.
    /// </summary>
    public Reactions Resolve(string command, int loopID) {
        if (string.IsNullOrEmpty(command)) return Reactions.none;

        List<string> commandBits = PrepareCommand(command, ref currentCheckedCommand);

        string commandType = commandBits.Dequeue();

        if (commandType.Equals(check)) return ResolveChecks(commandBits);
        else if (commandType.Equals(item)) return ResolveItem(commandBits);

		if (logicOnly) return Reactions.none;

        if (commandType.Equals(channel_startParallel)) return ResolveStartloop(commandBits);
        else if (commandType.Equals(encryptedarea)) return ResolveEncryptedArea(commandBits, loopID);
        else if (commandType.Equals(special)) return ResolveSpecial(commandBits);
        else if (commandType.Equals(style)) return ResolveStyles(commandBits);
        else if (commandType.Equals(switchchannel)) {
            if (commandBits.Count == 0)
                LogResolveError("The location for command switch channel is missing");
            else
                return (commandBits[0] == ChannelNames.IDENT_CHANNEL_HANNA) ? Reactions.switchToChannel_1 : Reactions.switchToChannel_2;
        }

        LogResolveError("Game: Cant read " + commandType + " for " + currentCheckedCommand);
        return Reactions.none;
    }

    /// <summary>
    /// Normalizes and splits a command, e.g. "&lt;Item Add Key  x 2&gt;" becomes ["item", "add",
    /// "key", "x", "2"]. Splitting is on single spaces only, so tabs stay inside tokens.
    /// </summary>
    private static List<string> PrepareCommand(string command, ref string currentCheckedCommand) {
        List<string> commandBits = new List<string>();

        currentCheckedCommand = command;
        command = command.ToLower();
        command = command.Replace("<", string.Empty);
        command = command.Replace(">", string.Empty);

        string[] allBits = command.Split(' ');

        for (int i = 0; i < allBits.Length; i++) {
            // Consecutive spaces produce empty entries; dropping them means every token has at
            // least one character, which the copy resolvers rely on when they read index 0.
            if (string.IsNullOrEmpty(allBits[i])) continue;

            commandBits.Add(allBits[i]);
        }

        return commandBits;
    }
    #endregion

    #region Command Resolvers
    #region Copy-Commands
    /// <summary>
    /// Appends every edge of the source node to this node. The alledgecontents variant overwrites
    /// contents position by position instead.
    /// </summary>
    private Reactions ResolveCopy_Node(List<string> commandBits, Story_Node node) {
        string copyCommandType = commandBits.Dequeue();
        if (copyCommandType.Equals(copy_completeEdgeContent))
            return ResolveCopy_Node_completeEdgeContent(commandBits, node);

        // An optional leading 'v' is stripped, so "v12" and "12" name the same node.
        if (copyCommandType[0] == 'v')
            copyCommandType = copyCommandType.Substring(1);

        Story_Node copyNode = channel.GetNodeByIdentifier(copyCommandType);

        foreach (Story_Edge edge in copyNode.edges) node.edges.Add(edge);

        // Clearing the command means a later Resolve on this node gets an empty string and returns
        // none, so the edges are not appended a second time.
        node.command = string.Empty;

        LogResolveSuccess("Successfully Copied Node " + copyCommandType + " into " + node.identifier + ".");
        return Reactions.none;
    }

    /// <summary>
    /// Copies each source edge's option command and content onto the edge at the same index; edges
    /// beyond the source's count stay unchanged.
    /// </summary>
    private Reactions ResolveCopy_Node_completeEdgeContent(List<string> commandBits, Story_Node node) {
        string copyCommandType = commandBits.Dequeue();

        if (copyCommandType[0] == 'v')
            copyCommandType = copyCommandType.Substring(1);

        Story_Node copyNode = channel.GetNodeByIdentifier(copyCommandType);

        for (int i = 0; i < copyNode.edges.Count; i++) {
            // With a source of 4 edges and a target of 2, indices 0 and 1 are copied and the loop
            // stops at index 2 with an error.
            if (i >= node.edges.Count) {
                LogResolveError(node.identifier + " has less edges than " + copyCommandType + ": stoping copy process");
                break;
            }
            node.edges[i].option.command = copyNode.edges[i].option.command;
            node.edges[i].content = copyNode.edges[i].content;
        }

        LogResolveSuccess("Successfully Copied Node " + copyCommandType + " into " + node.identifier + ".");
        return Reactions.none;
    }

    /// <summary>
    /// Replaces the edge's content with content looked up by identifier; unlike node copies, no 'v'
    /// prefix is stripped here.
    /// </summary>
    private Reactions ResolveCopy_Edge(List<string> commandBits, Story_Edge edge) {
        string copyCommandType = commandBits.Dequeue();

        edge.content = channel.GetEdgeContentByIdentifier(copyCommandType);

        LogResolveSuccess("Successfully Copied Edge " + copyCommandType + " into " + edge.edgeIdentifier + ".");
        return Reactions.none;
    }
    #endregion

    #region Item-Checks
    /// <summary>
    /// Only hasitem and hasnoitem are recognized; the remaining tokens form the condition list read
    /// by ResolveChecks_HasItem_CheckList.
    /// </summary>
    private Reactions ResolveChecks(List<string> commandBits) {
        string checkCommandType = commandBits.Dequeue();
        if (checkCommandType.Equals(check_hasItem))
            return ResolveChecks_HasItem(commandBits, true);
        if (checkCommandType.Equals(check_hasNoItem))
            return ResolveChecks_HasItem(commandBits, false);

        LogResolveError("Cant read " + checkCommandType + " for " + currentCheckedCommand);
        return Reactions.none;
    }
    private Reactions ResolveChecks_HasItem(List<string> commandBits, bool hasItem) {
        // XOR with the expected value: hasitem with a true list gives false and the line stays;
        // hasnoitem with a true list gives true and the line is skipped.
        if (ResolveChecks_HasItem_CheckList(commandBits) ^ hasItem) {
            LogResolveSuccess("Itemcheck " + currentCheckedCommand + " returned false, line will be skipped.");
            return Reactions.skipLine;
        }
        else {
            LogResolveSuccess("Itemcheck " + currentCheckedCommand + " returned true, line wont be skipped.");
            return Reactions.none;
        }
    }

    /// <summary>
    /// Reads one term, "[not] item [comparison number]", then an optional "and" or "or" followed by
    /// more terms. Linking recurses on the rest, so "a and b or c" evaluates as a &amp;&amp; (b ||
    /// c). Short-circuiting leaves the right side unread when the left decides. Example: "not key
    /// and coin more 2" gives !CheckForItem(key) &amp;&amp; GetItemCount(coin) &gt; 2.
    /// </summary>
    private bool ResolveChecks_HasItem_CheckList(List<string> commandBits) {
        string itemToCheck = commandBits.Dequeue();
        bool inverseNextBool = false;

        // "not" applies only to the single term that follows it.
        if (itemToCheck.Equals(check_not)) {
            inverseNextBool = true;
            itemToCheck = commandBits.Dequeue();
        }

        string nextAction = string.Empty;
        bool result = false;
        // With two or more tokens left the next one is read; if it is no comparison word, number
        // stays -1 and that token is kept as the linking word for the test below.
        if (commandBits.Count > 1) {
            nextAction = commandBits.Dequeue();
            int number = -1;
            if (nextAction.Equals(check_equal)) {
                // int.Parse throws a FormatException if the token after a comparison word is not a
                // whole number.
                number = int.Parse(commandBits.Dequeue());
                result = (itemHolder.GetItemCount(itemToCheck) == number);
            }
            else if (nextAction.Equals(check_more)) {
                number = int.Parse(commandBits.Dequeue());
                result = (itemHolder.GetItemCount(itemToCheck) > number);
            }
            else if (nextAction.Equals(check_moreOrEqual)) {
                number = int.Parse(commandBits.Dequeue());
                result = (itemHolder.GetItemCount(itemToCheck) >= number);
            }
            else if (nextAction.Equals(check_less)) {
                number = int.Parse(commandBits.Dequeue());
                result = (itemHolder.GetItemCount(itemToCheck) < number);
            }
            else if (nextAction.Equals(check_lessOrEqual)) {
                number = int.Parse(commandBits.Dequeue());
                result = (itemHolder.GetItemCount(itemToCheck) <= number);
            }

            if (number >= 0) { //is the command a itemcount command -> then go to next entry
                if (commandBits.Count > 0) {
                    nextAction = commandBits.Dequeue();
                }
            }
            else { //No itemCount Command was used, interpret item in standart way
                result = itemHolder.CheckForItem(itemToCheck);
            }
        }
        else {
            result = itemHolder.CheckForItem(itemToCheck);
        }
        // The negation is applied after the comparison, so "not coin equal 3" is true for any
        // count except 3.
        result ^= inverseNextBool;

        // Anything after a term other than "and" or "or" is logged as unreadable, and the term's
        // own result is returned.
        if (commandBits.Count > 0) {
            if (nextAction.Equals(check_or)) {
                return result || ResolveChecks_HasItem_CheckList(commandBits);
            }
            if (nextAction.Equals(check_and)) {
                return result && ResolveChecks_HasItem_CheckList(commandBits);
            }

            LogResolveError("Cant read " + nextAction + " for " + currentCheckedCommand);
        }
        return result;
    }
    #endregion

    #region Management Commands
    /// <summary>
    /// add and remove default to one unit; removeall starts from 999, which RemoveItem clamps to
    /// the count actually held.
    /// </summary>
    private Reactions ResolveItem(List<string> commandBits) {
        string itemCommandType = commandBits.Dequeue();

        if (itemCommandType.Equals(item_addItem)) return ResolveItemAnd(commandBits, true);
        if (itemCommandType.Equals(item_removeItem)) return ResolveItemAnd(commandBits, false);
        if (itemCommandType.Equals(item_removeAllItems)) return ResolveItemAnd(commandBits, false, true);

        LogResolveError("Cant read " + itemCommandType + " for " + currentCheckedCommand);
        return Reactions.none;
    }
    /// <summary>
    /// Example: "remove key x 3 and coin" removes 3 keys, then recurses for coin with the default
    /// amount of 1.
    /// </summary>
    private Reactions ResolveItemAnd(List<string> commandBits, bool addItem, bool removeAll = false) {
        string itemName = commandBits.Dequeue();
        int amount = removeAll ? 999 : 1;

        // The multiplier is only recognized directly after the item name; int.Parse throws if the
        // token after it is not a number.
        if (commandBits.Count > 0 && commandBits[0].Equals(item_multiple)) {
            commandBits.Dequeue();
            amount = int.Parse(commandBits.Dequeue());
        }

        if (addItem) {
            LogResolveSuccess("Item added " + itemName + ".");
            itemHolder.AddItem(itemName, amount);
        }
        else {
            LogResolveSuccess("Item removed " + itemName + ".");
            itemHolder.RemoveItem(itemName, amount);
        }

        // No tokens left means the list ended cleanly after this item.
        if (commandBits.Count == 0) return Reactions.none;

        string nextLinking = commandBits.Dequeue();
        // Terms linked with "and" reuse the same add, remove or removeall mode.
        if (nextLinking.Equals(check_and)) return ResolveItemAnd(commandBits, addItem, removeAll);

        LogResolveError("Cant read " + nextLinking + " for " + currentCheckedCommand);
        return Reactions.none;
    }
    #endregion

    #region Special Commands
    /// <summary>
    /// Stores the parsed time on the node for the caller to use; it does not start a timer itself.
    /// </summary>
    private Reactions ResolveQuicktimeDecision(List<string> commandBits, Story_Node node) {
        string decisionTime = commandBits.Dequeue();
        // TryParse writes straight into node.decisionTime and sets it to 0 when parsing fails. It
        // uses the current culture's decimal separator.
        if (!float.TryParse(decisionTime, out node.decisionTime)) {
            LogResolveError("Cant read " + decisionTime + " as number for " + currentCheckedCommand);
            return Reactions.none;
        }

        LogResolveSuccess("Starting timed decision with time: " + node.decisionTime);

        return Reactions.none;
    }

    /// <summary>
    /// Starts one or more loops in a single channel, e.g. "startstory chan n1 and n2" starts n1 and
    /// then n2 in chan.
    /// </summary>
    private Reactions ResolveStartloop(List<string> commandBits) {
        string channelID = commandBits.Dequeue();
        string nodeID = commandBits.Dequeue();

        ResolveStartloopIntern(channelID, nodeID);

        // Consumes a linking token and its node in pairs; a linking token other than "and" is
        // dropped and reading continues with the next token.
        while (commandBits.Count > 1) {
            string nextLinking = commandBits.Dequeue();
            if (nextLinking == check_and) {
                nodeID = commandBits.Dequeue();
                ResolveStartloopIntern(channelID, nodeID);
            }
        }

        return Reactions.none;
    }
    /// <summary>
    /// Empty identifiers are only logged; Game_Manager.StartLoop is called only when both are
    /// present.
    /// </summary>
    private Reactions ResolveStartloopIntern(string channelID, string nodeID) {
        if (string.IsNullOrEmpty(channelID) || string.IsNullOrEmpty(nodeID))
            LogResolveError("channelID or nodeID was empty!");
        else
            WonderSingleton<Game_Manager>.I.StartLoop(channelID, nodeID);

        return Reactions.none;
    }
    #endregion

    #region Encrypted Area
    /// <summary>
    /// Loop IDs that have a minigame started but not yet reported as finished.
    /// </summary>
    private List<int> runningEncryptedAreas = new List<int>();

    /// <summary>
    /// start opens a minigame for this loop; end and wait both close the area, and wait
    /// additionally asks the caller to hold the loop while the minigame is unfinished. Other
    /// subcommands are ignored.
    /// </summary>
    private Reactions ResolveEncryptedArea(List<string> commandBits, int loopID) {
        string encyptedAreaCommandType = commandBits.Dequeue();

        if (encyptedAreaCommandType.Equals(encryptedarea_start)) {
            return ResolveMinigame_Start(commandBits, loopID);
        }
        if (encyptedAreaCommandType.Equals(encryptedarea_end) || encyptedAreaCommandType.Equals(encryptedarea_wait)) {
            return ResolveMinigame_Stop(commandBits, loopID, encyptedAreaCommandType.Equals(encryptedarea_wait));
        }
        return Reactions.none;
    }

    /// <summary>
    /// The difficulty must be an integer; on a parse failure nothing is registered or started.
    /// </summary>
    private Reactions ResolveMinigame_Start(List<string> commandBits, int loopID) {
        string difficultyString = commandBits.Dequeue();
        int difficuty = -1;
        if (!int.TryParse(difficultyString, out difficuty)) {
            LogResolveError("difficulty was not an int: " + difficultyString + " for " + currentCheckedCommand);
            return Reactions.none;
        }

        string previewText = string.Empty;
        if (commandBits.Count > 0) {
            difficultyString = commandBits.Dequeue();
            previewText += difficultyString;
        }

        while (commandBits.Count > 0) {
            difficultyString = commandBits.Dequeue();
            previewText = previewText + " " + difficultyString;
        }

        // The loop is registered before the area starts, so a completion callback that fires at
        // once still finds it in the list.
        runningEncryptedAreas.Add(loopID);
        contentManager.StartEncryptionArea(loopID, difficuty, () => FinishedMinigame(loopID, null));

        return Reactions.none;
    }

    /// <summary>
    /// Completions for loops that are not registered return without effect, so a second callback
    /// for the same loop does nothing.
    /// </summary>
    private void FinishedMinigame(int loopID, string itemManagementCommand) {
        if (!runningEncryptedAreas.Contains(loopID)) return;

        if (!string.IsNullOrEmpty(itemManagementCommand))
            Resolve(itemManagementCommand, loopID);

        // List.Remove drops only one occurrence, so a loop started twice needs two completions to
        // leave the list.
        runningEncryptedAreas.Remove(loopID);
    }

    /// <summary>
    /// The area is always ended in the content manager; wait only changes the returned reaction
    /// when the minigame for this loop is still registered.
    /// </summary>
    private Reactions ResolveMinigame_Stop(List<string> commandBits, int loopID, bool wait) {
        contentManager.EndEncryptionArea(loopID);
        if (wait && runningEncryptedAreas.Contains(loopID))
            return Reactions.waitForMinigameSuccess;

        return Reactions.none;
    }
    #endregion

    #region Style Changes
    /// <summary>
    /// Only the "message" category acts; any other category is accepted silently and the style is
    /// ignored.
    /// </summary>
    private Reactions ResolveStyles(List<string> commandBits) {
        string stylingCategory = commandBits.Dequeue();
        string style = commandBits.Dequeue();

        if (stylingCategory.Equals(style_message)) {
            contentManager.ChangeMessageStyle(style);
            LogResolveSuccess("Changing message-style to " + style);
        }

        return Reactions.none;
    }
    #endregion

    #region Treason

    /// <summary>
    /// addmilitarybutton needs a channel and node token; removemilitarybutton hides the button;
    /// other subcommands do nothing.
    /// </summary>
    private Reactions ResolveSpecial(List<string> commandBits) {
        string specialCommandType = commandBits.Dequeue();

        if (specialCommandType.Equals(special_addMilitaryButton)) {
            string channelID = commandBits.Dequeue();
            string nodeID = commandBits.Dequeue();
            LogResolveSuccess("Showing special button for " + channelID + " " + nodeID);

            // A saved value of 1 starts the given node directly, -1 starts node "mc_9_4", and any
            // other value shows a button whose choice decides which happens.
            switch (Savegame.I.commitedTreason) {
                case 1:
                    ResolveStartloopIntern(channelID, nodeID);
                    break;
                case -1:
                    ResolveStartloopIntern(channelID, "mc_9_4");
                    break;
                default:
                NewMessageManager.I.NewMessage(channelID);
                // The first callback starts the given node and records true; the second starts
                // "mc_9_4" and records false only if the item "v108_1_die" is held, otherwise it
                // just logs.
                TreasonButtonManager.I.ShowTreasonButton(() => {
                    ResolveStartloopIntern(channelID, nodeID);
                    Savegame.I.CommitTreason(true);
                }, () => {
                    if (!Game_ItemHolder.I.CheckForItem("v108_1_die")) {
                        UnityEngine.Debug.Log("Hanna did not die");
                    }
                    else {
                        UnityEngine.Debug.Log("Hanna died");
                        ResolveStartloopIntern(channelID, "mc_9_4");
                        Savegame.I.CommitTreason(false);
                    }
                });
                    break;
            }
        }
        else if (specialCommandType.Equals(special_removeMilitaryButtons)) {
            WonderSingleton<Game_Manager>.I.HideTreasonButton();
        }

        return Reactions.none;
    }

    #endregion
    #endregion

    /// <summary>
    /// Errors are always written to the Unity log and then raised with the channel identifier.
    /// </summary>
    private void LogResolveError(string error) {
        UnityEngine.Debug.LogError("Game: " + error);
        if (onCommandResolveError != null)
            onCommandResolveError(channel.identifier, "Command-Resolver: " + error);
    }

    /// <summary>
    /// Success messages reach the Unity log only when detailed debug logs are enabled, but the
    /// event is raised every time.
    /// </summary>
    private void LogResolveSuccess(string success) {
        if (Debug_Settings.I.showDetailedDebugLogs)
            UnityEngine.Debug.Log("Game: " + success);

        if (onCommandResolved != null)
            onCommandResolved(channel.identifier, "Command-Resolver: " + success);
    }
}
