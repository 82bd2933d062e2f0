/*
 * Button on the world map that skips either a transport trip or an autostop wait through
 * TravelManagerScript. Init picks the mode and switches between the gem cost display and the
 * autostop icon, and ButtonClickHandler routes the click by that mode.
 */
using UnityEngine;
using UnityEngine.UI;

public class SkipButtonScript : MonoBehaviour
{
    public enum SkipButtonType
    {
        Transport,
        Autostop
    }

    public SkipButtonType type;

    public Text header;
    public Text gemCountText;
    public Image autostopIcon;
    public Image gemIcon;

    public Button button;

    private TravelManagerScript travelManager;

    private void Awake()
    {
        button = GetComponent<Button>();
        // Takes the first TravelManagerScript found in the scene; the click handler relies on it.
        travelManager = FindObjectOfType<TravelManagerScript>();
    }

    private void Start()
    {
    }

    private void Update()
    {
    }

    public void Init(SkipButtonType buttonType)
    {
        type = buttonType;
        // Every Init re-enables the button, whatever its earlier state.
        button.interactable = true;
        switch (type)
        {
            case SkipButtonType.Transport:
                header.text = GameManagersScript.Localization.worldMap_skipButtonHeader;
                gemCountText.gameObject.SetActive(value: true);
                gemIcon.gameObject.SetActive(value: true);
                autostopIcon.gameObject.SetActive(value: false);
                break;
            case SkipButtonType.Autostop:
                header.text = GameManagersScript.Localization.worldMap_skipButtonAutostopHeader;
                gemCountText.gameObject.SetActive(value: false);
                gemIcon.gameObject.SetActive(value: false);
                autostopIcon.gameObject.SetActive(value: true);
                break;
        }
    }

    public void ButtonClickHandler()
    {
        switch (type)
        {
            case SkipButtonType.Transport:
                travelManager.TrySkipTravel();
                break;
            case SkipButtonType.Autostop:
                travelManager.SkipAutostopTimeClick();
                break;
        }
    }

    /// <summary>
    /// The text goes into gemCountText, which only Transport mode keeps visible.
    /// </summary>
    public void UpdateGetCostText(string text)
    {
        gemCountText.text = text;
    }
}
