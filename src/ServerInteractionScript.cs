/*
 * Talks to the game's REST server from Unity coroutines and keeps the parsed results in static
 * state for the rest of the game. Each request coroutine builds a URL, most of them carrying the
 * session token, and sends it through SendServerRequest, which stores the raw body in one shared
 * buffer. Callers then yield on the request and call DeserializeServerResponse with the matching
 * response type. That call fills static properties, or raises an HTTP error event and throws.
 * Authorization must be sent and parsed first, because it sets the token. Move checks, delayed
 * user refreshes and tutorial steps chain further coroutines on the single persistent instance.
 */
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using selrorex;
using UnityEngine.UI;
using GameAnalytics;

/// <summary>
/// A singleton MonoBehaviour whose members are almost all static. The one instance kept by Awake
/// exists so that static code can start and stop coroutines on it. Every static coroutine that
/// calls instance.StartCoroutine therefore needs Awake to have run in a loaded scene first.
/// </summary>
public class ServerInteractionScript : MonoBehaviour
{
    /// <summary>
    /// Inputs for the parameterless instance wrappers below. targetCity feeds MoveTo, SetFirstCity
    /// and GetVTime; targetItemName feeds BuyItem; targetlevel feeds StartGS.
    /// </summary>
    public string targetCity;
    public string targetItemName;
    public string targetlevel;


    /// <summary>
    /// Base URL for the game API, read from the environment variable when it is set and from the
    /// built-in fallback otherwise. API_VERSION follows it as the first path segment of every game
    /// endpoint.
    /// </summary>
    private static string SERVER_ADDRESS = Environment.GetEnvironmentVariable("GAME_SERVER") ?? "https://game-server.example";
    /// <summary>
    /// Base URL used only by SendReview. It is read from the same environment variable as
    /// SERVER_ADDRESS when that variable is set.
    /// </summary>
    private static string REVIEW_ADDRESS = Environment.GetEnvironmentVariable("GAME_SERVER") ?? "https://cms.game-server.example";
    private const string API_VERSION= "v1";
    /// <summary>
    /// Sent as the secret form field by Authorization and RegisterUser, together with uid.
    /// </summary>
    private const string APP_HASH = "YOUR_APP_SECRET";
    /// <summary>
    /// When true, SendServerRequest returns without sending anything and DeserializeServerResponse
    /// returns without parsing, so the static state keeps whatever it held before.
    /// </summary>
    protected static bool testMode = false;
    public static bool isNetworkConnection = false;
    
    /// <summary>
    /// Raw device identifier from SystemInfo. Only its SHA-256 hash, uid, is sent to the server.
    /// </summary>
    private static string deviceId;
    /// <summary>
    /// The single surviving instance. All static coroutine chaining runs on it, so it has to exist
    /// before any of those methods are called.
    /// </summary>
    public static ServerInteractionScript instance;
    /// <summary>
    /// Session token taken from the Auth response and interpolated into most request URLs. Before
    /// an Auth response has been parsed it is null, and those URLs then carry an empty token value.
    /// </summary>
    protected static string token;
    /// <summary>
    /// True when the last UserState response showed the user in no city, game or move. Other
    /// UserState results and ChooseFirstUserCity clear it.
    /// </summary>
    private static bool setFirstSity = false;
    public static bool SetFirstSity { get { return setFirstSity; } }
    /// <summary>
    /// Body of the most recent response that arrived without a network error. Every such request
    /// overwrites it, and DeserializeServerResponse reads only this string, so each response must
    /// be parsed before another request completes.
    /// </summary>
    private static string serverResponceBufferString;

    /// <summary>
    /// Last successful Auth response; its token is copied into token.
    /// </summary>
    public static AuthorizationResponce AuthResponce { get; set; }
    public static User CurrentUser { get; set; }
    public static UserTop[] CurrentUserTop { get; set; }
    public static GameSession CurrentGameSession { get; set; }
    /// <summary>
    /// City the user is in, set from user responses, the first-city reply and arrival checks.
    /// LoadLevels reads its abbreviation, so it must be set before levels are loaded.
    /// </summary>
    public static City CurrentCity { get; set; }
    public static City FullInfoCity { get; set; }
    /// <summary>
    /// Level being played. A resumed session in the UserState response sets it, and LoadRating and
    /// the parameterless StartGameSession read it.
    /// </summary>
    public static Level CurrentLevel { get; set; }
    /// <summary>
    /// The current move. Its EndTime drives the arrival-check timer in SetLateCheckUserMove.
    /// </summary>
    public static UserMove CurrentUserMove { get; set; }
    public static Country[] Countries { get; set; }
    public static City[] AllCities { get; set; }
    public static City[] NewCities { get; set; }
    public static Level[] Levels { get; set; }
    public static StoreItem[] StoreItems { get; set; }
    public static Vehicle[] StoreVehicles { get; set; }
    public static BonusItem[] DailyItems { get; set; }
    public static BonusItem[] FirstBonusItems { get; set; }
    public static BonusItem[] VideoItems { get; set; }
    public static BonusItem[] ShareItems { get; set; }
    /// <summary>
    /// Single bonus items built from the claim responses (DailyItem, FirstWinBonusItem, VideoBonus,
    /// ShareBonus). The arrays above hold the offered items instead.
    /// </summary>
    public static BonusItem dailyItem;    
    public static BonusItem firstBonusItem;
    public static BonusItem videoItem;
    public static BonusItem shareItem;
    /// <summary>
    /// Set from the Car response. It becomes true when a car-type vehicle has a set expiry that
    /// still lies ahead on the device clock, and false when no car or no expiry is found.
    /// </summary>
    public static bool HasCar { get; set; }
    /// <summary>
    /// Filled by the Vehicle response and searched by FindVehicle; null until that response has
    /// been parsed.
    /// </summary>
    public static Vehicle[] vehicles { get; set; }
    /// <summary>
    /// Device UTC minus server time, set by the Time response. Subtracting it from DateTime.UtcNow
    /// gives the server clock, and adding it to a server timestamp gives device time. Example:
    /// device 12:00:10 and server 12:00:00 give 10 s, so a server end time of 12:05:00 is reached
    /// at device 12:05:10.
    /// </summary>
    public static TimeSpan TimeOffcet { get; set; }
    static DateTime ServerTime { get; set; }
    public static Vehicle Car { get; set; }
    public static Purchase LastPurchase { get; set; }
    /// <summary>
    /// The delayed GetUser started by SetLateUserUpdate, kept so that the next call can stop it.
    /// Through that path at most one is pending.
    /// </summary>
    public static IEnumerator setLateUserUpdate;
    static bool isUserUpdateTimer = false;

    
    private static GameObject loadingShadow;
    /// <summary>
    /// Reset to false at the start of each sent request and set to true on a network error. While
    /// it is true, DeserializeServerResponse and GetVersion skip parsing.
    /// </summary>
    public static bool IsError { get; set; }

    public static BonusGift.Icon LastPurchaseIcon;
    public static int LastPurchaseCount;
    public static bool IsPurchaseValid;

    /// <summary>
    /// SHA-256 hash of deviceId, computed in Awake and sent as the uid field when authorizing and
    /// registering.
    /// </summary>
    public static string uid = "YOUR_DEVICE_UID";
    /// <summary>
    /// Pending delayed move checks started by SetLateCheckUserMove. StopSetCheckCoroutines stops
    /// and clears them, so each new check replaces any older one.
    /// </summary>
    public static List<IEnumerator> setCheckCoroutines = new List<IEnumerator>();
    
    /// <summary>
    /// Set by GetVersion, which compares the server's version string with Application.version. It
    /// stays true until such a response has been parsed.
    /// </summary>
    public static bool isActualGameVersion = true;
    public static string actualGameVersion { get; protected internal set; }
    /// <summary>
    /// GetUser and the GameSession response set it to false, and GetUser sets it to true once the
    /// user has been parsed. GetUser's final WaitUntil waits on it.
    /// </summary>
    public static bool isUserUpdated = false; 
    /// <summary>
    /// Rate of the current user in the last loaded top list. It stays -1 until LoadRating finds the
    /// user by name.
    /// </summary>
    public static int LastRatingPosition = -1;

    //=========================
    #region Monobehaviour Functions

    protected virtual void Awake()
    {
        // Only the first instance survives. Later copies, such as one in a scene that is loaded
        // again, destroy their own GameObject, so the static state and coroutines stay on one
        // object.
        if (!instance)
        {
            instance = this;
            // The object is kept across scene loads, so coroutines started on it keep running
            // while scenes change.
            DontDestroyOnLoad(transform.gameObject);
            //https://docs.unity3d.com/ScriptReference/SystemInfo-deviceUniqueIdentifier.html
            deviceId = SystemInfo.deviceUniqueIdentifier;
            // The uid sent to the server is the SHA-256 hash of the device id, not the id itself.
            uid = HashUtils.GetSha256Hash(deviceId); 
            HashUtils.VerifySha256Hash(deviceId, uid);
            DgLog.Log($"<color=blue>[Server]</color> deviceId: {deviceId}",this.gameObject);
            DgLog.Log($"<color=blue>[Server]</color> uid: {uid}");
        }
        else
        {
            Destroy(gameObject);
        }
    }
    /// <summary>
    /// Parameterless instance wrappers, each starting the matching static coroutine on the
    /// singleton. They only send the request and none of them parses the reply, so a matching
    /// DeserializeServerResponse call is needed before the result reaches the static state.
    /// </summary>
    public void Auth()
    {
        instance.StartCoroutine(Authorization());
    }
    public void CheckMv()
    {
        instance.StartCoroutine(CheckUserMove());
    }
    public void MoveTo()
    {
        // The vehicle name is fixed to car here; the destination comes from targetCity.
        instance.StartCoroutine(StartMove(targetCity, "car"));
    }
    public void GetLv()
    {
        instance.StartCoroutine(LoadLevels());
    }
    public void GetCC()
    {
        instance.StartCoroutine(LoadCountriesAndCities());
    }
    public void StartGS()
    {
        instance.StartCoroutine(StartGameSession(targetlevel));
    }
    public void SaveGS()
    {
        // Steps is incremented on the current session before it is sent, so CurrentGameSession
        // must be set. Example: Steps 4 becomes 5, and 5 is sent with the fixed sample data
        // string.
        instance.StartCoroutine(SaveGame(++CurrentGameSession.Steps, "some;data;to;save;"));
    }
    public void WinGS()
    {
        // This wrapper and the daily, bonus and store wrappers only open a modal under the object
        // tagged MainUICanvas. They send no request themselves.
        ModalWindowsManager.CreateModalWindow(ModalWindowsType.WinModal, GameObject.FindGameObjectWithTag("MainUICanvas").transform, null);
    }
    public void LoseGS()
    {    
        ModalWindowsManager.CreateModalWindow(ModalWindowsType.LoseModal, GameObject.FindGameObjectWithTag("MainUICanvas").transform, null);
    }
    public void SetFirstCity()
    {
        instance.StartCoroutine(FirstCity(targetCity));
    }
    public void GetVl()
    {
        instance.StartCoroutine(GetVehicle());
    }
    public void GetDl()
    {
        ModalWindowsManager.CreateModalWindow(ModalWindowsType.DailyModal, GameObject.FindGameObjectWithTag("MainUICanvas").transform, null);
    }
    public void ConfirmDl()
    {
        instance.StartCoroutine(ConfirmDaily());
    }
    public void GetBn()
    {
        ModalWindowsManager.CreateModalWindow(ModalWindowsType.FirstWinBonusModal, GameObject.FindGameObjectWithTag("MainUICanvas").transform, null);
    }
    public void Confirmbn()
    {
        instance.StartCoroutine(ConfirmFirstWinBonus());
    }
    public void ContinueGS()
    {
        instance.StartCoroutine(ContinueGameSession());
    }
    public void PayWin()
    {
        instance.StartCoroutine(PayWinGameSession());
    }
    public void PayLose()
    {
        instance.StartCoroutine(PayLoseGameSession());
    }
    public void GetStore()
    {
        ModalWindowsManager.CreateModalWindow(ModalWindowsType.StoreModal, GameObject.FindGameObjectWithTag("MainUICanvas").transform, null);
    }
    public void GetStoreV()
    {
        instance.StartCoroutine(GetStoreVehicles());
    }
    public void BuyItem()
    {
        instance.StartCoroutine(BuyStoreItem(targetItemName));
    }
    public void GetVTime()
    {
        instance.StartCoroutine(GetVehicleTimeInMove(targetCity));
    }
    #endregion

    //==========================
    #region Static Public Funcions
    public static void GetStoreModal(ResourceType page)
    {
        // The requested page goes to the store modal under the Page key of its parameter
        // dictionary.
        Dictionary<ModalWindowsParameters, object> parameters = new Dictionary<ModalWindowsParameters, object>();
        parameters.Add(ModalWindowsParameters.Page, page);
        ModalWindowsManager.CreateModalWindow(ModalWindowsType.StoreModal, GameObject.FindGameObjectWithTag("MainUICanvas").transform, parameters);
    }

    /// <summary>
    /// Linear search through vehicles for an exact name match, returning the first one found.
    /// vehicles must already have been filled by a Vehicle response; a name with no match is logged
    /// and returns null.
    /// </summary>
    public static Vehicle FindVehicle(string name)
    {
        for (int i = 0; i < vehicles.Length; i++)
        {
            if (name == vehicles[i].Name)
            {
                return vehicles[i];
            }
        }

        DgLog.Log("<color=blue>[Server]</color> Vehicle not found");
        return null;
    }

    /// <summary>
    /// Maps the request type to a UnityWebRequest factory. Post sends data as a form, Get and
    /// Delete send no body, and Put always sends the literal text null as its body. Every Put
    /// caller here passes its values in the query string instead. An unrecognized type returns an
    /// empty request with no URL.
    /// </summary>
    public static UnityWebRequest ServerRequest(ServerRequestType type, string url, WWWForm data = null)
    {
        UnityWebRequest uwr = new UnityWebRequest();
        switch (type)
        {
            case ServerRequestType.Post:
                uwr = UnityWebRequest.Post(url, data);
                break;
            case ServerRequestType.Get:
                uwr = UnityWebRequest.Get(url);
                break;
            case ServerRequestType.Put:
                uwr = UnityWebRequest.Put(url, "null");
                break;
            case ServerRequestType.Delete:
                uwr = UnityWebRequest.Delete(url);
                break;
            default:
                break;
        }

        return uwr;
    }

    /// <summary>
    /// Sends one request and stores its body. closeAction and tryAction go to the network-error
    /// event, with tryAction placed in a one-element list even when it is null. Only transport
    /// failures count as errors here: a response with an HTTP error status still has its body
    /// buffered, and DeserializeServerResponse finds the error in that body's message field.
    /// </summary>
    public static IEnumerator SendServerRequest(UnityWebRequest uwr, UnityAction closeAction = null, UnityAction tryAction = null)
    {
        if (testMode)
        {
            yield break;
        }

        // Cleared before sending, so IsError describes the latest sent request.
        IsError = false;

        using (uwr)
        {
            // The token is masked in the logged URL; with no token the URL is logged unchanged.
            string loggedUrl = string.IsNullOrEmpty(token) ? uwr.url : uwr.url.Replace(token, "***");
            DgLog.Log($"<color=blue>[Server]</color> Request ({uwr.method}): {loggedUrl}");
            // Suspends the caller until the response or a failure arrives.
            yield return uwr.SendWebRequest();

            // After a network failure the buffer still holds the previous response. IsError is
            // what tells the parsers to skip it.
            if (uwr.isNetworkError)
            {
                IsError = true;

                List<UnityAction> actions = new List<UnityAction>();
                actions.Add(tryAction);

                // Raises the network error with the response code and the localized no-connection
                // text. Listeners receive closeAction and the retry list.
                EventManager.onNetworkError.Call((int)uwr.responseCode, GameManagersScript.Localization.info_NoNetworkConnection, closeAction, actions);
                DgLog.Log($"<color=blue>[Server]</color> Server does not respond : {uwr.error}");
            }
            else
            {
                // Overwrites the shared buffer that DeserializeServerResponse reads.
                serverResponceBufferString = uwr.downloadHandler.text;
                DgLog.Log($"<color=blue>[Server]</color> Response: {uwr.downloadHandler.text}");

                uwr.Dispose();
            }
        }
    }

    /// <summary>
    /// Posts the app secret and uid. The reply must then be parsed as ServerResponceType.Auth,
    /// which stores the token that later requests need.
    /// </summary>
    public static IEnumerator Authorization()
    {
        WWWForm data = new WWWForm();
        data.AddField("secret", APP_HASH);
        data.AddField("uid", uid);
        string url = $"{SERVER_ADDRESS}/{API_VERSION}/auth";
        UnityWebRequest uwr = ServerRequest(ServerRequestType.Post, url, data);
        yield return SendServerRequest(uwr);
    }
    
    /// <summary>
    /// Sends DELETE to the auth endpoint; the URL carries no token.
    /// </summary>
    public static IEnumerator StopGlodalSession()
    {
        string url = $"{SERVER_ADDRESS}/{API_VERSION}/auth";
        UnityWebRequest uwr = ServerRequest(ServerRequestType.Delete, url);
        yield return SendServerRequest(uwr);
    }

    /// <summary>
    /// Builds a PUT whose only values are query parameters. A null or empty argument leaves its
    /// parameter out, so a call with no arguments sends only the token.
    /// </summary>
    public static IEnumerator UpdateUser(string name = null, string facebookId = null, string avatarImageUrl = null)
    {
        string url = $"{SERVER_ADDRESS}/{API_VERSION}/user/?token={token}";
        if (!string.IsNullOrEmpty(name))
        {
            // The name and the image URL are URL-escaped. The facebookId is appended as given.
            url += $"&name={WWW.EscapeURL(name)}";
        }
        if (!string.IsNullOrEmpty(avatarImageUrl))
        {
            url += $"&image={WWW.EscapeURL(avatarImageUrl)}";
        }
        if (!string.IsNullOrEmpty(facebookId))
        {
            url += $"&facebookId={facebookId}";
        }
        
        UnityWebRequest uwr = ServerRequest(ServerRequestType.Put, url);
        yield return SendServerRequest(uwr);
    } 

    /// <summary>
    /// Posts the image bytes as a multipart form with the token as a field, then parses the reply
    /// itself. A null array sends nothing. On success the UserAvatarUpdate case starts GetUser to
    /// refresh the user.
    /// </summary>
    public static IEnumerator UploadAvatar(byte[] fileData)
    {
        if (fileData != null)
        {
            WWWForm data = new WWWForm();
            data.AddField("token", token);
            data.AddBinaryData("avatar", fileData);
            string url = $"{SERVER_ADDRESS}/{API_VERSION}/user/avatar";
            UnityWebRequest uwr = ServerRequest(ServerRequestType.Post, url, data);
            yield return SendServerRequest(uwr);

            List<UnityAction> actions = new List<UnityAction>();
            // The retry runs the whole upload again with the same bytes.
            actions.Add(() => { instance.StartCoroutine(UploadAvatar(fileData)); });
            try
            {
                DeserializeServerResponse(ServerResponceType.UserAvatarUpdate, GameManagersScript.ExitGame, actions);
            }
            catch (ServerInteractionException e)
            {
                DgLog.Log($"[Loading Process] Error in UploadAvatar: {e.Message}");   
                DgLog.Log(e.Message);   
            }
            catch (Exception e)
            {
                DgLog.Log($"[Loading Process] Error in UploadAvatar: {e.Message}");
                EventManager.onError.Call(0, e.Message, GameManagersScript.ExitGame, actions);
            }
        }
    }

    /// <summary>
    /// Registers a new user with a form post. The name is cut to its first 22 characters: a
    /// 30-character name sends only characters 0 to 21. The image field is added only when a URL is
    /// given, while refer is always sent. name must not be null.
    /// </summary>
    public static IEnumerator RegisterUser(string name, string refer, string avatarImageUrl = null)
    {
        WWWForm data = new WWWForm();
        data.AddField("secret", APP_HASH);
        data.AddField("uid", uid);
        data.AddField("name", name.Length > 22 ? name.Substring(0, 22) : name);
        if (!string.IsNullOrEmpty(avatarImageUrl))
        {
            data.AddField("image", avatarImageUrl);
        }
        data.AddField("refer",refer);
        string url = $"{SERVER_ADDRESS}/{API_VERSION}/user";
        UnityWebRequest uwr = ServerRequest(ServerRequestType.Post, url, data);
        yield return SendServerRequest(uwr);

    }

    /// <summary>
    /// Starts a move to cityName with the given vehicle. The empty form makes this a POST with no
    /// fields. The UserMove response type stores the move and schedules its arrival check.
    /// </summary>
    public static IEnumerator StartMove(string cityName, string vehicle)
    {
        string url = $"{SERVER_ADDRESS}/{API_VERSION}/move/start/{cityName}/{vehicle}?token={token}";
        UnityWebRequest uwr = ServerRequest(ServerRequestType.Post, url, new WWWForm());
        yield return SendServerRequest(uwr);
    }

    /// <summary>
    /// Fetches the user's full state; closeAction and tryAction reach the network-error event.
    /// GetUser parses the reply as User, and the UserState type parses the same shape.
    /// </summary>
    public static IEnumerator GetUserState(UnityAction closeAction = null, UnityAction tryAction = null)
    {
        string url = $"{SERVER_ADDRESS}/{API_VERSION}/user?token={token}";
        UnityWebRequest uwr = ServerRequest(ServerRequestType.Get, url);
        yield return SendServerRequest(uwr, closeAction, tryAction);
    }

    /// <summary>
    /// The Time response type turns this reply into ServerTime and TimeOffcet, which move timers
    /// and energy notifications rely on.
    /// </summary>
    public static IEnumerator GetTime()
    {
        string url = $"{SERVER_ADDRESS}/{API_VERSION}/time?token={token}";
        UnityWebRequest uwr = ServerRequest(ServerRequestType.Get, url);
        yield return SendServerRequest(uwr);
    }
    
    /// <summary>
    /// Fetches the current version and parses it directly with Json.NET, not through
    /// DeserializeServerResponse. The value is read from data[0].item.version.
    /// </summary>
    public static IEnumerator GetVersion()
    {
        string url = $"{SERVER_ADDRESS}/{API_VERSION}/version";
        UnityWebRequest uwr = ServerRequest(ServerRequestType.Get, url);
        yield return SendServerRequest(uwr);

        // A failed request leaves another endpoint's body in the buffer, so the version stays as
        // it was.
        if (IsError)
        {
            yield break;
        }

        // Throws when the body is not JSON or lacks data, an item or a version; nothing in this
        // method catches that.
        var jResult = JObject.Parse(serverResponceBufferString);
        var data = jResult.Value<JArray>("data");
        var item = data[0].Value<JObject>("item");
        actualGameVersion = item.Value<string>("version");
        // The comparison is exact string equality, so 1.2 and 1.2.0 count as different versions.
        isActualGameVersion = actualGameVersion == Application.version;
    }
    /// <summary>
    /// Refreshes the user and shows the resource changes. The old energy and coin values are copied
    /// before parsing and compared with the new ones. On any refresh after the first, a non-zero
    /// change shows a popup at the matching upper-panel counter, and a gain also shows a bonus
    /// gift. The coroutine ends only when isUserUpdated is true.
    /// </summary>
    public static IEnumerator GetUser()
    {     
        isUserUpdated = false;   
        
        // tryAction is TryGetUser, so a retry after a network error starts this whole method
        // again.
        yield return GetUserState(null, TryGetUser);

        List<UnityAction> actions = new List<UnityAction>();
        actions.Add(TryGetUser);

        try
        {
            // On the first load there are no old values to compare, so no popups or notifications
            // are produced.
            bool firstUpdate = CurrentUser == null;


            if (CurrentUser != null)
            {
                GameManagersScript.oldEnergy = CurrentUser.Energy;
                GameManagersScript.oldSoftCoin = CurrentUser.SoftCoin;
                GameManagersScript.oldHardCoin = CurrentUser.HardCoin;
            }


            // The panel is found by name. When it is absent the values still update, but the
            // popups are skipped.
            GameObject upperPanel = GameObject.Find("UpperPanel");
            bool isUpperPanelExist = upperPanel != null;
            Transform lifeTransform = null;
            Transform puzzleCoinTransform = null;
            Transform hardCoinTransform = null;

            if (upperPanel != null)
            {
                var upc = upperPanel.GetComponent<UpperPanelUIController>();                
                lifeTransform = upc.lifeText.transform;
                puzzleCoinTransform =upc.puzzleCoinText.transform;
                hardCoinTransform = upc.hardCoinText.transform;
            }
            
            
            
            // When the body carries a message this raises onHttpError and throws
            // ServerInteractionException. The popup code below then does not run and isUserUpdated
            // stays false.
            DeserializeServerResponse(ServerResponceType.User, GameManagersScript.ExitGame, actions);
                       

            int newEnergy = CurrentUser.Energy;
            int newSoftCoin = CurrentUser.SoftCoin;
            int newHardCoin = CurrentUser.HardCoin;
            
            // Deltas run from old to new values: 120 old soft coins and 150 new give +30, shown as
            // +30 and also as a gift.
            int deltaEnergy = newEnergy - GameManagersScript.oldEnergy;
            int deltaSoftCoin = newSoftCoin - GameManagersScript.oldSoftCoin;
            int deltaHardCoin = newHardCoin - GameManagersScript.oldHardCoin;

            Vector3 pos = Vector3.zero;

            if (!firstUpdate)
            {
                if (deltaEnergy != 0)
                {
                    // Energy has just fallen to zero, so two notifications are scheduled relative
                    // to the minute of the server clock. Example: a server time at minute 25 gives
                    // delays of 60 - 25 = 35 and 180 - 25 = 155 minutes.
                    if (deltaEnergy < 0 && newEnergy == 0)
                    {
                        UNotifications.Send(UNotifications.EnergyRestored,
                            new TimeSpan(0, 60 - (DateTime.UtcNow - TimeOffcet).Minute, 0),
                            GameManagersScript.Localization.energyRestoredTitle,
                            GameManagersScript.Localization.energyRestored, 0);
                        UNotifications.Send(UNotifications.FullEnergyRestored,
                            new TimeSpan(0, 180 - (DateTime.UtcNow - TimeOffcet).Minute, 0),
                            GameManagersScript.Localization.energyRestoredTitle,
                            GameManagersScript.Localization.energyRestored, 0);
                    }
                    else if (deltaEnergy > 0 && newEnergy>0)
                    {
                       UNotifications.Cancel(newEnergy);
                    }

                    if (isUpperPanelExist)
                    {
                        bool isPositive = deltaEnergy > 0;
                        // A loss is shown without a plus sign, because the number already carries
                        // its minus, for example -1.
                        PopupController.Show(pos, lifeTransform, (isPositive ? "+" : string.Empty) + deltaEnergy, isPositive, true);
                        if (isPositive)
                        {
                            BonusGiftManager.Show(BonusGift.Icon.Energy, "+" + deltaEnergy);
                        }
                    }                  
                }
                if (isUpperPanelExist&&deltaSoftCoin != 0)
                {
                    bool isPositive = deltaSoftCoin > 0;
                    PopupController.Show(pos, puzzleCoinTransform, (isPositive ? "+" : string.Empty) + deltaSoftCoin, isPositive, true);
                    if (isPositive)
                    {
                        BonusGiftManager.Show(BonusGift.Icon.SoftCoin, "+" + deltaSoftCoin);
                    }
                }
                if (isUpperPanelExist&&deltaHardCoin != 0)
                {
                    bool isPositive = deltaHardCoin > 0;
                    PopupController.Show(pos, hardCoinTransform, (isPositive ? "+" : string.Empty) + deltaHardCoin, isPositive, true);
                    if (isPositive)
                    {
                        BonusGiftManager.Show(BonusGift.Icon.HardCoin, "+" + deltaHardCoin);
                    }
                }
            }

            // Reached only when parsing succeeded, which releases the WaitUntil below.
            isUserUpdated=true;
        }
        catch (ServerInteractionException e)
        {
            DgLog.Log($"[Loading Process] Error in GetUser: {e.Message}");   
            DgLog.Log(e.Message);   
        }
        // Callers yielding on GetUser resume only once isUserUpdated is true. After a failed parse
        // that needs another successful run, such as a retry.
        yield return new WaitUntil(() => isUserUpdated);
    }


    /// <summary>
    /// Skips the running move. The SkipMove response type refreshes the user, clears the pending
    /// move checks and raises onUserSkipArrive.
    /// </summary>
    public static IEnumerator SkipTravel()
    {
        string url = $"{SERVER_ADDRESS}/{API_VERSION}/move/skip?token={token}";
        UnityWebRequest uwr = ServerRequest(ServerRequestType.Post, url, new WWWForm());
        yield return SendServerRequest(uwr);
    }

    /// <summary>
    /// The SkipAutostop response type stores the updated move, stops the old checks and schedules a
    /// new one for the new end time.
    /// </summary>
    public static IEnumerator SkipAutostopTime()
    {
        string url = $"{SERVER_ADDRESS}/{API_VERSION}/move/autostop/skip?token={token}";
        UnityWebRequest uwr = ServerRequest(ServerRequestType.Put, url);
        yield return SendServerRequest(uwr);
    }

    /// <summary>
    /// Marks the tutorial finished on the server, then reports the tutorial to analytics once the
    /// request has returned.
    /// </summary>
    public static IEnumerator FinishTutorial()
    {
        string url = $"{SERVER_ADDRESS}/{API_VERSION}/user/tutorial?token={token}";
        UnityWebRequest uwr = ServerRequest(ServerRequestType.Put, url);
        yield return SendServerRequest(uwr);
        AnalyticsV2.Tutorial();
    }

    /// <summary>
    /// Advances the tutorial by one step on the server; SaveTutorialProgress parses the reply as
    /// User.
    /// </summary>
    public static IEnumerator TutorialStep()
    {
        string url = $"{SERVER_ADDRESS}/{API_VERSION}/user/tutorial/step?token={token}";
        UnityWebRequest uwr = ServerRequest(ServerRequestType.Put, url);
        yield return SendServerRequest(uwr);
    }

    /// <summary>
    /// Each bonus kind has a GET for the offered items and a POST that claims them, both on the
    /// same path. The matching response types fill the item arrays or the single claimed item, and
    /// the claims also refresh the user.
    /// </summary>
    public static IEnumerator GetDaily()
    {
        string url = $"{SERVER_ADDRESS}/{API_VERSION}/bonus/daily?token={token}";
        UnityWebRequest uwr = ServerRequest(ServerRequestType.Get, url);
        yield return SendServerRequest(uwr);
    }

    public static IEnumerator ConfirmDaily()
    {
        string url = $"{SERVER_ADDRESS}/{API_VERSION}/bonus/daily?token={token}";
        UnityWebRequest uwr = ServerRequest(ServerRequestType.Post, url, new WWWForm());
        yield return SendServerRequest(uwr);
    }

    public static IEnumerator GetFirstWinBonus()
    {
        string url = $"{SERVER_ADDRESS}/{API_VERSION}/bonus/quest?token={token}";
        UnityWebRequest uwr = ServerRequest(ServerRequestType.Get, url);
        yield return SendServerRequest(uwr);
    }
    
    public static IEnumerator ConfirmFirstWinBonus()
    {
        string url = $"{SERVER_ADDRESS}/{API_VERSION}/bonus/quest?token={token}";
        UnityWebRequest uwr = ServerRequest(ServerRequestType.Post, url, new WWWForm());
        yield return SendServerRequest(uwr);
    }
    public static IEnumerator GetVideoBonus()
    {
        string url = $"{SERVER_ADDRESS}/{API_VERSION}/bonus/video?token={token}";
        UnityWebRequest uwr = ServerRequest(ServerRequestType.Get, url);
        yield return SendServerRequest(uwr);
    }
    
    public static IEnumerator ConfirmVideoBonus()
    {
        string url = $"{SERVER_ADDRESS}/{API_VERSION}/bonus/video?token={token}";
        UnityWebRequest uwr = ServerRequest(ServerRequestType.Post, url, new WWWForm());
        yield return SendServerRequest(uwr);
    }
    public static IEnumerator GetShareBonus()
    {
        string url = $"{SERVER_ADDRESS}/{API_VERSION}/bonus/share?token={token}";
        UnityWebRequest uwr = ServerRequest(ServerRequestType.Get, url);
        yield return SendServerRequest(uwr);
    }
    
    public static IEnumerator ConfirmShareBonus()
    {
        string url = $"{SERVER_ADDRESS}/{API_VERSION}/bonus/share?token={token}";
        UnityWebRequest uwr = ServerRequest(ServerRequestType.Post, url, new WWWForm());
        yield return SendServerRequest(uwr);
    }

    /// <summary>
    /// Asks the server whether the move has finished and parses the result itself. An arrived move
    /// sets CurrentCity and refreshes the user. Otherwise another check is scheduled for the move's
    /// end time, forming a polling loop with SetLateCheckUserMove and LateCheckUserMoves.
    /// </summary>
    public static IEnumerator CheckUserMove()
    {
        string url = $"{SERVER_ADDRESS}/{API_VERSION}/move/check?token={token}";
        UnityWebRequest uwr = ServerRequest(ServerRequestType.Put, url);
        yield return SendServerRequest(uwr);

        List<UnityAction> actions = new List<UnityAction>();
        // The retry starts a fresh check; the second action only logs.
        actions.Add(TryCheckUserMove);
        actions.Add(() => { DgLog.Log($"<color=blue>[Server]</color> 409 in UserCheck"); });
        try
        {
            DeserializeServerResponse(ServerResponceType.UserMoveCheck, GameManagersScript.ExitGame, actions);
        }
        catch (ServerInteractionException e)
        {
            DgLog.Log($"<color=blue>[Server]</color> Error in ServerInteraction.CheckUserMove: {e.Message}");
        }
        catch (Exception e)
        {
            DgLog.Log($"[Loading Process] ServerInteraction.CheckUserMove: {e.Message}");
            EventManager.onError.Call(0, e.Message, GameManagersScript.ExitGame, actions);
        }
    }

    /// <summary>
    /// Puts the user into the city with this abbreviation. It is used both for the player's first
    /// city and for the tutorial city.
    /// </summary>
    public static IEnumerator FirstCity(string cityAbbr)
    {
        string url = $"{SERVER_ADDRESS}/{API_VERSION}/user/{cityAbbr}?token={token}";
        UnityWebRequest uwr = ServerRequest(ServerRequestType.Put, url);
        yield return SendServerRequest(uwr);
    }

    /// <summary>
    /// Countries with their cities; the Country response type fills Countries.
    /// </summary>
    public static IEnumerator LoadCountriesAndCities()
    {
        string url = $"{SERVER_ADDRESS}/{API_VERSION}/country/city?token={token}";
        UnityWebRequest uwr = ServerRequest(ServerRequestType.Get, url);
        yield return SendServerRequest(uwr);
    }

    public static IEnumerator LoadCities()
    {
        string url = $"{SERVER_ADDRESS}/{API_VERSION}/city?token={token}";
        UnityWebRequest uwr = ServerRequest(ServerRequestType.Get, url);
        yield return SendServerRequest(uwr);
    }
    
    /// <summary>
    /// Parsed as NewCity into NewCities.
    /// </summary>
    public static IEnumerator GetNewOpenCities()
    {
        string url = $"{SERVER_ADDRESS}/{API_VERSION}/user/new-cities?token={token}";
        UnityWebRequest uwr = ServerRequest(ServerRequestType.Get, url);
        yield return SendServerRequest(uwr);
    }

    /// <summary>
    /// Schedules one GetUser after the given delay and stops any delay scheduled earlier through
    /// this method, so only the latest stays pending. Yielding on it waits for both the delay and
    /// the refresh.
    /// </summary>
    public static IEnumerator SetLateUserUpdate(TimeSpan time)
    {
        DgLog.Log("Cancel SetLateUserUpdate "+DateTime.UtcNow.AddSeconds(time.TotalSeconds));

        if (setLateUserUpdate!=null)
        {
            instance.StopCoroutine(setLateUserUpdate);        
        }
        
        setLateUserUpdate = UpdateUserAfterTime(time);
        yield return instance.StartCoroutine(setLateUserUpdate);
    }
    
    public static IEnumerator UpdateUserAfterTime(TimeSpan time)
    {
        DgLog.Log("UpdateUserAfterTime on "+DateTime.UtcNow.AddSeconds(time.TotalSeconds));
        // The wait uses realtime, so Time.timeScale changes do not stretch the delay.
        yield return new WaitForSecondsRealtime((float) time.TotalSeconds);
        yield return instance.StartCoroutine(GetUser());
    }
    
    /// <summary>
    /// Requires CurrentCity, whose abbreviation selects the city's levels. The Level response type
    /// filters them and stores them in Levels.
    /// </summary>
    public static IEnumerator LoadLevels()
    {
        string url = $"{SERVER_ADDRESS}/{API_VERSION}/level/{CurrentCity.Abbreviation}?token={token}";
        UnityWebRequest uwr = ServerRequest(ServerRequestType.Get, url);
        yield return SendServerRequest(uwr);
    }

    /// <summary>
    /// Parsed as CityInfo into FullInfoCity, which is kept separate from CurrentCity.
    /// </summary>
    public static IEnumerator GetCityInfo(City city)
    {
        string url = $"{SERVER_ADDRESS}/{API_VERSION}/city/{city.Abbreviation}?token={token}";
        UnityWebRequest uwr = ServerRequest(ServerRequestType.Get, url);
        yield return SendServerRequest(uwr);
    }

    /// <summary>
    /// The token goes in the form body here, not in the URL. After the request returns, the level
    /// id is stored as the last played level and a settings update is raised.
    /// </summary>
    public static IEnumerator StartGameSession(string levelId)
    {
        WWWForm data = new WWWForm();
        data.AddField("token", token);

        string url = $"{SERVER_ADDRESS}/{API_VERSION}/game/{levelId}/start";
        UnityWebRequest uwr = ServerRequest(ServerRequestType.Post, url, data);
        yield return SendServerRequest(uwr);

        GameManagersScript.Settings.lastPlayedLevelName = levelId;
        EventManager.onSettingsUpdate.Call();
    }

    /// <summary>
    /// Sends the step count and the board data as query parameters of a PUT. currentPosition is
    /// inserted as given.
    /// </summary>
    public static IEnumerator SaveGameSession(int steps, string currentPosition,  UnityAction closeAction = null, UnityAction tryAction = null)
    {
        string url = $"{SERVER_ADDRESS}/{API_VERSION}/game/save?token={token}&data={currentPosition}&steps={steps}";
        UnityWebRequest uwr = ServerRequest(ServerRequestType.Put, url);
        yield return SendServerRequest(uwr, closeAction, tryAction);
    }

    /// <summary>
    /// Ends the session as won. WinGame chooses between this call and the paid variant.
    /// </summary>
    public static IEnumerator WinGameSession(UnityAction closeAction = null, UnityAction tryAction = null)
    {
        string url = $"{SERVER_ADDRESS}/{API_VERSION}/game/stop/win?token={token}";
        UnityWebRequest uwr = ServerRequest(ServerRequestType.Post, url, new WWWForm());
        yield return SendServerRequest(uwr, closeAction, tryAction);
    }

    /// <summary>
    /// Ends the session as lost. LoseGame chooses between this call and the paid variant.
    /// </summary>
    public static IEnumerator LoseGameSession(UnityAction closeAction = null, UnityAction tryAction = null)
    {
        string url = $"{SERVER_ADDRESS}/{API_VERSION}/game/stop/lose?token={token}";
        UnityWebRequest uwr = ServerRequest(ServerRequestType.Post, url, new WWWForm());
        yield return SendServerRequest(uwr, closeAction, tryAction);
    }

    /// <summary>
    /// Same endpoint as CheckCar. The Vehicle response type fills vehicles, while the Car response
    /// type looks only for the car.
    /// </summary>
    public static IEnumerator GetVehicle()
    {
        string url = $"{SERVER_ADDRESS}/{API_VERSION}/vehicle/all?token={token}";
        UnityWebRequest uwr = ServerRequest(ServerRequestType.Get, url);
        yield return SendServerRequest(uwr);
    }
    
    /// <summary>
    /// Asks for the vehicle travel times to the given city.
    /// </summary>
    public static IEnumerator GetVehicleTimeInMove(string cityAbbr)
    {
        string url = $"{SERVER_ADDRESS}/{API_VERSION}/vehicle/to/{cityAbbr}?token={token}";
        UnityWebRequest uwr = ServerRequest(ServerRequestType.Get, url);
        yield return SendServerRequest(uwr);
    }

    /// <summary>
    /// Continues the current session. Afterwards WinGame and LoseGame use the paid endpoints
    /// whenever the session's IsContinued flag is set.
    /// </summary>
    public static IEnumerator ContinueGameSession()
    {
        string url = $"{SERVER_ADDRESS}/{API_VERSION}/game/continue?token={token}";
        UnityWebRequest uwr = ServerRequest(ServerRequestType.Put, url);
        yield return SendServerRequest(uwr);
    }

    public static IEnumerator PayWinGameSession(UnityAction closeAction = null, UnityAction tryAction = null)
    {
        string url = $"{SERVER_ADDRESS}/{API_VERSION}/game/stop/pay/win?token={token}";
        UnityWebRequest uwr = ServerRequest(ServerRequestType.Post, url, new WWWForm());
        yield return SendServerRequest(uwr, closeAction, tryAction);
    }

    public static IEnumerator PayLoseGameSession(UnityAction closeAction = null, UnityAction tryAction = null)
    {
        string url = $"{SERVER_ADDRESS}/{API_VERSION}/game/stop/pay/lose?token={token}";
        UnityWebRequest uwr = ServerRequest(ServerRequestType.Post, url, new WWWForm());
        yield return SendServerRequest(uwr, closeAction, tryAction);
    }

    /// <summary>
    /// Parsed as StoreItem. GetAllStoreItems is parsed as StoreAll instead, which also fills
    /// StoreVehicles.
    /// </summary>
    public static IEnumerator GetStoreItems()
    {
        string url = $"{SERVER_ADDRESS}/{API_VERSION}/shop/item?token={token}";
        UnityWebRequest uwr = ServerRequest(ServerRequestType.Get, url);
        yield return SendServerRequest(uwr);
    }
    
    public static IEnumerator GetAllStoreItems()
    {
        string url = $"{SERVER_ADDRESS}/{API_VERSION}/shop/all?token={token}";
        UnityWebRequest uwr = ServerRequest(ServerRequestType.Get, url);
        yield return SendServerRequest(uwr);
    }  
    public static IEnumerator GetStoreVehicles()
    {
        string url = $"{SERVER_ADDRESS}/{API_VERSION}/shop/vehicle?token={token}";
        UnityWebRequest uwr = ServerRequest(ServerRequestType.Get, url);
        yield return SendServerRequest(uwr);
    }
    /// <summary>
    /// Buys an item by name. The Purchase response type stores LastPurchase and refreshes the user.
    /// </summary>
    public static IEnumerator BuyStoreItem(string itemName)
    {
        string url = $"{SERVER_ADDRESS}/{API_VERSION}/shop/{itemName}?token={token}";
        UnityWebRequest uwr = ServerRequest(ServerRequestType.Post, url, new WWWForm());
        yield return SendServerRequest(uwr);
    }

    /// <summary>
    /// Ticket and vehicle purchases put both the item name and the target city in the path.
    /// </summary>
    public static IEnumerator BuyTicketItem(string itemName, string cityAbbr)
    {
        string url = $"{SERVER_ADDRESS}/{API_VERSION}/shop/ticket/{itemName}/{cityAbbr}?token={token}";
        UnityWebRequest uwr = ServerRequest(ServerRequestType.Post, url, new WWWForm());
        yield return SendServerRequest(uwr);
    }

    public static IEnumerator BuyVehicleItem(string itemName, string cityAbbr)
    {
        string url = $"{SERVER_ADDRESS}/{API_VERSION}/shop/vehicle/{itemName}/{cityAbbr}?token={token}";
        UnityWebRequest uwr = ServerRequest(ServerRequestType.Post, url, new WWWForm());
        yield return SendServerRequest(uwr);
    }

    /// <summary>
    /// The car's endpoint name comes from the Transports lookup table entry for TransportType.Car.
    /// </summary>
    public static IEnumerator BuyCar()
    {
        string url = $"{SERVER_ADDRESS}/{API_VERSION}/shop/{Transports.TransportDictionaryType[TransportType.Car]}?token={token}";
        UnityWebRequest uwr = ServerRequest(ServerRequestType.Post, url, new WWWForm());
        yield return SendServerRequest(uwr);
    }
    /// <summary>
    /// A GET with an empty form attached. The Car response type then decides HasCar from the reply.
    /// </summary>
    public static IEnumerator CheckCar()
    {
        string url = $"{SERVER_ADDRESS}/{API_VERSION}/vehicle/all?token={token}";
        UnityWebRequest uwr = ServerRequest(ServerRequestType.Get, url, new WWWForm());
        yield return SendServerRequest(uwr);
    }
    public static IEnumerator BuyAutostop()
    {
        // The autostop's endpoint name comes from the Transports lookup table entry for
        // TransportType.Autostop.
        string url = $"{SERVER_ADDRESS}/{API_VERSION}/shop/vehicle/{Transports.TransportDictionaryType[TransportType.Autostop]}?token={token}";
        UnityWebRequest uwr = ServerRequest(ServerRequestType.Post, url, new WWWForm());
        yield return SendServerRequest(uwr);
    }
    /// <summary>
    /// A PUT for one autostop step, with no body values.
    /// </summary>
    public static IEnumerator AutostopStep()
    {
        string url = $"{SERVER_ADDRESS}/{API_VERSION}/move/autostop?token={token}";
        UnityWebRequest uwr = ServerRequest(ServerRequestType.Put, url, new WWWForm());
        yield return SendServerRequest(uwr);
    }

     /// <summary>
     /// Posts the user's name and the message to the separate review address, without API_VERSION.
     /// CurrentUser must be loaded.
     /// </summary>
     public static IEnumerator SendReview(string message)
    {
        WWWForm data = new WWWForm();
        data.AddField("name",CurrentUser.Name);
        data.AddField("text", message);
        string url = $"{REVIEW_ADDRESS}/ticket";
        UnityWebRequest uwr = ServerRequest(ServerRequestType.Post, url, data);
        yield return SendServerRequest(uwr);
    }


     /// <summary>
     /// Sends the store product id and purchase token together with the fixed package name. The
     /// ValidatePurchase response type sets IsPurchaseValid.
     /// </summary>
     public static IEnumerator ValidatePurchase(string product, string purchaseToken)
     {
        WWWForm data = new WWWForm();
        data.AddField("package", "com.example.puzzlegame");
        data.AddField("product",product);
        data.AddField("purchaseToken", purchaseToken);

        string url = $"{SERVER_ADDRESS}/{API_VERSION}/purchase/validate?token={token}";
        UnityWebRequest uwr = ServerRequest(ServerRequestType.Post, url, data);
        yield return SendServerRequest(uwr);
    }
   
    /// <summary>
    /// Requires a level, whose name selects the top-three list. LoadRating parses and searches the
    /// result.
    /// </summary>
    public static IEnumerator GetUserTop(Level level)
    {
        string url = $"{SERVER_ADDRESS}/{API_VERSION}/level/{level.Name}/top3?token={token}";
        UnityWebRequest uwr = ServerRequest(ServerRequestType.Get, url);
        yield return SendServerRequest(uwr);
    }


    /// <summary>
    /// Parses the shared buffer for the given response type. Most cases deserialize the body and,
    /// if it has a message, raise onHttpError with its status code, closeAction and the retry list,
    /// then throw ServerInteractionException. Otherwise they build entities with ObjectBuilder into
    /// the static properties, log them and may start follow-up coroutines. Callers catch
    /// ServerInteractionException quietly, because the error event has already been raised.
    /// </summary>
    public static void DeserializeServerResponse(ServerResponceType responceType, UnityAction closeAction = null, List<UnityAction> tryAction = null)
    {
        // Skips parsing after a network failure, when the buffer still holds an older response,
        // and in test mode, where nothing was sent.
        if (IsError || testMode)
        {
            return;
        }

        switch (responceType)
        {
            case ServerResponceType.Auth:
                // Every later URL reads the token set here. An error body leaves the old token and
                // AuthResponce in place.
                AuthorizationResponce authresp =
                    JsonConvert.DeserializeObject<AuthorizationResponce>(serverResponceBufferString);
                if (!string.IsNullOrEmpty(authresp.message))
                {
                    EventManager.onHttpError.Call(Convert.ToInt32(authresp.status_code), authresp.message, closeAction, tryAction);
                    throw new ServerInteractionException();
                }
                AuthResponce = authresp;
                token = AuthResponce.token;
                break;

            case ServerResponceType.Time:
                JsonAbstractDataArray timeResp = JsonConvert.DeserializeObject<JsonAbstractDataArray>(serverResponceBufferString);
                if (!string.IsNullOrEmpty(timeResp.message))
                {
                    EventManager.onHttpError.Call(Convert.ToInt32(timeResp.status_code), timeResp.message, closeAction, tryAction);
                    throw new ServerInteractionException();
                }
                // Example: a device UtcNow of 10:00:30 and a server time of 10:00:00 make
                // TimeOffcet 30 s. Later code subtracts this from UtcNow to get server time.
                ServerTime = ObjectBuilder.BuildDateTime(timeResp.data[0]);
                TimeOffcet = DateTime.UtcNow.Subtract(ServerTime);
                DgLog.Log($"<color=blue>[Server]</color> Current server time is: {ServerTime}; offcet is: {TimeOffcet}");
                break;

            // A review reply needs no parsing.
            case ServerResponceType.Review:
                break;

            case ServerResponceType.City:
                JsonCityDataArray allCitiesResp = JsonConvert.DeserializeObject<JsonCityDataArray>(serverResponceBufferString);
                if (!string.IsNullOrEmpty(allCitiesResp.message))
                {
                    EventManager.onHttpError.Call(Convert.ToInt32(allCitiesResp.status_code), allCitiesResp.message, closeAction, tryAction);
                    throw new ServerInteractionException();
                }

                // Cities come from the item array of the first data element; an empty array gives
                // an empty AllCities.
                AllCities = new City[allCitiesResp.data[0].item.Length];

                for (int i = 0; i < AllCities.Length; i++)
                {
                    AllCities[i] = ObjectBuilder.BuildCity(allCitiesResp.data[0].item[i]);
                    DgLog.Log($"<color=green>[Entity]</color>\n{AllCities[i].GetFullInfo()}");
                }
                break;

            case ServerResponceType.NewCity:
                JsonCityDataArray newcitiesResp = JsonConvert.DeserializeObject<JsonCityDataArray>(serverResponceBufferString);
                if (!string.IsNullOrEmpty(newcitiesResp.message))
                {
                    EventManager.onHttpError.Call(Convert.ToInt32(newcitiesResp.status_code), newcitiesResp.message, closeAction, tryAction);
                    throw new ServerInteractionException();
                }

                NewCities = new City[newcitiesResp.data[0].item.Length];

                for (int i = 0; i < NewCities.Length; i++)
                {
                    NewCities[i] = ObjectBuilder.BuildCity(newcitiesResp.data[0].item[i]);
                    DgLog.Log($"<color=green>[Entity]</color>\n{NewCities[i].GetFullInfo()}");
                }
                break;

            // Top list for a level, read by LoadRating.
            case ServerResponceType.UserTop:
                var usertopResp = JsonConvert.DeserializeObject<JsonTopUserDataArray>(serverResponceBufferString);
                if (!string.IsNullOrEmpty(usertopResp.message))
                {
                    EventManager.onHttpError.Call(Convert.ToInt32(usertopResp.status_code), usertopResp.message, closeAction, tryAction);
                    throw new ServerInteractionException();
                }
                CurrentUserTop = new UserTop[usertopResp.data[0].item.Length];

                for (int i = 0; i < CurrentUserTop.Length; i++)
                {
                    CurrentUserTop[i] = ObjectBuilder.BuildUserTop(usertopResp.data[0].item[i]);
                    DgLog.Log($"<color=green>[Entity]</color>\n{CurrentUserTop[i].GetInfo()}");
                }
                break;

            case ServerResponceType.UserAvatarUpdate:
                var useravatarupdateResp = JsonConvert.DeserializeObject<JsonAbstractDataArray>(serverResponceBufferString);
                if (!string.IsNullOrEmpty(useravatarupdateResp.message))
                {
                    EventManager.onHttpError.Call(Convert.ToInt32(useravatarupdateResp.status_code), useravatarupdateResp.message, closeAction, tryAction);
                    throw new ServerInteractionException();
                }
                // A successful avatar update refreshes the user, instead of reading the user from
                // this body.
                instance.StartCoroutine(GetUser());
                break;

            // Plain user refresh: data[0] is the user, and data[1] or data[2] hold the city, move
            // or session depending on the user's flags. Unlike UserState, this case leaves the
            // scene, the tutorial switch and setFirstSity unchanged.
            case ServerResponceType.User:
                JsonAbstractDataArray userResp = JsonConvert.DeserializeObject<JsonAbstractDataArray>(serverResponceBufferString);
                if (!string.IsNullOrEmpty(userResp.message))
                {
                    EventManager.onHttpError.Call(Convert.ToInt32(userResp.status_code), userResp.message, closeAction, tryAction);
                    throw new ServerInteractionException();
                }
                CurrentUser = ObjectBuilder.BuildUser(userResp.data[0]);
                GameManagersScript.SetTutorialProgress();
                DgLog.Log($"<color=blue>[Server]</color> Tutorial progress {CurrentUser.TutorialStep}/{GameManagersScript.TutorialComplete.Length}");
		
                // data[1] is read as a city here, as a move in the next block and as a city again
                // when in a game. Which entity gets built follows the user's flags.
                if (CurrentUser.InCity)
                {
                    CurrentCity = ObjectBuilder.BuildCity(userResp.data[1]);
                    DgLog.Log($"<color=green>[Entity]</color>\n{CurrentCity.GetInfo()}");
                }
                if (CurrentUser.InMove)
                {
                    CurrentUserMove = ObjectBuilder.BuildUserMove(userResp.data[1]);
                    DgLog.Log($"<color=green>[Entity]</color>\n{CurrentUserMove.GetInfo()}");
                }
                if (CurrentUser.InGame)
                {
                    CurrentCity = ObjectBuilder.BuildCity(userResp.data[1]);
                    CurrentGameSession = ObjectBuilder.BuildGameSession(userResp.data[2]);
                    DgLog.Log($"<color=green>[Entity]</color>\n{CurrentCity.GetInfo()}");
                    DgLog.Log($"<color=green>[Entity]</color>\n{CurrentGameSession.GetInfo()}");
                }
    
                EventManager.onUserLoad.Call();
                DgLog.Log($"<color=green>[Entity]</color>\n{CurrentUser.GetInfo()}");
                break;

            // An edit refused with status 422 is reported with code -1 instead of its status;
            // other statuses pass through unchanged.
            case ServerResponceType.UserEdit:
                JsonAbstractDataArray userEditResp = JsonConvert.DeserializeObject<JsonAbstractDataArray>(serverResponceBufferString);
                if (!string.IsNullOrEmpty(userEditResp.message))
                {
                    if (Convert.ToInt32(userEditResp.status_code) == 422)
                    {
                        EventManager.onHttpError.Call(-1, userEditResp.message, closeAction, tryAction);
                    }
                    else
                    {
                        EventManager.onHttpError.Call(Convert.ToInt32(userEditResp.status_code), userEditResp.message, closeAction, tryAction);
                    }
                    throw new ServerInteractionException();
                }
                instance.StartCoroutine(GetUser());
                break;

            // Startup state. Besides the user, this case picks the scene to open, switches the
            // tutorial on or off and decides whether a first city must be chosen. The blocks run
            // in the order InCity, InMove, InGame, so if several flags are set the last one
            // decides the scene.
            case ServerResponceType.UserState:
                JsonAbstractDataArray userStateResp = JsonConvert.DeserializeObject<JsonAbstractDataArray>(serverResponceBufferString);
                if (!string.IsNullOrEmpty(userStateResp.message))
                {
                    EventManager.onHttpError.Call(Convert.ToInt32(userStateResp.status_code), userStateResp.message, closeAction, tryAction);
                    throw new ServerInteractionException();
                }
                CurrentUser = ObjectBuilder.BuildUser(userStateResp.data[0]);
                
                GameManagersScript.EnableTutorial = !CurrentUser.IsTutorialCompleted;  
                GameManagersScript.SetTutorialProgress();
                DgLog.Log($"<color=blue>[Server]</color> Tutorial is:" + GameManagersScript.EnableTutorial);
                DgLog.Log($"<color=blue>[Server]</color> Tutorial progress {CurrentUser.TutorialStep}/{GameManagersScript.TutorialComplete.Length}");
		
                if (CurrentUser.InCity)
                {
                    // Example: an unfinished tutorial at step 5 opens WorldMap; every other
                    // in-city case opens Album.
                    if (!CurrentUser.IsTutorialCompleted && CurrentUser.TutorialStep == 5)
                    {
                        GameManagersScript.CurrentScene = Scenes.WorldMap;    
                    }
                    else
                    {
                        GameManagersScript.CurrentScene = Scenes.Album;                        
                    }

                    CurrentCity = ObjectBuilder.BuildCity(userStateResp.data[1]);
                    // A user outside the tutorial city with an unfinished tutorial has the
                    // tutorial switched off and finished on the server. FinishTutorial's reply is
                    // not parsed here.
                    if (CurrentCity.Abbreviation != GameManagersScript.PuzzlandTutorCityAbbr)
                    {
                        if (!CurrentUser.IsTutorialCompleted)
                        {
                            GameManagersScript.EnableTutorial = false;
                            instance.StartCoroutine(FinishTutorial());
                            DgLog.Log($"<color=blue>[Server]</color> skip tutorial");
                        }
                    }
                    DgLog.Log($"<color=green>[Entity]</color>\n{CurrentCity.GetInfo()}"); 
                }
                if (CurrentUser.InMove)
                {
                    GameManagersScript.CurrentScene = Scenes.WorldMap;
                    CurrentUserMove = ObjectBuilder.BuildUserMove(userStateResp.data[1]);
                    // A running move gets its arrival check scheduled immediately.
                    SetLateCheckUserMove();
                    if (!CurrentUser.IsTutorialCompleted)
                    {
                        GameManagersScript.EnableTutorial = false;
                        instance.StartCoroutine(FinishTutorial());
                        DgLog.Log($"<color=blue>[Server]</color> skip tutorial");
                    }
                    DgLog.Log($"<color=green>[Entity]</color>\n{CurrentUserMove.GetInfo()}");
                }
                if (CurrentUser.InGame)
                {
                    GameManagersScript.CurrentScene =
                        Scenes.GameLevel;
                    CurrentCity = ObjectBuilder.BuildCity(userStateResp.data[1]);
                    CurrentGameSession = ObjectBuilder.BuildGameSession(userStateResp.data[2]);
                    // The level is taken from the session, so CurrentLevel matches the session
                    // being resumed.
                    CurrentLevel = CurrentGameSession.RelatedLevel;
                    DgLog.Log($"<color=green>[Entity]</color>\n{CurrentLevel.GetInfo()}");
                    DgLog.Log($"<color=green>[Entity]</color>\n{CurrentCity.GetInfo()}");
                    DgLog.Log($"<color=green>[Entity]</color>\n{CurrentGameSession.GetInfo()}");
                }

                // No city, game or move means a new player. The world map opens and SetFirstSity
                // stays true until ChooseFirstUserCity or a later state clears it.
                if (!CurrentUser.InCity && !CurrentUser.InGame && !CurrentUser.InMove)
                {
                    DgLog.Log("<color=blue>[Server]</color> User needs to set first city");
                    GameManagersScript.CurrentScene = Scenes.WorldMap;
                    setFirstSity = true;
                }
                else
                {
                    setFirstSity = false;
                }
                EventManager.onUserLoad.Call();
                DgLog.Log($"<color=green>[Entity]</color>\n{CurrentUser.GetInfo()}");
                break;

            case ServerResponceType.UserMove:
                JsonAbstractDataArray userMoveResp = JsonConvert.DeserializeObject<JsonAbstractDataArray>(serverResponceBufferString);
                if (!string.IsNullOrEmpty(userMoveResp.message))
                {
                    EventManager.onHttpError.Call(Convert.ToInt32(userMoveResp.status_code), userMoveResp.message, closeAction, tryAction);
                    throw new ServerInteractionException();
                }

                // A started move is stored, its arrival check is scheduled for its end time, and
                // the user is refreshed.
                CurrentUserMove = ObjectBuilder.BuildUserMove(userMoveResp.data[0]);
                SetLateCheckUserMove();
                DgLog.Log($"<color=green>[Entity]</color>\n{CurrentUserMove.GetInfo()}");
                instance.StartCoroutine(GetUser());
                break;

            case ServerResponceType.SkipMove:
                JsonAbstractDataArray skipMoveResp = JsonConvert.DeserializeObject<JsonAbstractDataArray>(serverResponceBufferString);
                if (!string.IsNullOrEmpty(skipMoveResp.message))
                {
                    EventManager.onHttpError.Call(Convert.ToInt32(skipMoveResp.status_code), skipMoveResp.message, closeAction, tryAction);
                    throw new ServerInteractionException();
                }

                CurrentUserMove = ObjectBuilder.BuildUserMove(skipMoveResp.data[0]);
                DgLog.Log($"<color=green>[Entity]</color>\n{CurrentUserMove.GetInfo()}");
                // The skip completes the move. SkipUserArrived refreshes the user, clears pending
                // checks and raises onUserSkipArrive.
                instance.StartCoroutine(SkipUserArrived());
                break;

            case ServerResponceType.SkipAutostop:
                JsonAbstractDataArray skipAutostopResp = JsonConvert.DeserializeObject<JsonAbstractDataArray>(serverResponceBufferString);
                if (!string.IsNullOrEmpty(skipAutostopResp.message))
                {
                    EventManager.onHttpError.Call(Convert.ToInt32(skipAutostopResp.status_code), skipAutostopResp.message, closeAction, tryAction);
                    throw new ServerInteractionException();
                }

                CurrentUserMove = ObjectBuilder.BuildUserMove(skipAutostopResp.data[0]);
                DgLog.Log($"<color=green>[Entity]</color>\n{CurrentUserMove.GetInfo()}");
                // Old checks are stopped before the new end time is scheduled, so only one check
                // remains pending.
                StopSetCheckCoroutines();
                SetLateCheckUserMove();               
                break;

            case ServerResponceType.VideoBonusInfo:
                var videobonusInfoResp = JsonConvert.DeserializeObject<JsonBonusDataArray>(serverResponceBufferString);
                if (!string.IsNullOrEmpty(videobonusInfoResp.message))
                {
                    EventManager.onHttpError.Call(Convert.ToInt32(videobonusInfoResp.status_code), videobonusInfoResp.message, closeAction, tryAction);
                    throw new ServerInteractionException();
                }

                // The bonus info cases fill arrays of offered items. The claim cases below build
                // only item[0] of data[0] and then refresh the user.
                VideoItems = new BonusItem[videobonusInfoResp.data[0].item.Length];

                for (int i = 0; i < VideoItems.Length; i++)
                {
                    VideoItems[i] = ObjectBuilder.BuildBonusItem(videobonusInfoResp.data[0].item[i]);
                }

                foreach (var i in VideoItems)
                {
                    DgLog.Log($"<color=green>[Entity]</color>\n{i.GetInfo()}");
                }
                break;
            
              case ServerResponceType.ShareBonusInfo:
                var shareBonusInfoResp = JsonConvert.DeserializeObject<JsonBonusDataArray>(serverResponceBufferString);
                if (!string.IsNullOrEmpty(shareBonusInfoResp.message))
                {
                    EventManager.onHttpError.Call(Convert.ToInt32(shareBonusInfoResp.status_code), shareBonusInfoResp.message, closeAction, tryAction);
                    throw new ServerInteractionException();
                }

                ShareItems = new BonusItem[shareBonusInfoResp.data[0].item.Length];

                for (int i = 0; i < ShareItems.Length; i++)
                {
                    ShareItems[i] = ObjectBuilder.BuildBonusItem(shareBonusInfoResp.data[0].item[i]);
                }

                foreach (var i in ShareItems)
                {
                    DgLog.Log($"<color=green>[Entity]</color>\n{i.GetInfo()}");
                }
                break;
            case ServerResponceType.VideoBonus:
                var videobonusResp = JsonConvert.DeserializeObject<JsonBonusDataArray>(serverResponceBufferString);
                if (!string.IsNullOrEmpty(videobonusResp.message))
                {
                    EventManager.onHttpError.Call(Convert.ToInt32(videobonusResp.status_code), videobonusResp.message, closeAction, tryAction);
                    throw new ServerInteractionException();
                }
                videoItem = ObjectBuilder.BuildBonusItem(videobonusResp.data[0].item[0]);
                DgLog.Log($"<color=green>[Entity]</color>\n{videoItem.GetInfo()}");
                instance.StartCoroutine(GetUser());
                break;
           
            case ServerResponceType.ShareBonus:
                var shareBonusResp = JsonConvert.DeserializeObject<JsonBonusDataArray>(serverResponceBufferString);
                if (!string.IsNullOrEmpty(shareBonusResp.message))
                {
                    EventManager.onHttpError.Call(Convert.ToInt32(shareBonusResp.status_code), shareBonusResp.message, closeAction, tryAction);
                    throw new ServerInteractionException();
                }
                shareItem = ObjectBuilder.BuildBonusItem(shareBonusResp.data[0].item[0]);
                DgLog.Log($"<color=green>[Entity]</color>\n{shareItem.GetInfo()}");
                instance.StartCoroutine(GetUser());
                break;
            
            case ServerResponceType.UserMoveCheck:
                var userMoveCheckResp = JsonConvert.DeserializeObject<JsonAbstractDataArray>(serverResponceBufferString);
                if (!string.IsNullOrEmpty(userMoveCheckResp.message))
                {
                    EventManager.onHttpError.Call(Convert.ToInt32(userMoveCheckResp.status_code), userMoveCheckResp.message, closeAction, tryAction);
                    throw new ServerInteractionException();
                }

                CurrentUserMove = ObjectBuilder.BuildUserMove(userMoveCheckResp.data[0]);
                DgLog.Log($"<color=green>[Entity]</color>\n{CurrentUserMove.GetInfo()}");
                // On arrival the destination becomes the current city and onUserArrive is raised.
                // Otherwise SetLateCheckUserMove waits until EndTime and calls CheckUserMove
                // again, repeating until the server reports arrival.
                if (CurrentUserMove.Arrived)
                {
                    CurrentCity = CurrentUserMove.ToCity;
                    DgLog.Log($"<color=green>[Entity]</color>\n{CurrentCity.GetInfo()}");
                    EventManager.onUserArrive.Call();
                    instance.StartCoroutine(GetUser());
                }
                else
                {
                    SetLateCheckUserMove();
                }
                break;

            case ServerResponceType.GameSession:
                JsonAbstractDataArray gameSessionResp = JsonConvert.DeserializeObject<JsonAbstractDataArray>(serverResponceBufferString);
                if (!string.IsNullOrEmpty(gameSessionResp.message))
                {
                    EventManager.onHttpError.Call(Convert.ToInt32(gameSessionResp.status_code), gameSessionResp.message, closeAction, tryAction);
                    throw new ServerInteractionException();
                }
                CurrentGameSession = ObjectBuilder.BuildGameSession(gameSessionResp.data[0]);
                DgLog.Log($"<color=green>[Entity]</color>\n{CurrentGameSession.GetInfo()}");
                // Cleared so that code waiting on isUserUpdated waits for the refresh started
                // next.
                isUserUpdated=false;
                instance.StartCoroutine(GetUser());
                break;

            case ServerResponceType.Country:
                JsonCountryDataArray coutriesResp = JsonConvert.DeserializeObject<JsonCountryDataArray>(serverResponceBufferString);
                if (!string.IsNullOrEmpty(coutriesResp.message))
                {
                    EventManager.onHttpError.Call(Convert.ToInt32(coutriesResp.status_code), coutriesResp.message, closeAction, tryAction);
                    throw new ServerInteractionException();
                }

                Countries = new Country[coutriesResp.data[0].item.Length];

                for (int i = 0; i < Countries.Length; i++)
                {
                    Countries[i] = ObjectBuilder.BuildCountry(coutriesResp.data[0].item[i]);
                }

                foreach (Country c in Countries)
                {
                    DgLog.Log($"<color=green>[Entity]</color>\n{c.GetInfo()}");
                }
                break;

            case ServerResponceType.CityInfo:
                JsonAbstractDataArray cityInfoResp = JsonConvert.DeserializeObject<JsonAbstractDataArray>(serverResponceBufferString);
                if (!string.IsNullOrEmpty(cityInfoResp.message))
                {
                    EventManager.onHttpError.Call(Convert.ToInt32(cityInfoResp.status_code), cityInfoResp.message, closeAction, tryAction);
                    throw new ServerInteractionException();
                }
                FullInfoCity = ObjectBuilder.BuildCity(cityInfoResp.data[0]);
                DgLog.Log($"<color=green>[Entity]</color>\n{FullInfoCity.GetFullInfo()}");
                break;

            case ServerResponceType.Vehicle:
                JsonVehicleDataArray vehiclesResp = JsonConvert.DeserializeObject<JsonVehicleDataArray>(serverResponceBufferString);
                if (!string.IsNullOrEmpty(vehiclesResp.message))
                {
                    EventManager.onHttpError.Call(Convert.ToInt32(vehiclesResp.status_code), vehiclesResp.message, closeAction, tryAction);
                    throw new ServerInteractionException();
                }
                vehicles = new Vehicle[vehiclesResp.data[0].item.Length];

                for (int i = 0; i < vehicles.Length; i++)
                {
                    vehicles[i] = ObjectBuilder.BuildVehicle(vehiclesResp.data[0].item[i]);
                }

                foreach (var v in vehicles)
                {
                    DgLog.Log($"<color=green>[Entity]</color>\n{v.GetInfo()}");
                }
                break;
            case ServerResponceType.Level:
                JsonLevelDataArray levelDataResp = JsonConvert.DeserializeObject<JsonLevelDataArray>(serverResponceBufferString);
                if (!string.IsNullOrEmpty(levelDataResp.message))
                {
                    EventManager.onHttpError.Call(Convert.ToInt32(levelDataResp.status_code), levelDataResp.message,
                        closeAction, tryAction);
                    throw new ServerInteractionException();
                }

                // Levels that fail IsValid are dropped, so Levels can be shorter than the item
                // array: 10 items with 2 invalid give 8 levels.
                var items = levelDataResp.data[0].item;
                List<Level> levels = new List<Level>();
                for (int i = 0; i < items.Length; i++)
                {
                    Level level = ObjectBuilder.BuildLevel(items[i]);
                    if (!level.IsValid())
                    {
                        continue;
                    }
                    
                    levels.Add(level);
                }

                Levels = levels.ToArray();

                foreach (Level l in Levels)
                {
                    DgLog.Log($"<color=green>[Entity]</color>\n{l.GetInfo()}");
                }
                break;
            case ServerResponceType.FirstCity:
            {
                JsonAbstractDataArray firstCityRes = JsonConvert.DeserializeObject<JsonAbstractDataArray>(serverResponceBufferString);
                if (!string.IsNullOrEmpty(firstCityRes.message))
                {
                    EventManager.onHttpError.Call(Convert.ToInt32(firstCityRes.status_code), firstCityRes.message, closeAction, tryAction);
                    throw new ServerInteractionException();
                }
                // In this reply the city is the second data element, data[1].
                CurrentCity = ObjectBuilder.BuildCity(firstCityRes.data[1]);
                DgLog.Log($"<color=green>[Entity]</color>\n{CurrentCity.GetInfo()}");
                instance.StartCoroutine(GetUser());
                break;
            }
            case ServerResponceType.Car:
                JsonVehicleDataArray carResponce = JsonConvert.DeserializeObject<JsonVehicleDataArray>(serverResponceBufferString);
                if (!string.IsNullOrEmpty(carResponce.message))
                {
                    EventManager.onHttpError.Call(Convert.ToInt32(carResponce.status_code), carResponce.message, closeAction, tryAction);
                    throw new ServerInteractionException();
                }

                // Takes the first car-type vehicle from the list; the other vehicles are not
                // stored.
                Vehicle[] _vehicles = new Vehicle[carResponce.data[0].item.Length];

                for (int i = 0; i < _vehicles.Length; i++)
                {
                    _vehicles[i] = ObjectBuilder.BuildVehicle(carResponce.data[0].item[i]);
                }

                Car = null;
                foreach (var v in _vehicles)
                {
                    if (v.VehicleType == TransportType.Car)
                    {
                        Car = v;
                        break;
                    }
                }

                if (Car != null)
                {
                    // A default DateTime expiry means no car is owned. Otherwise the expiry, a
                    // server time, is moved to device time by adding TimeOffcet, and timeLeft is
                    // negative while that moment still lies ahead. Example: expiry plus offset at
                    // 15:00 and device time 14:00 give -1 h, so HasCar becomes true.
                    if (Car.ExpiryTime != new DateTime())
                    {
                        TimeSpan timeLeft = DateTime.UtcNow.Subtract(Car.ExpiryTime + TimeOffcet);
                        if (timeLeft.TotalSeconds < 0)
                        {
                            HasCar = true;
                        }

                        DgLog.Log($"<color=green>[Entity]</color>\n{Car.GetInfo()}");
                    }
                    else
                    {
                        HasCar = false;
                        DgLog.Log($"<color=blue>[Server]</color> need to buy car");
                    }
                }
                else
                {
                    HasCar = false;
                    DgLog.Log($"<color=blue>[Server]</color> need to buy car");
                }
                break;
            
            case ServerResponceType.StoreItem:
                JsonStoreItemDataArray storeItemResp = JsonConvert.DeserializeObject<JsonStoreItemDataArray>(serverResponceBufferString);
                if (!string.IsNullOrEmpty(storeItemResp.message))
                {
                    EventManager.onHttpError.Call(Convert.ToInt32(storeItemResp.status_code), storeItemResp.message, closeAction, tryAction);
                    throw new ServerInteractionException();
                }

                StoreItems = new StoreItem[storeItemResp.data[0].item.Length];

                for (int i = 0; i < StoreItems.Length; i++)
                {
                    StoreItems[i] = ObjectBuilder.BuildStoreItem(storeItemResp.data[0].item[i]);
                }

                foreach (StoreItem v in StoreItems)
                {
                    DgLog.Log($"<color=green>[Entity]</color>\n{v.GetInfo()}");
                }
                break;
            
            case ServerResponceType.StoreVehicle:
                JsonVehicleDataArray storeVehicleResp = JsonConvert.DeserializeObject<JsonVehicleDataArray>(serverResponceBufferString);
                if (!string.IsNullOrEmpty(storeVehicleResp.message))
                {
                    EventManager.onHttpError.Call(Convert.ToInt32(storeVehicleResp.status_code), storeVehicleResp.message, closeAction, tryAction);
                    throw new ServerInteractionException();
                }

                StoreVehicles = new Vehicle[storeVehicleResp.data[0].item.Length];

                for (int i = 0; i < StoreVehicles.Length; i++)
                {
                    StoreVehicles[i] = ObjectBuilder.BuildVehicle(storeVehicleResp.data[0].item[i]);
                }

                foreach (Vehicle v in StoreVehicles)
                {
                    DgLog.Log($"<color=green>[Entity]</color>\n{v.GetInfo()}");
                }
                break;              

            
            case ServerResponceType.StoreAll:
                // One body holds both lists: data[0] has the store items and data[1] has the
                // vehicles. It is therefore deserialized twice, once with each array type.
                JsonStoreItemDataArray storeItemAllResp = JsonConvert.DeserializeObject<JsonStoreItemDataArray>(serverResponceBufferString);
                if (!string.IsNullOrEmpty(storeItemAllResp.message))
                {
                    EventManager.onHttpError.Call(Convert.ToInt32(storeItemAllResp.status_code), storeItemAllResp.message, closeAction, tryAction);
                    throw new ServerInteractionException();
                }

                StoreItems = new StoreItem[storeItemAllResp.data[0].item.Length];

                for (int i = 0; i < StoreItems.Length; i++)
                {
                    StoreItems[i] =
                        ObjectBuilder.BuildStoreItem(storeItemAllResp.data[0].item[i]);
                }

                foreach (StoreItem v in StoreItems)
                {
                    DgLog.Log($"<color=green>[Entity]</color>\n{v.GetInfo()}");
                }

                JsonVehicleDataArray storeVehicleAllResp = JsonConvert.DeserializeObject<JsonVehicleDataArray>(serverResponceBufferString);
                if (!string.IsNullOrEmpty(storeVehicleAllResp.message))
                {
                    EventManager.onHttpError.Call(Convert.ToInt32(storeItemAllResp.status_code), storeVehicleAllResp.message, closeAction, tryAction);
                    throw new ServerInteractionException();
                }

                StoreVehicles = new Vehicle[storeVehicleAllResp.data[1].item.Length];

                for (int i = 0; i < StoreVehicles.Length; i++)
                {
                    StoreVehicles[i] =
                        ObjectBuilder.BuildVehicle(storeVehicleAllResp.data[1].item[i]);
                }

                foreach (Vehicle v in StoreVehicles)
                {
                    DgLog.Log($"<color=green>[Entity]</color>\n{v.GetInfo()}");
                }
                break;
                           
            
            case ServerResponceType.DailyItems:
                JsonBonusDataArray dailyItemsResp = JsonConvert.DeserializeObject<JsonBonusDataArray>(serverResponceBufferString);
                if (!string.IsNullOrEmpty(dailyItemsResp.message))
                {
                    EventManager.onHttpError.Call(Convert.ToInt32(dailyItemsResp.status_code), dailyItemsResp.message, closeAction, tryAction);
                    throw new ServerInteractionException();
                }

                // The daily offers are read as a bonus array. The claimed daily item below is
                // built from data[0] directly, not from an item array.
                DailyItems = new BonusItem[dailyItemsResp.data[0].item.Length];

                for (int i = 0; i < DailyItems.Length; i++)
                {
                    DailyItems[i] = ObjectBuilder.BuildBonusItem(dailyItemsResp.data[0].item[i]);
                }

                foreach (var i in DailyItems)
                {
                    DgLog.Log($"<color=green>[Entity]</color>\n{i.GetInfo()}");
                }
                break;

            case ServerResponceType.DailyItem:
                JsonAbstractDataArray dailyRes = JsonConvert.DeserializeObject<JsonAbstractDataArray>(serverResponceBufferString);
                if (!string.IsNullOrEmpty(dailyRes.message))
                {
                    EventManager.onHttpError.Call(Convert.ToInt32(dailyRes.status_code), dailyRes.message, closeAction, tryAction);
                    throw new ServerInteractionException();
                }
                dailyItem = ObjectBuilder.BuildBonusItem(dailyRes.data[0]);
                DgLog.Log($"<color=green>[Entity]</color>\n{dailyItem.GetInfo()}");
                instance.StartCoroutine(GetUser());
                break;

            case ServerResponceType.FirstWinBonusItems:
                JsonBonusDataArray firstWinBonusItemsResp= 
                    JsonConvert.DeserializeObject<JsonBonusDataArray>(serverResponceBufferString);
                if (!string.IsNullOrEmpty(firstWinBonusItemsResp.message))
                {
                    EventManager.onHttpError.Call(Convert.ToInt32(firstWinBonusItemsResp.status_code), firstWinBonusItemsResp.message, closeAction, tryAction);
                    throw new ServerInteractionException();
                }

                FirstBonusItems = new BonusItem[firstWinBonusItemsResp.data[0].item.Length];

                for (int i = 0; i < FirstBonusItems.Length; i++)
                {
                    FirstBonusItems[i] = ObjectBuilder.BuildBonusItem(firstWinBonusItemsResp.data[0].item[i]);
                }

                foreach (var i in FirstBonusItems)
                {
                    DgLog.Log($"<color=green>[Entity]</color>\n{i.GetInfo()}");
                }
                break;
                
            case ServerResponceType.FirstWinBonusItem:
                JsonBonusDataArray firstWinBonusRes =
                    JsonConvert.DeserializeObject<JsonBonusDataArray>(serverResponceBufferString);
                if (!string.IsNullOrEmpty(firstWinBonusRes.message))
                {
                    EventManager.onHttpError.Call(Convert.ToInt32(firstWinBonusRes.status_code), firstWinBonusRes.message, closeAction, tryAction);
                    throw new ServerInteractionException();
                }

                firstBonusItem = ObjectBuilder.BuildBonusItem(firstWinBonusRes.data[0].item[0]);
                DgLog.Log($"<color=green>[Entity]</color>\n{firstBonusItem.GetInfo()}");
                instance.StartCoroutine(GetUser());
                break;            
            case ServerResponceType.Purchase:
                JsonAbstractDataArray PurchaseRes =
                    JsonConvert.DeserializeObject<JsonAbstractDataArray>(serverResponceBufferString);
                if (!string.IsNullOrEmpty(PurchaseRes.message))
                {
                    EventManager.onHttpError.Call(Convert.ToInt32(PurchaseRes.status_code), PurchaseRes.message, closeAction, tryAction);
                    throw new ServerInteractionException();
                }

                // A successful purchase is recorded, and the user is refreshed so the new balances
                // show.
                LastPurchase = ObjectBuilder.BuildPurchase(PurchaseRes.data[0]);
                DgLog.Log($"<color=green>[Entity]</color>\n{LastPurchase.GetInfo()}");
                instance.StartCoroutine(GetUser());
                break;
            
            case ServerResponceType.ValidatePurchase:
                // Parsed with Json.NET directly. A message in the body, or a missing data array,
                // sets IsPurchaseValid to false and throws a plain Exception instead of
                // ServerInteractionException, without raising onHttpError. Callers see it in their
                // general catch. Only a body with data and no message counts as valid.
                var jResult = JObject.Parse(serverResponceBufferString);
                var error = jResult.Value<string>("message");
                if (error != null)
                {
                    IsPurchaseValid = false;
                    throw new Exception(error);
                }
                var  data = jResult.Value<JArray>("data");
                if (data==null)
                {
                    IsPurchaseValid = false;
                    throw new Exception("Unknown error"); 
                }
                IsPurchaseValid = true;          
                break;    
     

                
            // Unknown types leave all state unchanged.
            default:
                break;
        }
    }

    #endregion

    #region Static Funcions

    /// <summary>
    /// Schedules one CheckUserMove at the current move's end time. The wait is EndTime minus the
    /// server-clock now, which is UtcNow - TimeOffcet: an EndTime of 12:10:00 at server time
    /// 12:07:30 gives 150 s. Any earlier pending check is stopped first, so the list holds only
    /// this one.
    /// </summary>
    public static void SetLateCheckUserMove()
    {
        TimeSpan userMoveTimer = CurrentUserMove.EndTime.Subtract((DateTime.UtcNow - TimeOffcet));
        if (userMoveTimer.Seconds < 0)
        {
            userMoveTimer = new TimeSpan(0, 0, 0);        
        }
        DgLog.Log("SetUserMoveCheck on "+DateTime.UtcNow.AddSeconds(userMoveTimer.TotalSeconds));
        IEnumerator setCheckCoroutine = LateCheckUserMoves((float) userMoveTimer.TotalSeconds);
        StopSetCheckCoroutines();
        setCheckCoroutines.Add(setCheckCoroutine);
        instance.StartCoroutine(setCheckCoroutine);
    }
    
    

    /// <summary>
    /// Shows the loading shadow, uploads the current avatar texture as JPEG, reloads the avatar for
    /// CurrentUser and sets it as UserAvatar, then hides the shadow. Each step yields on the one
    /// before, so they run strictly in order.
    /// </summary>
    public static IEnumerator UploadImage()
    {
        GameManagersScript.ShowLoadingShadow();
        yield return instance.StartCoroutine(UploadAvatar(GameManagersScript.UserAvatar.texture.EncodeToJPG()));
        yield return instance.StartCoroutine(FileManager.LoadAvatar(CurrentUser));
        GameManagersScript.UserAvatar=FileManager.ImageSprite;
        GameManagersScript.CloseLoadinghadow();
        DgLog.Log($"<color=blue>[Server]</color> UploadImage Complete!");
    }

    /// <summary>
    /// Finishes the tutorial and parses the reply as a user. The retry runs the whole method again.
    /// </summary>
    public static IEnumerator EndTutorial()
    {
        yield return instance.StartCoroutine(FinishTutorial());

        List<UnityAction> actions = new List<UnityAction>();
        actions.Add(TryEndTutorial);
        try
        {
            DeserializeServerResponse(ServerResponceType.User, GameManagersScript.ExitGame, actions);
        }
        catch (ServerInteractionException e)
        {
            DgLog.Log($"<color=blue>[Server]</color> Error in EndTutorial: {e.Message}");
        }
        catch (Exception e)
        {
            DgLog.Log($"<color=blue>[Server]</color> Error in EndTutorial: {e.Message}");
            EventManager.onError.Call(0, e.Message, GameManagersScript.ExitGame, actions);
        }
    }

    /// <summary>
    /// Advances the tutorial step, parses the reply as a user, then starts a full GetUser refresh,
    /// which also shows resource popups.
    /// </summary>
    public static IEnumerator SaveTutorialProgress()
    {
        yield return instance.StartCoroutine(TutorialStep());

        List<UnityAction> actions = new List<UnityAction>();
        actions.Add(TrySaveTutorialStep);
        try
        {
            DeserializeServerResponse(ServerResponceType.User, GameManagersScript.ExitGame, actions);
            instance.StartCoroutine(GetUser());
        }
        catch (ServerInteractionException e)
        {
            DgLog.Log($"<color=blue>[Server]</color> Error in SaveTutorialProgress: {e.Message}");
        }
        catch (Exception e)
        {
            DgLog.Log($"<color=blue>[Server]</color> Error in SaveTutorialProgress: {e.Message}");
            EventManager.onError.Call(0, e.Message, GameManagersScript.ExitGame, actions);
        }
    }

    /// <summary>
    /// Loads the top list for CurrentLevel and stores the current user's rate in
    /// LastRatingPosition. Users are matched by name: if several entries match, the last one wins,
    /// and if none match, the old value stays.
    /// </summary>
    public static IEnumerator LoadRating()
    {
        yield return instance.StartCoroutine(GetUserTop(CurrentLevel));

        List<UnityAction> actions = new List<UnityAction>();
        // The retry reloads the list for whatever CurrentLevel is at that moment.
        actions.Add(() => { instance.StartCoroutine(LoadRating()); });
        try
        {
            DeserializeServerResponse(ServerResponceType.UserTop, GameManagersScript.ExitGame, actions);

            for (int i = 0; i < CurrentUserTop.Length; i++)
            {
                if (CurrentUser.Name == CurrentUserTop[i].Name)
                {
                    LastRatingPosition = CurrentUserTop[i].Rate;
                }
            }
        }
        catch (ServerInteractionException e)
        {
            DgLog.Log($"<color=blue>[Server]</color> Error in LoadRating: {e.Message}");
        }

    }
    /// <summary>
    /// Retry callbacks wrap coroutines as UnityActions so they fit the retry lists passed to the
    /// error events.
    /// </summary>
    public static void TrySaveTutorialStep()
    {
        instance.StartCoroutine(SaveTutorialProgress());
    }

    public static void TryEndTutorial()
    {
        instance.StartCoroutine(EndTutorial());
    }

    /// <summary>
    /// Sends the chosen first city and clears SetFirstSity after the request returns; the reply is
    /// not parsed here.
    /// </summary>
    public static IEnumerator ChooseFirstUserCity(City city)
    {
        yield return instance.StartCoroutine(FirstCity(city.Abbreviation));
        setFirstSity = false;
    }

    /// <summary>
    /// The delay is in realtime seconds. StopSetCheckCoroutines can stop this coroutine before the
    /// check starts.
    /// </summary>
    public static IEnumerator LateCheckUserMoves(float seconds)
    {
        DgLog.Log($"<color=blue>[Server]</color> Start checking userMove");
        yield return new WaitForSecondsRealtime(seconds);
        DgLog.Log($"<color=blue>[Server]</color> Call checking userMove");
        yield return instance.StartCoroutine(CheckUserMove());
    }

    /// <summary>
    /// Overload that starts the session for CurrentLevel, which must be set.
    /// </summary>
    public static IEnumerator StartGameSession()
    {
        yield return instance.StartCoroutine(StartGameSession(CurrentLevel.Name));
    }

    /// <summary>
    /// Restarts the level. If a session is running on the server, it is first ended as lost, paid
    /// or not as LoseGame decides. The reply is then parsed as a GameSession, which also starts a
    /// user refresh, and the scene's GameSessionInitiator restarts. Without a running session only
    /// the local restart happens.
    /// </summary>
    public static IEnumerator RestartGameSession(int steps, string dataToSave, UnityAction closeAction = null, UnityAction tryAction = null)
    {
        List<UnityAction> actions = new List<UnityAction>();
        // The retry runs the full restart again with the same arguments.
        actions.Add(() => { instance.StartCoroutine(RestartGameSession(steps, dataToSave, closeAction, tryAction)); });
        if (CurrentGameSession!=null&&CurrentUser.InGame)
        {
            yield return instance.StartCoroutine(LoseGame(closeAction,tryAction));
            try
            {
                DeserializeServerResponse(ServerResponceType.GameSession, GameManagersScript.ExitGame, actions);
                FindObjectOfType<GameSessionInitiator>().Restart();
            }
            catch (ServerInteractionException e)
            {
                DgLog.Log($"<color=blue>[Server]</color> Error in RestartGameSession (ServerInt.LoseGame): {e.Message}");
            }
            catch (Exception e)
            {
                DgLog.Log($"<color=blue>[Server]</color> Error in RestartGameSession (ServerInt.LoseGame): {e.Message}");
                EventManager.onError.Call(0, e.Message, GameManagersScript.ExitGame, actions);
            }
            
        }
        else
        {
            FindObjectOfType<GameSessionInitiator>().Restart();
        }
    }
    
    /// <summary>
    /// Takes the step count and board data from the scene's MouseInputController. The retry calls
    /// RestartGame again, so it reads the current values afresh.
    /// </summary>
    public static void RestartGame()
    {
        MouseInputController mouseInputController = FindObjectOfType<MouseInputController>();
        instance.StartCoroutine(RestartGameSession(mouseInputController.step,mouseInputController.currentPositionData,GameManagersScript.ExitGame, ()=>{RestartGame();}));
        
    }

    public static IEnumerator ContinueCurrentGameSession()
    {
        yield return instance.StartCoroutine(ContinueGameSession());
    }

    public static IEnumerator SaveGame(int steps, string dataToSave, UnityAction closeAction = null, UnityAction tryAction = null)
    {

        yield return instance.StartCoroutine(SaveGameSession(steps, dataToSave,closeAction,tryAction));
    }

    /// <summary>
    /// A continued session ends through the paid win endpoint, any other through the normal one.
    /// CurrentGameSession must be set.
    /// </summary>
    public static IEnumerator WinGame(UnityAction closeAction = null, UnityAction tryAction = null)
    {
        if (CurrentGameSession.IsContinued)
        {
            yield return instance.StartCoroutine(PayWinGameSession(closeAction,tryAction));
        }
        else
        {       
            yield return instance.StartCoroutine(WinGameSession(closeAction,tryAction));
        }
    }

    /// <summary>
    /// Same choice as WinGame, for a loss.
    /// </summary>
    public static IEnumerator LoseGame(UnityAction closeAction = null, UnityAction tryAction = null)
    {
        if (CurrentGameSession.IsContinued)
        {
            yield return instance.StartCoroutine(PayLoseGameSession(closeAction,tryAction));
        }
        else
        {       
            yield return instance.StartCoroutine(LoseGameSession(closeAction,tryAction));
        }
    }

    public static void TryGetUser()
    {
        instance.StartCoroutine(GetUser());
    }

    public static void TryCheckUserMove()
    {
        instance.StartCoroutine(CheckUserMove());
    }

    /// <summary>
    /// Runs after a skipped move. It waits for the user refresh, stops any pending arrival check
    /// and cancels the city-ready notification, then raises onUserSkipArrive.
    /// </summary>
    static IEnumerator SkipUserArrived()
    {
        yield return instance.StartCoroutine(GetUser());
        StopSetCheckCoroutines();
        setCheckCoroutines.Clear();
        UNotifications.Cancel(UNotifications.CityReady);
        EventManager.onUserSkipArrive.Call();
    }

    /// <summary>
    /// Stops each listed coroutine on the instance and empties the list; with an empty list it does
    /// nothing.
    /// </summary>
    static void StopSetCheckCoroutines()
    {
        for (int i = 0; i < setCheckCoroutines.Count; i++)
        {
            instance.StopCoroutine(setCheckCoroutines[i]);
            DgLog.Log($"<color=blue>[Server]</color> Coroutine {setCheckCoroutines[i]} is stoped");
        }
        setCheckCoroutines.Clear();
    }

    /// <summary>
    /// Places a new user in the tutorial city, parses the reply as a user and starts GetUser. The
    /// retry runs the whole method again.
    /// </summary>
    public static IEnumerator SetNewUserInTutorCity()
    {
        yield return instance.StartCoroutine(FirstCity(GameManagersScript.PuzzlandTutorCityAbbr));
        List<UnityAction> actions = new List<UnityAction>();
        actions.Add(TrySetFirstCityAgain);
        try
        {
            DeserializeServerResponse(ServerResponceType.User, GameManagersScript.ExitGame, actions);
            instance.StartCoroutine(GetUser());
        }
        catch (ServerInteractionException e)
        {
            DgLog.Log($"<color=blue>[Server]</color> Error in SetNewUserInTutorCity: {e.Message}");
        }
        catch (Exception e)
        {
            DgLog.Log($"<color=blue>[Server]</color> Error in SetNewUserInTutorCity: {e.Message}");
            EventManager.onError.Call(0, e.Message, GameManagersScript.ExitGame, actions);
        }
    }

    static void TrySetFirstCityAgain()
    {
        instance.StartCoroutine(SetNewUserInTutorCity());
    }
    #endregion

    void OnApplicationPause ( bool  pause  ){
    }
    
    
    
    /// <summary>
    /// Finishes the tutorial, parses the reply as a user and refreshes it. TryCompleteTutorial runs
    /// it again.
    /// </summary>
    public static IEnumerator TutorialComplete()
    {
        yield return instance.StartCoroutine(FinishTutorial());
        
       
        List<UnityAction> actions = new List<UnityAction>();
        actions.Add(TryCompleteTutorial);
        try
        {
            DeserializeServerResponse(ServerResponceType.User, GameManagersScript.ExitGame, actions);
            instance.StartCoroutine(GetUser());
        }
        catch (ServerInteractionException e)
        {
            DgLog.Log($"<color=blue>[Server]</color> Error in TutorialComplete: {e.Message}");
        }
        catch (Exception e)
        {
            DgLog.Log($"<color=blue>[Server]</color> Error in TutorialComplete: {e.Message}");
            EventManager.onError.Call(0, e.Message, GameManagersScript.ExitGame, actions);
        }
    }
    
    public static void TryCompleteTutorial()
    {
        instance.StartCoroutine(TutorialComplete());
    }
}
