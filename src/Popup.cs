/*
 * Shows one modal popup whose title, body, button layout, coin icon and click handlers all come
 * from a PopupObj. Awake hides the popup and publishes the component through the static share
 * field, so callers reach it as Popup.share. Open always starts with Close, which strips every
 * click listener from the three buttons and hides the holder, so each popup carries only the
 * handlers of its own PopupObj. Clicking a button runs the given delegate and nothing else; the
 * popup stays open until Close is called.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using SimpleJSON;
using UnityEngine.SceneManagement;

public delegate void PopupButtonAction();

/// <summary>
/// Plain data for one popup; Open reads it once, and the click closures keep a reference to it for
/// as long as the listeners exist.
/// </summary>
public class PopupObj
{
    public enum Status
    {
        ERROR,
        SUCCESS
    }
    public string title;
    public string text;
    /// <summary>
    /// Read by the switch in Open; the string match is exact and case-sensitive, so "left" counts
    /// as an unknown position.
    /// </summary>
    public string coins_icon_position;
    /// <summary>
    /// Picks the title color in Open: red for ERROR, gold for the default SUCCESS.
    /// </summary>
    public Status status = Status.SUCCESS;
    public string buttonTextLeft;
    public string buttonTextRight;
    public string buttonTextFull;
    /// <summary>
    /// A null action means Open adds no listener to that button; Close has already removed the
    /// earlier ones, so the button does nothing when clicked.
    /// </summary>
    public PopupButtonAction actionButtonLeft = null;
    public PopupButtonAction actionButtonRight = null;
    public PopupButtonAction actionButtonFull = null;
}

public class Popup : MonoBehaviour
{
    public static Popup share;

    public GameObject popupHolder;
    public string named;
    public Text title;
    public Text text;
    public Text buttonTextLeft;
    public Text buttonTextRight;
    public Text buttonTextFull;
    public GameObject TwoButtons;
    public GameObject OneButtons;

    public GameObject coinsButtonLeft;
    public GameObject coinsButtonRight;
    public GameObject coinsButtonFull;

    public GameObject buttonLeft;
    public GameObject buttonRight;
    public GameObject buttonFull;

    bool _isOpen = false;
    /// <summary>
    /// True from the end of Open until the next Close.
    /// </summary>
    public bool IsOpen
    {
        get
        {
            return _isOpen;
        }
    }

    void Awake()
    {
        Close();
        share = this;
    }
    
    public bool Open(PopupObj init)
    {
        // Resetting first matters: without it, listeners from an earlier Open would stay on the
        // buttons and fire along with the new ones.
        Close();

        named                   = init.title;
        title.text              = init.title;
        text.text               = init.text;

        if (init.status == PopupObj.Status.ERROR) title.color = Color.red;
        else if (init.status == PopupObj.Status.SUCCESS) title.color = new Color(1f, 0.7647059f, 0f);

        // Text on either side picks the two-button layout, even when the other side is null;
        // buttonTextFull is read only when both side texts are null. If all three are null,
        // neither layout is toggled, so whichever was active after the last Open stays.
        if (init.buttonTextLeft != null || init.buttonTextRight != null)
        {
            OneButtons.SetActive(false);
            TwoButtons.SetActive(true);

            buttonTextLeft.text = init.buttonTextLeft;
            buttonTextRight.text = init.buttonTextRight;
        }
        else if (init.buttonTextFull != null)
        {
            OneButtons.SetActive(true);
            TwoButtons.SetActive(false);

            buttonTextFull.text = init.buttonTextFull;
        }

        // A named position shows that one coin icon and hides the other two. An unknown or null
        // position hides all three.
        switch(init.coins_icon_position)
        {
            case "FULL":
                coinsButtonFull.SetActive(true);
                coinsButtonLeft.SetActive(false);
                coinsButtonRight.SetActive(false);
                break;
            case "LEFT":
                coinsButtonLeft.SetActive(true);
                coinsButtonRight.SetActive(false);
                coinsButtonFull.SetActive(false);
                break;
            case "RIGHT":
                coinsButtonRight.SetActive(true);
                coinsButtonLeft.SetActive(false);
                coinsButtonFull.SetActive(false);
                break;
            default:
                coinsButtonLeft.SetActive(false);
                coinsButtonRight.SetActive(false);
                coinsButtonFull.SetActive(false);
                break;

        }

        if(init.actionButtonFull != null)
        {
            // The lambda captures init, so the delegate from this PopupObj is the one invoked at
            // click time.
            buttonFull.GetComponent<Button>().onClick.AddListener(() =>
            {
                init.actionButtonFull();
            });
        }
        
        if(init.actionButtonLeft != null)
        {
            buttonLeft.GetComponent<Button>().onClick.AddListener(() =>
            {
                init.actionButtonLeft();
            });
        }

        if(init.actionButtonRight != null)
        {
            buttonRight.GetComponent<Button>().onClick.AddListener(() =>
            {
                init.actionButtonRight();
            });
        }

        // The holder becomes visible only after all text, layout and listeners are in place.
        popupHolder.SetActive(true);
        _isOpen = true;

        return true;
    }

    public void Close()
    {
        // Each of the three buttons is cleared whether or not Open gave it a listener.
        buttonFull.GetComponent<Button>().onClick.RemoveAllListeners();
        buttonLeft.GetComponent<Button>().onClick.RemoveAllListeners();
        buttonRight.GetComponent<Button>().onClick.RemoveAllListeners();
        popupHolder.SetActive(false);
        _isOpen = false;
    }
}
