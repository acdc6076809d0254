// Stand-in for SaveManager, a small save-file library that can't be had here: objects are
// written with DataContractSerializer to Application.persistentDataPath/<name>.<extension>.
using System.IO;
using System.Runtime.Serialization;
using System.Xml;
using UnityEngine;

public class SaveManager {
    static SaveManager instance;

    public static SaveManager GetInstance() {
        if (instance == null) instance = new SaveManager();
        return instance;
    }

    static string PathOf(string fileName, string extension) {
        return Path.Combine(Application.persistentDataPath, fileName + "." + extension);
    }

    public void Save<T>(T data, string fileName, string extension) {
        Directory.CreateDirectory(Application.persistentDataPath);
        string path = PathOf(fileName, extension);
        using (FileStream stream = File.Create(path + ".tmp")) {
            new DataContractSerializer(typeof(T)).WriteObject(stream, data);
        }
        File.Move(path + ".tmp", path, true);
    }

    // default (null) when there is no file, or when it can't be read.
    public T Load<T>(string fileName, string extension) {
        string path = PathOf(fileName, extension);
        if (!File.Exists(path)) return default(T);
        try {
            using (FileStream stream = File.OpenRead(path)) {
                return (T)new DataContractSerializer(typeof(T)).ReadObject(stream);
            }
        } catch (SerializationException e) {
            Debug.LogError("SaveManager: can't read " + path + ": " + e.Message);
        } catch (XmlException e) {
            Debug.LogError("SaveManager: can't read " + path + ": " + e.Message);
        }
        return default(T);
    }

    public void Delete<T>(string fileName, string extension) {
        string path = PathOf(fileName, extension);
        if (File.Exists(path)) File.Delete(path);
    }
}
