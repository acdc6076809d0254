/*
 * Creates and caches one game loop per channel identifier and wires each loop to its content
 * target. On awake, the TempUseES flag switches between the plain setup and the ES scroller setup.
 * Inspector-assigned content manager prefabs are mapped by channel identifier. A loop request
 * returns the cached loop or, for one of the two known identifiers, either builds a new Game_Loop
 * with its own content manager or initializes the scene's military loop against the location
 * scroller. Content managers come from the mapped or base prefab, or from the ES scroller in ES
 * mode, and are then parented and initialized.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GUI_LoopFactory : WonderSingleton<GUI_LoopFactory> {
    private Dictionary<string, GameObject> managerPrefabsByIdentifier = new Dictionary<string, GameObject>();
    private Dictionary<string, I_Game_Loop> loopsByIdentifier = new Dictionary<string, I_Game_Loop>();
    [SerializeField]
    private ES_LocationScrollerController locationController;
    [SerializeField]
    private GameObject baseContentManager;
    [SerializeField]
    private ContentManagerToIdentifier[] specialContentManager;
    [SerializeField]
    private Transform contentParent;
    [SerializeField]
    private Debug_ContentManager debug_ContentManager;
    [SerializeField]
    private GridKoordinates coordinates;
    [SerializeField]
    private ChannelSwiping channelSwiping;

    [Header("ES Related")]
    [SerializeField]
    private bool TempUseES = false;
    [SerializeField]
    private Transform contentArea;
    [SerializeField]
    private Transform contentAreaMilitary;
    [SerializeField]
    private GameObject es_scrollerController;
    [SerializeField]
    private ES_EnhancedScroller eS_EnhancedScroller;
    [SerializeField]
    private ES_LocationScrollerController es_LocationScrollerController;
    [SerializeField]
    private Game_MilitaryTextLoop militaryLoop;

    [SerializeField]
    private ES_Debug_ContentManager es_Debug_ContentManager;

    protected override void AwakeSingleton() {
        if (!TempUseES) {
            es_scrollerController.gameObject.SetActive(false);
            eS_EnhancedScroller.gameObject.SetActive(false);
        }
        debug_ContentManager.gameObject.SetActive(!TempUseES);
        es_Debug_ContentManager.gameObject.SetActive(TempUseES);

        foreach (ContentManagerToIdentifier cmi in specialContentManager) {
            // Duplicate identifiers are logged and the first entry is kept.
            if (managerPrefabsByIdentifier.ContainsKey(cmi.name)) {
                Debug.LogError("Two contentManager exist with identifier " + cmi.name);
                continue;
            }
            managerPrefabsByIdentifier.Add(cmi.name, cmi.prefab);
        }
    }

    public I_Game_Loop GetLoopManagerForChannel(Story_Holder channel) {
        if (channel != null && loopsByIdentifier.ContainsKey(channel.identifier)) {
            return loopsByIdentifier[channel.identifier];
        }

        // A holder object is made on every cache miss; the cases that don't use it destroy it.
        GameObject loopObject = new GameObject("LOOP for: " + channel.identifier);
        switch (channel.identifier) {
            case ChannelNames.IDENT_CHANNEL_HANNA:
                // Game_Loop is attached to the new holder and gets a freshly created content
                // manager, plus ambients and commands that target that manager.
                Game_Loop newLoop = loopObject.AddComponent<Game_Loop>();
                GUI_ContentManager cmForNewLoop = CreateNewContentManager(channel.identifier);
                Game_Ambients cAmbient = new Game_Ambients(channel, HeartMonitorManager.I, coordinates);
                newLoop.Init(channel, cmForNewLoop, new Game_Commands(Game_ItemHolder.I, channel, cmForNewLoop, false), cAmbient);
                loopsByIdentifier.Add(channel.identifier, newLoop);
                return newLoop;
            case ChannelNames.IDENT_CHANNEL_MILITARY:
                // The scene's military loop is reused, and its commands target the location
                // scroller controller instead of a content manager.
                es_LocationScrollerController.Init(channel.identifier);
                militaryLoop.Init(channel, new Game_Commands(Game_ItemHolder.I, channel, es_LocationScrollerController, false));
                Destroy(loopObject);
                loopsByIdentifier.Add(channel.identifier, militaryLoop);
                return militaryLoop;
            default:
                Destroy(loopObject);
                // Unknown identifiers are not cached, so each such request returns null again.
                return null;
        }
    }

    private GUI_ContentManager CreateNewContentManager(string channelIdentifier) {
        GameObject prefab = GetManagerPrefab(channelIdentifier);
        // Null only when the identifier has no mapped prefab and baseContentManager is unassigned.
        if (prefab == null) {
            Debug.LogError("No ContentManager-Prefab assigned!");
            return null;
        }

        // In ES mode the prefab is only checked, not used.
        GUI_ContentManager contentManager = GetManager(channelIdentifier, prefab);

        if (TempUseES) {
            es_Debug_ContentManager.controller = contentManager as ES_ScrollerController;
        }

        // In ES mode the content areas are split by channel: the IDENT_CHANNEL_HANNA channel gets
        // contentArea and any other channel gets contentAreaMilitary. Otherwise all channels share
        // contentParent.
        Transform parentForContent = TempUseES ? (channelIdentifier == ChannelNames.IDENT_CHANNEL_HANNA ? contentArea : contentAreaMilitary) : contentParent;

        contentManager.Init(parentForContent, channelIdentifier);
        contentManager.name = channelIdentifier + "_ContentManager";

        return contentManager;
    }

    private GUI_ContentManager GetManager(string channelIdentifier, GameObject prefab) {
        return TempUseES ? Instantiate(es_scrollerController).GetComponent<ES_ScrollerController>() : Instantiate(prefab).GetComponent<GUI_ContentManager>();
    }

    private GameObject GetManagerPrefab(string channelIdentifier) {
        if (managerPrefabsByIdentifier.ContainsKey(channelIdentifier)) {
            return managerPrefabsByIdentifier[channelIdentifier];
        }
        return baseContentManager;
    }

    [Serializable]
    private class ContentManagerToIdentifier {
        public string name;
        public GameObject prefab;
    }
}
