/*
 * Loads a language's key/value strings from a JSON file in StreamingAssets into a dictionary and
 * answers lookups through Trans. LoadLocalizedText runs as a coroutine and falls back once to
 * fallbackLanguage when the file is missing or empty, and GetIsReady tells callers when loading
 * has ended. Trans also works before or without loaded data by returning the given text or the
 * key.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq; 

[System.Serializable]
public class LocalizationData {
    public LocalizationItem[] items;
}

[System.Serializable]
public class LocalizationItem {
    public string key;
    public string value;
}

public class Localization : MonoBehaviour {
    public static Localization share;

    public string fallbackLanguage = "en";

    private Dictionary<string, string> localizedText;
    private bool isReady = false;
    private string loadedFilename = string.Empty;

    // Use this for initialization
    void Awake () {
        // The most recent Awake takes the static share, and the object survives scene loads.
        share = this;

        DontDestroyOnLoad(gameObject);
    }

    // Load data
    public IEnumerator LoadLocalizedText(string language, bool fallback = false) {

        string fileName = language + ".json";

        // Asking again for the file that is already loaded only sets isReady.
        if (loadedFilename == fileName) {
            isReady = true;
            yield break;
        }

        isReady = false;

        string filePath = System.IO.Path.Combine(Application.streamingAssetsPath, fileName);

        string dataAsJson = string.Empty;

        // Paths containing a URL scheme are fetched with UnityWebRequest; plain paths are read
        // from disk.
        if (filePath.Contains("://")) {
            UnityEngine.Networking.UnityWebRequest www = UnityEngine.Networking.UnityWebRequest.Get(filePath);
            yield return www.SendWebRequest();
            dataAsJson = www.downloadHandler.text;
            www.Dispose();
        } else if (System.IO.File.Exists(filePath)) {
            dataAsJson = System.IO.File.ReadAllText(filePath);
        }

        if (dataAsJson == string.Empty) {
            Debug.LogError("Localization Manager : Cannot find file! " + filePath);

            // The first miss starts one fallback load, so a missing de.json loads en.json, and
            // isReady stays false until that load ends. If the fallback file is also missing,
            // loading ends with isReady true and the previous dictionary kept.
            if (!fallback) {
                StartCoroutine(LoadLocalizedText(fallbackLanguage, true));
            } else {
                isReady = true;
            }

        } else {
            loadedFilename = fileName;
            localizedText = new Dictionary<string, string>();
            LocalizationData loadedData = JsonUtility.FromJson<LocalizationData>(dataAsJson);

            for (int i = 0; i < loadedData.items.Length; i++) {
                // A repeated key keeps its last value.
                localizedText[loadedData.items[i].key] = loadedData.items[i].value;
            }

            Debug.Log("Localization Manager : Data loaded, dictionary contains: " + localizedText.Count + " entries");
            isReady = true;
        }
    }
    
    public string Trans(string key, string currentText = null, Dictionary<string, string> textParams = null) {
        // Lookup order is a loaded value for key, then currentText, then the key itself.
        string text = currentText != null ? currentText : key;

        if (localizedText != null && localizedText.ContainsKey(key)) {
            text = localizedText[key];
        }

        if (textParams != null) {

            // Each parameter replaces its colon-prefixed name, so "Hi :name" with {name: Ann}
            // becomes "Hi Ann".
            if (textParams.Count > 0) {
                foreach(var param in textParams) {
                  text = text.Replace(":" + param.Key, param.Value);
                }
            }
        }

       return text;
    }

    public bool GetIsReady () {
        return isReady;
    }


}
