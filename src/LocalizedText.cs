using UnityEngine;
using UnityEngine.UI;

// USAGE
// add to any text LocalizedText (key)

public class LocalizedText : MonoBehaviour {
    public string key;

    // Use this for initialization
    void Start () {
        // The Text already shown is the fallback when the key is missing. A Text component must be
        // on the same object.
        Text txt = GetComponent<Text>();
       txt.text = Localization.share.Trans(key, txt.text);
    }
}
