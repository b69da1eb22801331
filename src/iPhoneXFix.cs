/*
 * On an iPhone that reports a 1125x2436 screen, insets this RectTransform by 66 units at the top
 * and at the bottom.
 */
using UnityEngine;

public class iPhoneXFix : MonoBehaviour {

    void Start() {
        if (Application.platform == RuntimePlatform.IPhonePlayer && Screen.width == 1125 && Screen.height == 2436) {
                 Debug.Log("iPhone X detected!");
                gameObject.GetComponent<RectTransform>().offsetMin = new Vector2(0, 66);
                gameObject.GetComponent<RectTransform>().offsetMax= new Vector2(0, -66);
        }
    }
}
