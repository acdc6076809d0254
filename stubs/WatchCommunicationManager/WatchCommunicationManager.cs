// Stand-in for WatchCommunicationManager, the link to the companion watch (a device not present
// here): it keeps the last savegame sent, and answers a save request with the watch save string
// the host has handed it, if any.
public class WatchCommunicationManager : WonderSingleton<WatchCommunicationManager> {
    // Readable state: the last savegame string sent to the watch.
    public string LastSentSavegame { get; private set; }

    // Host-settable: the save string the watch answers RequestSave with (null/empty: no answer).
    public string WatchSaveString { get; set; }

    public void SendSavegame(string saveString) {
        LastSentSavegame = saveString;
    }

    public void RequestSave() {
        if (!string.IsNullOrEmpty(WatchSaveString)) Savegame.GotNewSaveStringFromWatch(WatchSaveString);
    }
}
