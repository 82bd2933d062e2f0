using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Game-wide events. Scripts subscribe in Awake or Start and unsubscribe in OnDestroy; the
/// events live for the whole run, across scene loads.
/// </summary>
public static class EventManager
{
    /// <summary>
    /// Error events carry the code, the message, the action of the close button and the actions
    /// of the retry button, run in order. GameManagersScript shows them in the error window.
    /// </summary>
    public static GameEvent<int, string, UnityAction, List<UnityAction>> onNetworkError = new GameEvent<int, string, UnityAction, List<UnityAction>>();
    public static GameEvent<int, string, UnityAction, List<UnityAction>> onError = new GameEvent<int, string, UnityAction, List<UnityAction>>();
    public static GameEvent<int, string, UnityAction, List<UnityAction>> onHttpError = new GameEvent<int, string, UnityAction, List<UnityAction>>();

    public static GameEvent onUserLoad = new GameEvent();
    public static GameEvent onUserArrive = new GameEvent();
    public static GameEvent onUserSkipArrive = new GameEvent();
    public static GameEvent onSettingsUpdate = new GameEvent();
    public static GameEvent onAvatarLoad = new GameEvent();
    public static GameEvent onWinGameSession = new GameEvent();
    public static GameEvent onLoseGameSession = new GameEvent();
    public static GameEvent onLifeValueChange = new GameEvent();
    public static GameEvent onStep = new GameEvent();
    public static GameEvent onNameRevert = new GameEvent();
    public static GameEvent onActivationTips = new GameEvent();

    /// <summary>
    /// Window events carry the window's object; every window raises open in Start and close in
    /// OnDestroy.
    /// </summary>
    public static GameEvent<GameObject> onExitModalOpen = new GameEvent<GameObject>();
    public static GameEvent<GameObject> onExitModalClose = new GameEvent<GameObject>();
    public static GameEvent<GameObject> onModalWindowOpen = new GameEvent<GameObject>();
    public static GameEvent<GameObject> onModalWindowClose = new GameEvent<GameObject>();
}
