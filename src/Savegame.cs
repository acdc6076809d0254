/*
 * Keeps the player's story progress as one static instance. For each channel it holds an ordered
 * list of node identifiers with the chosen action, plus wait timers, landmark view states, a
 * treason flag and the last selection time. Load reads it through SaveManager or starts empty.
 * SaveNode records choices and sends the whole state as a pipe-separated string to the watch, and
 * strings coming back are parsed by GenerateSaveFromString and merged by CompareToSave. Replay
 * uses a separate queue: BuildLoadingList copies the history into it, and GetNextSave consumes it
 * node by node, cutting the history where it stops matching.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class Savegame
{
    /// <summary>
    /// The single live save, replaced by Load and ClearData; SaveNode sends the string of this
    /// instance, not of the one it is called on.
    /// </summary>
    public static Savegame I;

    [SerializeField]
    private int treasonInt;

    public bool isEmpty
    {
        get
        {
            // Counts channel keys, so a channel whose list is empty still makes the save
            // non-empty.
            return savedNodesByIdentifier.Values.Count == 0;
        }
    }

    public Savegame()
    {
        savedWaitTimes = new List <SavedWaitTimes>();
    }

	public static event Action <string, int> OnNewSavesCameIn = delegate {};
	public static event Action OnSameSaveCameIn = delegate {};

	[SerializeField]
    Dictionary<string, List<NodeSaver>> savedNodesByIdentifier = new Dictionary<string, List<NodeSaver>>();
    /// <summary>
    /// Replay queue; BuildLoadingList gives it its own lists sharing the NodeSaver objects, so
    /// consuming it never shortens the history by itself.
    /// </summary>
    Dictionary<string, List<NodeSaver>> notLoadedSaves = new Dictionary<string, List<NodeSaver>>();
	[SerializeField]
	public string lastSelectionIdentifier;
    
    [SerializeField]
    List <SavedWaitTimes> savedWaitTimes = new List<SavedWaitTimes>();

    [Serializable]
	public class NodeSaver
	{
		public string identifier;
        public int action;
    }

    [Serializable]
    public class SavedWaitTimes
    {
        public string channelIdentifier;
        public string identifier;
        public string dateTimeString;
    }

    [SerializeField]
    Dictionary <string, int> landmarkViewstateByIdentifier = new Dictionary<string, int>();

    /// <summary>
    /// An empty special loads Save.dat, otherwise Save_&lt;special&gt;.dat; if the loader returns
    /// null a fresh save is used instead.
    /// </summary>
    public static void Load(string special = "")
	{
        Debug.Log("LOADING SAVEGAME".Green());
		if (string.IsNullOrEmpty(special))
		{
            I = SaveManager.GetInstance().Load<Savegame>("Save", "dat");
		}
		else
		{
			I = SaveManager.GetInstance().Load<Savegame>("Save_" + special, "dat");
        }

		if (I == null)
		{
			I = new Savegame();
        }

        if(!string.IsNullOrEmpty(preSavedString))
        {
            GotNewSaveStringFromWatch(preSavedString);
            preSavedString = string.Empty;
        }

		if (I.landmarkViewstateByIdentifier == null)
		{
			I.landmarkViewstateByIdentifier = new Dictionary<string, int>();
		}

		WonderSingleton<WatchCommunicationManager>.I.RequestSave();
        Debug.Log(I);
    }
    static string preSavedString = string.Empty;

    /// <summary>
    /// Counter kept in PlayerPrefs and created as 0 on first read; it prefixes every save string,
    /// and GenerateSaveFromString rejects strings carrying another value.
    /// </summary>
    static int saveID
    {
        get
        {
            if(!PlayerPrefs.HasKey("saveID"))
            {
                PlayerPrefs.SetInt("saveID", 0);
            }
            return PlayerPrefs.GetInt("saveID");
        }
        set
        {
            PlayerPrefs.SetInt("saveID", value);
        }
    }

	public static void Save()
	{
        SaveManager.GetInstance().Save<Savegame>(I, "Save", "dat");
	}

	public static void SaveAs(string save)
	{
		SaveManager.GetInstance().Save<Savegame>(I, "Save_" + save, "dat");
	}

	/// <summary>
	/// Raising saveID before deleting makes any save string built before this call parse to null,
	/// so it cannot bring the cleared progress back.
	/// </summary>
	public static void ClearData()
	{
        saveID++;
        preSavedString = string.Empty;
        SaveManager.GetInstance().Delete<Savegame>("Save", "dat");
		I = new Savegame();
	}

	public static void ClearData(string save)
	{
		SaveManager.GetInstance().Delete<Savegame>("Save_" + save, "dat");
	}

	public void SetStampToNow()
	{
		lastSelectionStamp = DateTime.Now;
	}

	[SerializeField]
	public DateTime lastSelectionStamp = DateTime.Now;

    #region Save Nodes

    public void SaveNode(string channelIdentifier, string identifier, int decision)
    {
        // A decision of 999 is recorded like any other but leaves the stamp and the last selection
        // untouched.
        if (decision != 999)
		{
			SetStampToNow();
			lastSelectionIdentifier = identifier;
		}

        SaveNodeIntern(channelIdentifier, identifier, decision);
        // Only sends the state to the watch; the local file is written on the next Save.
        WonderSingleton<WatchCommunicationManager>.I.SendSavegame(I.ToString());
    }

    void SaveNodeIntern(string channelIdentifier, string identifier, int decision)
    {
        NodeSaver ns = new NodeSaver()
        {
            identifier = identifier,
            action = decision
        };

        // The first node of a channel creates its list.
        if(!savedNodesByIdentifier.ContainsKey(channelIdentifier))
        {
            List<NodeSaver> nodes = new List<NodeSaver>();
            savedNodesByIdentifier.Add(channelIdentifier, nodes);
        }
        savedNodesByIdentifier[channelIdentifier].Add(ns);
    }

    public void SaveWait(string channelIdentifier, string identifier, string dateTimeString)
    {
        SavedWaitTimes sw = new SavedWaitTimes()
        {
            channelIdentifier = channelIdentifier,
            identifier = identifier,
            dateTimeString = dateTimeString
        };
        savedWaitTimes.Add(sw);
        // Unlike SaveNode, adding a wait entry writes the save file at once.
        Save();
    }

    /// <summary>
    /// Clears only in memory; the file keeps the entries until the next Save.
    /// </summary>
    public void ResetWaitList()
    {
        savedWaitTimes.Clear();
    }

    public void DeleteWait(string channelIdentifier, string identifier)
    {
        // Removes only the first entry matching both identifiers; a missing entry is ignored.
        for(int i=0; i<savedWaitTimes.Count;i++)
        {
            if(channelIdentifier.Equals(savedWaitTimes[i].channelIdentifier) && identifier.Equals(savedWaitTimes[i].identifier))
            {
                savedWaitTimes.RemoveAt(i);
                return;
            }
        }
    }

    #endregion

    #region Load Nodes

    public Dictionary<string, List<NodeSaver>> BuildLoadingList()
    {
        // Clearing first makes repeated calls restart replay at each channel's first node. The
        // returned dictionary is the live queue itself, not a copy.
        ClearLoadingList();
        foreach(var nodes in savedNodesByIdentifier)
        {
            notLoadedSaves.Add(nodes.Key, new List<NodeSaver>());
            foreach(var node in nodes.Value)
            {
                notLoadedSaves[nodes.Key].Add(node);
            }
        }

        return notLoadedSaves;
    }
    public void ClearLoadingList()
    {
        notLoadedSaves.Clear();
    }

    /// <summary>
    /// Returns the next saved action when its node matches revisionIdentifier, otherwise -1; on -1
    /// the channel is dropped from the queue.
    /// </summary>
    public int GetNextSave(string channelIdentifier, string revisionIdentifier, bool peekOnly = false)
    {
        int saveValue = GetNextAction(channelIdentifier, revisionIdentifier, peekOnly);
        if (saveValue == -1)
        {
            notLoadedSaves.Remove(channelIdentifier);
        }
        return saveValue;
    }

    int GetNextAction(string channelIdentifier, string revisionIdentifier, bool peekOnly)
    {
        if(!notLoadedSaves.ContainsKey(channelIdentifier))
        {
            return -1;
        }

        if(notLoadedSaves[channelIdentifier].Count == 0)
        {
            if (Debug_Settings.I.showDetailedDebugLogs)
                Debug.Log("Game: Reached end of loading list for "+channelIdentifier);
            notLoadedSaves.Remove(channelIdentifier);
            return -1;
        }

        // The front of the list is the oldest unconsumed node; peekOnly reads it without consuming
        // it.
        NodeSaver ns = notLoadedSaves[channelIdentifier][0];
        if(!peekOnly)
        {
            notLoadedSaves[channelIdentifier].RemoveAt(0);
        }

        // On a mismatch the saved history is cut from the mismatching node onward. Example: 5
        // saved, 2 still unloaded after taking the third gives RemoveRange(5-2-1, 3), which
        // removes indices 2 to 4. A peek leaves the node in the list, so it is not counted twice.
        if(!ns.identifier.Equals(revisionIdentifier))
        {
            Debug.LogError("Game: node identifier is not equal to revisionIdentifier, savegame corrupted: \nsaved Node: " + ns.identifier + "/ wanted save for node: " + revisionIdentifier);

            savedNodesByIdentifier[channelIdentifier].RemoveRange(savedNodesByIdentifier[channelIdentifier].Count - notLoadedSaves[channelIdentifier].Count - (peekOnly ? 0 : 1), notLoadedSaves[channelIdentifier].Count + (peekOnly ? 0 : 1));
            notLoadedSaves[channelIdentifier].Clear();
            return -1;
        }
        return ns.action;
    }

    /// <summary>
    /// Stops at the first key that is the ChannelNames.IDENT_CHANNEL_HANNA channel, which counts as
    /// pending even with an empty list, or at the first non-empty list. If neither turns up, the
    /// leftover empty lists are dropped.
    /// </summary>
    public bool HasNodesInLoadingList()
    {
        bool hasNodes = false;
        foreach (var item in notLoadedSaves)
        {
            if (item.Key == ChannelNames.IDENT_CHANNEL_HANNA)
            {
                return true;
            }
            if (item.Value.Count > 0)
            {
                hasNodes = true;
                break;
            }
        }
        if (!hasNodes && notLoadedSaves.Count > 0)
        {
            notLoadedSaves.Clear();
        }

        return hasNodes;
    }

    public List <SavedWaitTimes> GetAllWaitTimes()
    {
        // Never returns null, but the fallback list is new on each call, so adding to it changes
        // nothing.
        return savedWaitTimes != null ? savedWaitTimes : new List<SavedWaitTimes>();
    }

    #endregion

    #region Compare and Load

    public static void GotNewSaveStringFromWatch(string watchSave)
    {
        if(I == null)
        {
            preSavedString = watchSave;
        }
        else
        {
            // A string with a different saveID parses to null, which CompareToSave logs and
            // ignores.
            I.CompareToSave(GenerateSaveFromString(watchSave));
        }
    }

    /// <summary>
    /// Merges another save into this one, channel by channel, comparing nodes by their position.
    /// </summary>
    public void CompareToSave(Savegame otherSave)
    {
        if(otherSave == null)
        {
            Debug.LogError("Comparison with empty save was requested");
            return;
        }

        // BuildLoadingList on the other save yields fresh lists, so what is adopted below does not
        // alias the other save's history.
        var savedNodes = otherSave.BuildLoadingList();

        foreach (var channel in savedNodes)
        {
            if (!savedNodesByIdentifier.ContainsKey(channel.Key))
            {
                // An unknown channel takes the incoming list object as its history, and all of its
                // nodes are queued for replay.
                savedNodesByIdentifier.Add(channel.Key, channel.Value);
                notLoadedSaves.Add(channel.Key, new List<NodeSaver>());
                foreach (var nodes in channel.Value)
                {
                    notLoadedSaves[channel.Key].Add(nodes);
                }
            }
            else
            {
                for (int i = 0; i < channel.Value.Count; i++)
                {
                    // Incoming nodes past the end of the own history are appended and queued, and
                    // then pass the check below because they are compared with themselves.
                    // Example: own 3 nodes, incoming 5, so indices 3 and 4 are added and queued.
                    if (savedNodesByIdentifier[channel.Key].Count <= i)
                    {
                        savedNodesByIdentifier[channel.Key].Add(channel.Value[i]);
                        if (!notLoadedSaves.ContainsKey(channel.Key))
                        {
                            notLoadedSaves.Add(channel.Key, new List<NodeSaver>());
                        }
                        notLoadedSaves[channel.Key].Add(channel.Value[i]);
                        Debug.Log("Added new savepoint: " + channel.Value[i].identifier + "|" + channel.Value[i].action);
                    }

                    // A position matches when the identifiers agree and the actions agree or the
                    // own action is -1; a -1 accepts any incoming action without taking it over.
                    if (savedNodesByIdentifier[channel.Key][i].identifier == channel.Value[i].identifier && (savedNodesByIdentifier[channel.Key][i].action == channel.Value[i].action || savedNodesByIdentifier[channel.Key][i].action == -1))
                    {
                    }
                    else
                    {
                        Debug.LogError("Received corrupt save \nComplete own save: " + ToString() + "\nOwn saved file: " + savedNodesByIdentifier[channel.Key][i].identifier + "|" + savedNodesByIdentifier[channel.Key][i].action + "\nOther save:     " + channel.Value[i].identifier + "|" + channel.Value[i].action);
                        // The first mismatch ends the whole merge: later channels and the stamp
                        // update are skipped, while nodes already appended stay.
                        return;
                    }
                }

                // Fires once for each known channel with nothing queued, so one merge can raise
                // the event several times or not at all.
                if (!notLoadedSaves.ContainsKey(channel.Key) || notLoadedSaves[channel.Key].Count == 0)
                {
                    Debug.Log("Same save came in");
                    OnSameSaveCameIn();
                }
            }
        }

        // The newer last selection wins, together with its identifier.
        if (otherSave.lastSelectionStamp > lastSelectionStamp)
        {
            lastSelectionStamp = otherSave.lastSelectionStamp;
            lastSelectionIdentifier = otherSave.lastSelectionIdentifier;
        }

    }

    #endregion
   
    /// <summary>
    /// Format is saveID, then the stamp part, then one field per channel, all joined by pipes; each
    /// channel field is its name followed by comma-separated identifier:action pairs. Example: ID 3
    /// and channel c holding node n with action 1 gives 3|date:&lt;digits&gt;:n|c,n:1.
    /// </summary>
    public override string ToString()
    {
        string result = $"{saveID}|{GetLastSelectionStampString()}";
        foreach (var item in savedNodesByIdentifier)
        {
            if (!string.IsNullOrEmpty(result))
                result += "|";
            result += item.Key;
            foreach (var node in item.Value)
            {
                result += ",";
                result += node.identifier;
                result += ":";
                result += node.action;
            }
        }

        return string.IsNullOrEmpty(result) ? "<Empty SaveGame>" : result;
    }

    /// <summary>
    /// Parses the ToString format into a new save. The leading ID is optional: if the first field
    /// is an integer, it must equal saveID or the result is null. A following field starting with
    /// date sets the stamp. In every later field, the comma part without a colon names the channel,
    /// and each identifier:action part is appended to it.
    /// </summary>
    public static Savegame GenerateSaveFromString(string saveString)
    {
        Savegame save = new Savegame();

        string[] splits = saveString.Split('|');

        string currentChannel = string.Empty;
        int startStringAtIndex = 0;
        int tmpSaveID = saveID;
        if (int.TryParse(splits[startStringAtIndex], out tmpSaveID))
        {
            if(tmpSaveID != saveID)
            {
                return null;
            }
            startStringAtIndex++;
        }
        if (splits[startStringAtIndex].StartsWith("date"))
        {
            string datetimeString = splits[startStringAtIndex];
            save.FillLastSelectionStampFromString(datetimeString);
            startStringAtIndex++;
        }

        for (int i = startStringAtIndex; i < splits.Length; i++)
        {
            string line = splits[i];

            currentChannel = string.Empty;
            string[] lineSplit = line.Split(',');
            foreach (var savePart in lineSplit)
            {
                string[] nodeSaveIdentifierWithAction = savePart.Split(':');
                if (nodeSaveIdentifierWithAction.Length == 1)
                {
                    currentChannel = nodeSaveIdentifierWithAction[0];
                }
                else //normal seperation
                {
                    //identifier:action with identifier being the prime key
                    save.SaveNodeIntern(currentChannel, nodeSaveIdentifierWithAction[0], int.Parse(nodeSaveIdentifierWithAction[1]));
                }
            }
        }
        Savegame.Save();
        return save;
    }
    
    public void SaveLandmark(string identifier, int state)
    {
        if (!landmarkViewstateByIdentifier.ContainsKey(identifier))
        {
            landmarkViewstateByIdentifier.Add(identifier, state);
        }
        else
        {
            landmarkViewstateByIdentifier[identifier] = state;
        }
    }

    /// <summary>
    /// Returns -1 when no state was stored for the landmark.
    /// </summary>
    public int GetSavestateByIdentifier(string identifier)
    {
        if (landmarkViewstateByIdentifier.ContainsKey(identifier))
        {
            return landmarkViewstateByIdentifier[identifier];
        }
        return -1;
    }

    public void CommitTreason(bool yes)
    {
        treasonInt = yes ? 1 : -1;
    }

    public int commitedTreason
    {
        get
        {
            return treasonInt;
        }
    }

    #region lastselection stamp

    /// <summary>
    /// IntToString pads every field to two digits, so the number after date: always has 10 digits;
    /// the year is not stored.
    /// </summary>
    public string GetLastSelectionStampString()
    {
        string value = "date:";
        value += IntToString(lastSelectionStamp.Month);
        value += IntToString(lastSelectionStamp.Day);
        value += IntToString(lastSelectionStamp.Hour);
        value += IntToString(lastSelectionStamp.Minute);
        value += IntToString(lastSelectionStamp.Second);
        value += ":" + lastSelectionIdentifier;
        return value;
    }
    string IntToString(int value)
    {
        string result = string.Empty;
        if (value < 10) result = "0";
        result += value.ToString();
        return result;
    }

    /// <summary>
    /// Reverses GetLastSelectionStampString by integer division and takes the year from the current
    /// clock. Example: 0612153045 parses to 612153045, giving month 6, day 12, hour 15, minute 30
    /// and second 45. The identifier is the third colon part, so any text after a further colon is
    /// lost.
    /// </summary>
    public void FillLastSelectionStampFromString(string value)
    {
        string[] split = value.Split(':');
        int dateVal = int.Parse(split[1]);
        int month = dateVal / 100000000;
        int day = (dateVal / 1000000) % 100;
        int hour = (dateVal / 10000) % 100;
        int minute = (dateVal / 100) % 100;
        int second = (dateVal) % 100;
        lastSelectionStamp = new DateTime(DateTime.Now.Year, month, day, hour, minute, second);
        lastSelectionIdentifier = split[2];
    }

    #endregion
}
