using UnityEngine;

/// <summary>
/// The prefabs a content manager builds its channel's feed from.
/// </summary>
public class ChannelPrefabs : MonoBehaviour {
    public GameObject scrollAreaPrefab;
    public GameObject loopHolderPrefab;
    public GUI_Decrypt_DecryptionArea ES_EncryptionArea;
    public ES_Message ES_Message;
    public ES_Message ES_MessageEncrypted;
    public ES_Message ES_Busy;
    public GUI_Decision ES_Decision;
    public GUI_WritingIndicator ES_Writing;
}
