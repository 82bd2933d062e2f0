/*
 * Keeps one persistent manager that tracks open modal windows and builds new ones from prefabs.
 * Windows announce themselves through EventManager.onModalWindowOpen and onModalWindowClose. The
 * static handlers subscribed in Awake add or remove them in a shared list, and isModalWindowActive
 * is recomputed after each change so other code can tell whether any modal is up.
 * CreateModalWindow chooses a prefab under Prefabs/UI/Modals in Resources by window type,
 * instantiates it, and feeds it values from an optional parameter dictionary, starting any Init
 * coroutine on the singleton instance. Creating a window does not add it to the list; it is
 * counted only once it raises the open event itself.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ModalWindowsManager : MonoBehaviour
{
    /// <summary>
    /// Set only by the first Awake. CreateModalWindow starts window Init coroutines on it, so it
    /// must exist before the city, store, share or did-you-know windows are created.
    /// </summary>
    public static ModalWindowsManager instance;
    /// <summary>
    /// GetButtonSprite indexes this by the integer value of ButtonColorType, so the array order
    /// must follow the enum order and hold an entry for every value used.
    /// </summary>
    public Sprite[] buttonSprites;
    /// <summary>
    /// CheckWindows recomputes this from modalWindows after every add or remove.
    /// </summary>
    public static bool isModalWindowActive = false;
    /// <summary>
    /// Static, so the list is shared and survives scene loads. Entries are not deduplicated: a
    /// window added twice needs two removals before the flag turns false.
    /// </summary>
    static List<GameObject> modalWindows = new List<GameObject>();

 
    void Awake()
    {
        // Only the first manager keeps itself and subscribes; later copies are destroyed before
        // subscribing, so these handlers are attached once and each open or close event reaches
        // the list once through them.
        if (instance == null)
        {
            instance = this;

            // Не уничтожать при смене сцены
            DontDestroyOnLoad(transform.gameObject);
            // The handlers are static, so they work on the shared list no matter which instance
            // registered them.
            EventManager.onModalWindowOpen.Subscribe(OnModalWindowOpen);
            EventManager.onModalWindowClose.Subscribe(OnModalWindowClose);
        }
        else
        {
            // Удалить новый экземпляр объекта
            Destroy(gameObject);
        }
    }


	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    /// <summary>
    /// Returns the sprite at the enum's integer value; for example a value of 1 returns
    /// buttonSprites[1], and a value past the array end throws IndexOutOfRangeException.
    /// </summary>
    public Sprite GetButtonSprite(ButtonColorType type)
    {
        return buttonSprites[(int)type];
    }

    /// <summary>
    /// An empty list gives false; one or more entries give true.
    /// </summary>
    static void CheckWindows() {
        if (modalWindows.Count > 0) {
            isModalWindowActive = true;
        } else {
            isModalWindowActive = false;
        }
    }

    private static void OnModalWindowOpen(GameObject modalWindow) {
        AddModalWindow(modalWindow);
    }

    private static void OnModalWindowClose(GameObject modalWindow) {
        RemoveModalWindow(modalWindow);
    }

    /// <summary>
    /// Called by the open-event handler and also public, so a window registered both through the
    /// event and directly is counted twice.
    /// </summary>
    public static void AddModalWindow(GameObject newModalWindow) {
        modalWindows.Add(newModalWindow);
        CheckWindows();
    }

    /// <summary>
    /// List.Remove drops only the first matching entry; a window that was never added leaves the
    /// list and the flag unchanged.
    /// </summary>
    public static void RemoveModalWindow(GameObject modalWindow) {
        modalWindows.Remove(modalWindow);
        CheckWindows();
    }

    /// <summary>
    /// Opens the fixed error modal under the object tagged MainUICanvas, with CloseAction wired as
    /// its close action; that tag must exist in the scene.
    /// </summary>
    public void TryError() {
        CreateErrorModal(GameObject.FindGameObjectWithTag("MainUICanvas").transform, CloseAction);
    }

    public void CloseAction() {
        DgLog.Log("close action");
    }

    public void TryAction() {
        DgLog.Log("try action");
    }

    /// <summary>
    /// Uses a fixed message and fixed settings. In the argument order CreateModalWindow also uses
    /// for ErrorModalScript.Init, it passes empty try-button text, no header or close-button text,
    /// a blue close button, a yellow try button, try-button visibility false and close-button
    /// visibility true.
    /// </summary>
    public static void CreateErrorModal(Transform uiCanvasTarget, UnityEngine.Events.UnityAction closeAction = null, UnityEngine.Events.UnityAction tryAgainAction = null) {
        // Loaded on every call; this is the same prefab as the ErrorModal case below.
        GameObject windowPrefab = Resources.Load("Prefabs/UI/Modals/ErrorModalWindow") as GameObject;
        GameObject modalWindow = Instantiate(windowPrefab, uiCanvasTarget);

        modalWindow.GetComponent<ErrorModalScript>().Init("Test action", string.Empty, closeAction, tryAgainAction, null, null, ButtonColorType.Blue, ButtonColorType.Yellow, false, true);
    }

    /// <summary>
    /// Returns the new window, or null for a type that has no case below. The info, error, tired
    /// and exit windows, and the invalid-version type, ignore uiCanvasTarget and always go under
    /// the object tagged ModalCanvas. Only the city, share and did-you-know cases check parameters
    /// for null, so the other cases that read it need a dictionary.
    /// </summary>
    public static GameObject CreateModalWindow(ModalWindowsType windowType, Transform uiCanvasTarget, Dictionary<ModalWindowsParameters, object> parameters = null) {
        GameObject windowPrefab = null;
        GameObject modalWindow = null;                    object val = null;
        UnityEngine.Events.UnityAction closeAction = null;
        UnityEngine.Events.UnityAction tryAction = null;
        string closeButtonText = null;
        string tryButtonText = null;
        string header = null;
        // These defaults apply to the info and error windows when the color keys are missing; the
        // two visibility values stay null when their keys are absent.
        ButtonColorType closeButtonColor = ButtonColorType.Blue;
        ButtonColorType tryButtonColor = ButtonColorType.Yellow;
        bool? tryButtonVisible = null;
        bool? closeButtonVisible = null;

        switch (windowType) {
            case ModalWindowsType.CityInfoModal:
                windowPrefab = Resources.Load("Prefabs/UI/Modals/CityInfoModalWindow") as GameObject;
                modalWindow = Instantiate(windowPrefab, uiCanvasTarget);

                CityInfoModalWindowScript cityModalScript = modalWindow.GetComponent<CityInfoModalWindowScript>();
                // Visit and the current city are the defaults; each is replaced only when its key
                // is present in the dictionary.
                CityInfoModalWindowScript.CityInfoModalType type = CityInfoModalWindowScript.CityInfoModalType.Visit;
                // Read at creation time, so the default is whichever city is current when the
                // window opens.
                City city = ServerInteractionScript.CurrentCity;

                if (parameters != null) {
                    if (parameters.ContainsKey(ModalWindowsParameters.CityInfoModalType)) {
                        type = (CityInfoModalWindowScript.CityInfoModalType)parameters[ModalWindowsParameters.CityInfoModalType];
                    }
                    if (parameters.ContainsKey(ModalWindowsParameters.City)) {
                        city = (City)parameters[ModalWindowsParameters.City];
                    }
                }
                
                // The coroutine is started on the persistent manager, so its lifetime follows the
                // manager rather than the new window.
                instance.StartCoroutine(cityModalScript.Init(type, city));
                break;
            // Falls through, so the invalid-version type builds exactly the same info window as
            // InfoModal.
            case ModalWindowsType.InvalidGameVersion:
            case ModalWindowsType.InfoModal:
                windowPrefab = Resources.Load("Prefabs/UI/Modals/InfoModalWindow") as GameObject;
                modalWindow = Instantiate(windowPrefab, GameObject.FindGameObjectWithTag("ModalCanvas").transform);
                // Each optional key is read with TryGetValue and cast to the type
                // ErrorModalScript.Init takes. A value stored under another type makes the cast
                // throw InvalidCastException.
                if (parameters.TryGetValue(ModalWindowsParameters.CloseAction, out val)) {
                    closeAction = (UnityEngine.Events.UnityAction)val;
                }

                if (parameters.TryGetValue(ModalWindowsParameters.TryAction, out val)) {
                    tryAction = (UnityEngine.Events.UnityAction)val;
                }

                if (parameters.TryGetValue(ModalWindowsParameters.CloseButtonText, out val)) {
                    closeButtonText = (string)val;
                }

                if (parameters.TryGetValue(ModalWindowsParameters.TryButtonText, out val)) {
                    tryButtonText = (string)val;
                }

                if (parameters.TryGetValue(ModalWindowsParameters.Header, out val)) {
                    header = (string)val;
                }

                if (parameters.TryGetValue(ModalWindowsParameters.TryButtonColor, out val)) {
                    tryButtonColor = (ButtonColorType)val;
                }

                if (parameters.TryGetValue(ModalWindowsParameters.CloseButtonColor, out val)) {
                    closeButtonColor = (ButtonColorType)val;
                }

                if (parameters.TryGetValue(ModalWindowsParameters.CloseButtonVisible, out val)) {
                    // The cast to bool? accepts either a stored bool or a stored null.
                    closeButtonVisible = (bool?)val;
                }

                if (parameters.TryGetValue(ModalWindowsParameters.TryButtonVisible, out val)) {
                    tryButtonVisible = (bool?)val;
                }

                // Message is read with the indexer, so it is required and a missing key throws
                // KeyNotFoundException. Convert.ToString turns a stored null into an empty string.
                // The info prefab is driven through the same ErrorModalScript component as the
                // error window.
                modalWindow.GetComponent<ErrorModalScript>().Init(Convert.ToString(parameters[ModalWindowsParameters.Message]), tryButtonText, closeAction, tryAction, header, closeButtonText, closeButtonColor, tryButtonColor, tryButtonVisible, closeButtonVisible);
                break;
            case ModalWindowsType.LoseModal:
                windowPrefab = Resources.Load("Prefabs/UI/Modals/LoseModalWindow") as GameObject;
                modalWindow = Instantiate(windowPrefab, uiCanvasTarget);
                break;
            case ModalWindowsType.WinModal:
                windowPrefab = Resources.Load("Prefabs/UI/Modals/WinModalWindow") as GameObject;
                modalWindow = Instantiate(windowPrefab, uiCanvasTarget);
                break;
            case ModalWindowsType.TransportModal:
                windowPrefab = Resources.Load("Prefabs/UI/Modals/TransportModalWindow") as GameObject;
                modalWindow = Instantiate(windowPrefab, uiCanvasTarget);
                break;
            case ModalWindowsType.TravelModal:
                windowPrefab = Resources.Load("Prefabs/UI/Modals/TravelModalWindow") as GameObject;
                modalWindow = Instantiate(windowPrefab, uiCanvasTarget);
                break;
            // Reads the same keys, with the same defaults, as the info case; only the prefab
            // differs.
            case ModalWindowsType.ErrorModal:
                windowPrefab = Resources.Load("Prefabs/UI/Modals/ErrorModalWindow") as GameObject;
                modalWindow = Instantiate(windowPrefab, GameObject.FindGameObjectWithTag("ModalCanvas").transform);
                if (parameters.TryGetValue(ModalWindowsParameters.CloseAction, out val)) {
                    closeAction = (UnityEngine.Events.UnityAction)val;
                }

                if (parameters.TryGetValue(ModalWindowsParameters.TryAction, out val)) {
                    tryAction = (UnityEngine.Events.UnityAction)val;
                }

                if (parameters.TryGetValue(ModalWindowsParameters.CloseButtonText, out val)) {
                    closeButtonText = (string)val;
                }

                if (parameters.TryGetValue(ModalWindowsParameters.TryButtonText, out val)) {
                    tryButtonText = (string)val;
                }

                if (parameters.TryGetValue(ModalWindowsParameters.Header, out val)) {
                    header = (string)val;
                }

                if (parameters.TryGetValue(ModalWindowsParameters.TryButtonColor, out val)) {
                    tryButtonColor = (ButtonColorType)val;
                }

                if (parameters.TryGetValue(ModalWindowsParameters.CloseButtonColor, out val)) {
                    closeButtonColor = (ButtonColorType)val;
                }

                if (parameters.TryGetValue(ModalWindowsParameters.CloseButtonVisible, out val)) {
                    closeButtonVisible = (bool?)val;
                }

                if (parameters.TryGetValue(ModalWindowsParameters.TryButtonVisible, out val)) {
                    tryButtonVisible = (bool?)val;
                }
                // As in the info case, Message must be present in the dictionary.
                modalWindow.GetComponent<ErrorModalScript>().Init(Convert.ToString(parameters[ModalWindowsParameters.Message]), tryButtonText, closeAction, tryAction, header, closeButtonText, closeButtonColor, tryButtonColor, tryButtonVisible, closeButtonVisible);
                break;
            case ModalWindowsType.TiredModal:
                windowPrefab = Resources.Load("Prefabs/UI/Modals/TiredModalWindow") as GameObject;
                modalWindow = Instantiate(windowPrefab, GameObject.FindGameObjectWithTag("ModalCanvas").transform);
                break;
            case ModalWindowsType.StoreModal:
                windowPrefab = Resources.Load("Prefabs/UI/Modals/StoreModalWindow") as GameObject;
                modalWindow = Instantiate(windowPrefab, uiCanvasTarget); 
                StoreModalWindow storeModalWindow = modalWindow.GetComponent<StoreModalWindow>();
                // Life is the page shown when no Page key is given.
                ResourceType pageType = ResourceType.Life;

                if (parameters.TryGetValue(ModalWindowsParameters.Page, out val)) {
                    pageType = (ResourceType)val;
                }

                // Like the city window, the store's Init coroutine runs on the manager.
                instance.StartCoroutine(storeModalWindow.Init(pageType));
                break;
            case ModalWindowsType.VehicleStoreModal:
                windowPrefab = Resources.Load("Prefabs/UI/Modals/VehicleStoreModalWindow") as GameObject;
                modalWindow = Instantiate(windowPrefab, uiCanvasTarget);
                break;
            case ModalWindowsType.FirstWinBonusModal:
                windowPrefab = Resources.Load("Prefabs/UI/Modals/FirstWinBonusModalWindow") as GameObject;
                modalWindow = Instantiate(windowPrefab, uiCanvasTarget);
                FirstWinBonusModalWindow firstWinBonusWindow = modalWindow.GetComponent<FirstWinBonusModalWindow>();

                // Stays null when the key is absent, and StartInit then receives null.
                UnityEngine.Events.UnityAction callback = null;
                if (parameters.TryGetValue(ModalWindowsParameters.FirstWinBonusCallback, out val)) {
                    callback = (UnityEngine.Events.UnityAction)val;
                }

                firstWinBonusWindow.StartInit(callback);
                break;
            case ModalWindowsType.ExitModal:
                windowPrefab = Resources.Load("Prefabs/UI/Modals/ExitModalWindow") as GameObject;
                modalWindow = Instantiate(windowPrefab, GameObject.FindGameObjectWithTag("ModalCanvas").transform);
                break;
            case ModalWindowsType.DailyModal:
                windowPrefab = Resources.Load("Prefabs/UI/Modals/DailyModalWindow") as GameObject;
                modalWindow = Instantiate(windowPrefab, uiCanvasTarget);
                break;
            case ModalWindowsType.ShareModal:
                windowPrefab = Resources.Load("Prefabs/UI/Modals/ShareModalWindow") as GameObject;
                modalWindow = Instantiate(windowPrefab, uiCanvasTarget);
                ShareModal modal = modalWindow.GetComponent<ShareModal>();
                // TopInLevel is used unless the dictionary supplies ShareModalType.
                ShareModal.ShareModalType shareModalType = ShareModal.ShareModalType.TopInLevel;
                if (parameters != null) {
                    if (parameters.ContainsKey(ModalWindowsParameters.ShareModalType)) {
                        shareModalType = (ShareModal.ShareModalType)parameters[ModalWindowsParameters.ShareModalType];
                    }
                }
                instance.StartCoroutine(modal.Init(shareModalType));
                break;
            case ModalWindowsType.DidYouKnowModalWindow:
                windowPrefab = Resources.Load("Prefabs/UI/Modals/DidYouKnowModalWindow") as GameObject;
                modalWindow = Instantiate(windowPrefab, uiCanvasTarget);

                // A Level value selects the Init overload that takes it; a null dictionary and a
                // missing key both fall back to the parameterless Init.
                if (parameters != null) {
                    if (parameters.ContainsKey(ModalWindowsParameters.Level)) {
                        instance.StartCoroutine(modalWindow.GetComponent<DidYouKnowModal>().Init((Level)parameters[ModalWindowsParameters.Level]));
                    } else {
                        instance.StartCoroutine(modalWindow.GetComponent<DidYouKnowModal>().Init());
                    }

                } else {
                    instance.StartCoroutine(modalWindow.GetComponent<DidYouKnowModal>().Init());
                }
                break;
            case ModalWindowsType.SettingsModal:
                windowPrefab = Resources.Load("Prefabs/UI/Modals/SettingsModalWindow") as GameObject;
                modalWindow = Instantiate(windowPrefab, uiCanvasTarget);
                break;
            case ModalWindowsType.ProfileModal:
                windowPrefab = Resources.Load("Prefabs/UI/Modals/ProfileModalWindow") as GameObject;
                modalWindow = Instantiate(windowPrefab, uiCanvasTarget);
                break;
            case ModalWindowsType.GoogleVoteModal:
                windowPrefab = Resources.Load("Prefabs/UI/Modals/GoogleVoteModalWindow") as GameObject;
                modalWindow = Instantiate(windowPrefab, uiCanvasTarget);
                break;
            // Unlisted types create nothing and the method returns null.
            default:
                modalWindow = null;
                break;
        }
        return modalWindow;
    }
}
