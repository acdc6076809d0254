/*
 * Builds a channel's chat view from prefabs. Init places a scroll area under the given parent and
 * sends all later content into that area's content transform. Messages, decisions, busy notes and
 * decryption areas are then instantiated and parented under a loop holder or under that content
 * root. Loop holders and decryption areas are kept in dictionaries keyed by loop ID, and
 * GetLoopParent and AddNewMessage route each new item by the ID the caller passes. Adding a
 * message, decision or busy note raises OnNewContentAdded, with true only for messages; the scroll
 * area uses this to autoscroll and to count unseen messages. Several hooks are empty virtual
 * methods that subclasses fill in.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

[RequireComponent(typeof(ChannelPrefabs))]
public class GUI_ContentManager : MonoBehaviour, I_GUIContentManagerBasics {
    /// <summary>
    /// Filled in Awake, so Init and the instantiating methods rely on Awake having run first.
    /// </summary>
    protected ChannelPrefabs channelPrefabs;
    /// <summary>
    /// The argument is true when a message was added and false for decisions and busy text.
    /// </summary>
    public event Action<bool> OnNewContentAdded;

    protected void CallOnNewContentAdded(bool value) {
        if (OnNewContentAdded != null) OnNewContentAdded(value);
    }

    private Transform contentParent;
    protected string identifier;
    /// <summary>
    /// The last loop ID handed out. It is incremented before use and only grows, so IDs start at 1
    /// and are not reused after EndLoopArea.
    /// </summary>
    private int loopIndexes;
    protected ES_Message.Style currentStyle;
    private Dictionary<int, GUI_WritingIndicator> writingIndicatorByID = new Dictionary<int, GUI_WritingIndicator>();
    private Dictionary<int, RectTransform> loopTrByID = new Dictionary<int, RectTransform>();
    /// <summary>
    /// Keyed by loop ID. While a loop has an entry here, its messages go into the decryption area
    /// instead of the loop holder.
    /// </summary>
    private Dictionary<int, GUI_Decrypt_DecryptionArea> decryptAreasByID = new Dictionary<int, GUI_Decrypt_DecryptionArea>();

    private void Awake() {
        channelPrefabs = GetComponent<ChannelPrefabs>();
    }

    public virtual void Init(Transform contentParent, string identifier) {
        this.contentParent = contentParent;
        // The scroll area is created under the passed parent first. Its own content transform then
        // replaces contentParent, so all later content lands inside the scrollable region.
        IGUIScrollArea scrollArea = GetScrollArea(contentParent);
        this.contentParent = scrollArea.ContentParent;
        // This subscribes the scroll area to OnNewContentAdded and registers it under the
        // identifier.
        scrollArea.Init(this, identifier);
        this.identifier = identifier;
    }

    protected virtual IGUIScrollArea GetScrollArea(Transform contentParent) {
        GameObject tmp = Instantiate(channelPrefabs.scrollAreaPrefab);
        tmp.transform.SetParent(contentParent, false);
        // Making it the first sibling draws the scroll area behind any children already under the
        // parent.
        tmp.transform.SetAsFirstSibling();
        return tmp.GetComponent<IGUIScrollArea>();
    }

    public virtual int StartLoopArea() {
        loopIndexes++;
        GameObject tmp = Instantiate(channelPrefabs.loopHolderPrefab);
        RectTransform tmpRT = tmp.GetComponent<RectTransform>();
        tmpRT.SetParent(contentParent, false);
        loopTrByID.Add(loopIndexes, tmpRT);
        return loopIndexes;
    }

    public virtual void EndLoopArea(int loopID) {
        if (!loopTrByID.ContainsKey(loopID)) {
            Debug.LogError("No loop for " + loopID);
            return;
        }
        // Only the ID is forgotten; the holder object and its content stay in the hierarchy.
        // GetLoopParent for this ID then falls back to the content root.
        loopTrByID.Remove(loopID);
    }

    public virtual RectTransform GetLoopParent(int loopID) {
        // -1 means the most recently started loop. Example: loops 1 and 2 start and loop 2 ends;
        // -1 then resolves to 2, which is no longer tracked, so the content root is returned
        // rather than loop 1.
        if (loopID == -1) loopID = loopIndexes;
        if (loopTrByID.ContainsKey(loopID)) {
            return loopTrByID[loopID];
        }
        return contentParent.GetComponent<RectTransform>();
    }

    public void StartEncryptionArea(int loopID, int difficulty, Action solveCallback) {
        // Restarting on a loop that already has an area closes the old area first. This also keeps
        // the Add below from throwing on a duplicate key.
        if (decryptAreasByID.ContainsKey(loopID)) {
            EndEncryptionArea(loopID);
        }
        GameObject tmp = Instantiate(channelPrefabs.ES_EncryptionArea.gameObject);
        GUI_Decrypt_DecryptionArea encryptionArea = tmp.GetComponent<GUI_Decrypt_DecryptionArea>();
        encryptionArea.StartNewArea(difficulty, solveCallback);
        encryptionArea.transform.SetParent(GetLoopParent(loopID), false);
        decryptAreasByID.Add(loopID, encryptionArea);
    }

    public void EndEncryptionArea(int loopID) {
        if (!decryptAreasByID.ContainsKey(loopID)) return;
        // The area is finished before it is dropped, so later messages for this loop go back to
        // the normal holder.
        decryptAreasByID[loopID].FinishedWritingArea();
        decryptAreasByID.Remove(loopID);
    }

    public virtual void AddNewMessage(int loopID, Text_Container text, float textDuration) {
        // The encrypted prefab is chosen whenever this loop has an open decryption area.
        GameObject msg = Instantiate((decryptAreasByID.ContainsKey(loopID)) ? channelPrefabs.ES_MessageEncrypted.gameObject : channelPrefabs.ES_Message.gameObject);
        GUI_TextComponent message = msg.GetComponent<GUI_TextComponent>();
        message.SetText(text);
        if (!decryptAreasByID.ContainsKey(loopID)) {
            msg.transform.SetParent(GetLoopParent(loopID), false);
        } else {
            // The decryption area receives the message object instead of it being parented here.
            decryptAreasByID[loopID].AddTextfield(msg, text);
        }
        msg.name = "MSG: " + text.GetText();
        CallOnNewContentAdded(true);
    }

    public virtual void AddNewDecision(int loopID, Text_Localized[] decisions, int allreadyChosen, float time = 0) {
        // No action is passed, so the click below only shows the already chosen option as pressed
        // and deactivates the buttons without reporting the choice again.
        IClickable decision = AddDecisionIntern(loopID, decisions, null, time);
        decision.Click_Decision(allreadyChosen);
    }

    public virtual void AddNewDecision(int loopID, Text_Localized[] decisions, Action<int> decisionAction, bool addButton, float time = 0) {
        AddDecisionIntern(loopID, decisions, decisionAction, time);
    }

    protected IClickable AddDecisionIntern(int loopID, Text_Localized[] decisions, Action<int> decisionAction, float time) {
        if (Debug_Settings.I.showDetailedDebugLogs) Debug.Log("GUI: Adding new Decision with " + decisions.Length + " decisions.");
        GameObject decisionObj = Instantiate(channelPrefabs.ES_Decision.gameObject);
        GUI_Decision decision = decisionObj.GetComponent<GUI_Decision>();
        decision.Init(decisions, decisionAction, time);
        decisionObj.transform.SetParent(GetLoopParent(loopID), false);

        // The object name joins every option text with " | " after each, so options Yes and No
        // give "DEC: Yes | No | ".
        string decisionDebugName = string.Empty;
        foreach (Text_Localized tl in decisions) {
            decisionDebugName = decisionDebugName + tl.GetText() + " | ";
        }
        decisionObj.name = "DEC: " + decisionDebugName;
        // False, so a decision is not counted as a new message on a hidden channel.
        CallOnNewContentAdded(false);
        return decision;
    }

    public virtual void AddNewDecisionButton(Text_Localized text, UnityEngine.Events.UnityAction clickAction) { }

    public virtual void ChangeMessageStyle(string styleIdentifier) { }

    public virtual void AddEndIndicator(int loopID) { }

    /// <summary>
    /// Only switches the incoming-message effect style for this channel's identifier; no indicator
    /// object is created here.
    /// </summary>
    public virtual void ToggleWritingIndicator(int loopID, bool enable) {
        if (enable) {
            IncomingMessageEffectManager.I.ChangeStyle(MessageEffectStyles.baseMessage, identifier);
        } else {
            IncomingMessageEffectManager.I.ChangeStyle(MessageEffectStyles.silence, identifier);
        }
    }

    private void CreateWritingIndicator(int loopID) {
        GameObject writingObj = Instantiate(channelPrefabs.ES_Writing.gameObject);
        writingObj.transform.SetParent(GetLoopParent(loopID), false);
        writingObj.SetActive(false);
        // Dictionary.Add throws if this loop already has an indicator.
        writingIndicatorByID.Add(loopID, writingObj.GetComponent<GUI_WritingIndicator>());
    }

    public virtual void AddBusyText(int loopID) {
        GameObject busyObj = Instantiate(channelPrefabs.ES_Busy.gameObject);
        busyObj.transform.SetParent(GetLoopParent(loopID), false);
        CallOnNewContentAdded(false);
    }

    public virtual void AddConnectionResumedText(int loopID) { }

    protected virtual void AddSpacing(int loopID) { }

    public virtual void ShowTreasonButton(Action callback) { }
    public virtual void HideTreasonButton() { }

    public virtual void ClearAllStorydata() {
        // The count is read once. Destroy takes effect at the end of the frame, so the indices
        // stay valid during the loop.
        int childCount = contentParent.childCount;
        for (int i = 0; i < childCount; i++) {
            Destroy(contentParent.GetChild(i).gameObject);
        }
    }
}
