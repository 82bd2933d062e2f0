/*
 * Boots a new device into the album and drives ads, analytics, notifications, sharing, the version
 * check, patch notes and scene-only components through the game's own calls, then asserts on the
 * text they write. Each test instance redirects Console.Error to a synchronized StringWriter in
 * its constructor and restores it in Dispose, and Log reads everything written so far. BootToAlbum
 * also turns on DgLog's console logging through reflection. Some tests start a GameServerHost of
 * their own on a free port and pass its address, keeping their data apart from the shared server.
 */
using System.Collections;
using System.Reflection;
using GameServer;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// The jobs that reach a service these machines lack (ads, analytics, notifications, share, the version
/// check), the patch notes and the scene-only components, through the game's own code on the stand-ins.
/// The stand-ins answer in the log, which these tests read.
/// </summary>
public class ServicesTests : IDisposable
{
    /// <summary>
    /// xUnit builds a new instance for each test, so every test starts with an empty log.
    /// </summary>
    readonly StringWriter log = new StringWriter();
    /// <summary>
    /// The process's error writer is kept so that Dispose can put it back.
    /// </summary>
    readonly TextWriter stderr = Console.Error;

    public ServicesTests()
    {
        // Synchronized serializes writes, so lines written from any thread go into the log whole.
        Console.SetError(TextWriter.Synchronized(log));
    }

    public void Dispose()
    {
        Console.SetError(stderr);
        // Clearing GAME_ADS_NO_FILL keeps one test's no-fill setting from reaching the next test
        // in the same process.
        Environment.SetEnvironmentVariable("GAME_ADS_NO_FILL", null);
    }

    string Log => log.ToString();

    /// <summary>A new player in the tutorial city's album, with the game's own log on (as player/ turns it on).</summary>
    static void BootToAlbum(string device, string server = null)
    {
        Harness.NewDevice(device, server);
        // Reflection sets the private static flag. If the field were renamed, GetField would
        // return null and SetValue would throw a NullReferenceException.
        typeof(DgLog).GetField("enableLoggingToConsole", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, true);
        Harness.Launch();
        Assert.True(Harness.RunUntil(() => Harness.Scene == "Album", 30));
        Harness.Frames(10);
    }

    /// <summary>
    /// Runs a request coroutine to its end and then parses its reply as the given response type.
    /// </summary>
    static void Serve(IEnumerator request, ServerResponceType type)
    {
        Harness.Run(ServerInteractionScript.instance, request);
        ServerInteractionScript.DeserializeServerResponse(type);
    }

    [Fact]
    public void PromoButtonShowsAnInterstitialThatReloadsOnClose()
    {
        BootToAlbum("promo");
        // The interstitial loads on its own after boot, and the button is pressed only once it is
        // ready.
        Assert.True(Harness.RunUntil(() => ADManager.IsInterstitialLoaded, 5));

        GameObject.Find("UI/PromoButton").GetComponent<Button>().onClick.Invoke();

        // After the ad is shown and closed, a new one has to be loaded again within 5 seconds.
        Assert.True(Harness.RunUntil(() => Log.Contains("[Ads stand-in] Interstitial shown") && ADManager.IsInterstitialLoaded, 5));
        Assert.Contains("[Analytics stand-in] ad ; unmotivated ; request ; 0", Log);
        Assert.Contains("[Metrics stand-in] ad {unmotivated: request}", Log);

        // The reloaded ad is kept when a level's start loads the ads again.
        ADManager.LoadBothSafe();
        // LoadBothSafe is checked at once, with no frame in between, so the already loaded
        // interstitial must still count as loaded.
        Assert.True(ADManager.IsInterstitialLoaded);
    }

    [Fact]
    public void RewardedVideoRewardsWhenLoadedAndTakesTheFailedPathWhenNoAdFills()
    {
        BootToAlbum("rewarded");
        Assert.True(Harness.RunUntil(() => ADManager.IsRewardedVideoLoaded, 5));
        MonoBehaviour host = SceneManagerScript.instance;
        var outcomes = new List<string>();

        // Outcomes are recorded as strings. Two extra frames after the first outcome let any later
        // callback show up, so the assertion proves that exactly one callback ran.
        ADManager.TryShowRewardedVideo(host, () => outcomes.Add("rewarded"), () => outcomes.Add("closed"), () => outcomes.Add("failed"), Utils.Ref(false), 10);
        Assert.True(Harness.RunUntil(() => outcomes.Count > 0, 5));
        Harness.Frames(2);
        Assert.Equal(new[] { "rewarded" }, outcomes);
        Assert.DoesNotContain("[Metrics stand-in] ad {motivated: aborted}", Log);

        // Online, but the network has no ad: the load fails, the shadow goes and the failed callback runs.
        Environment.SetEnvironmentVariable("GAME_ADS_NO_FILL", "1");
        outcomes.Clear();
        ADManager.TryShowRewardedVideo(host, () => outcomes.Add("rewarded"), () => outcomes.Add("closed"), () => outcomes.Add("failed"), Utils.Ref(false), 10);
        // The loading overlay is under ModalCanvas right after the call. After the failure it must
        // be gone, and the failure is reported to metrics.
        Assert.NotNull(GameObject.Find("ModalCanvas/Loading(Clone)"));
        Assert.True(Harness.RunUntil(() => outcomes.Count > 0, 5));
        Harness.Frames(2);
        Assert.Equal(new[] { "failed" }, outcomes);
        Assert.Null(GameObject.Find("ModalCanvas/Loading(Clone)"));
        Assert.Contains("[Metrics stand-in] ad {motivated: failed}", Log);
    }

    [Fact]
    public void TapsCarryTheScenesLoadedAndTheWindowsOpenedSinceTheLastTapToTheMetricsStandIn()
    {
        BootToAlbum("taps");
        // Registration is logged with two empty fields and a 0.
        Assert.Contains("[Analytics stand-in] register ;  ;  ; 0", Log);
        // An info window is opened with a message before the tap.
        ModalWindowsManager.CreateModalWindow(ModalWindowsType.InfoModal, null,
            new Dictionary<ModalWindowsParameters, object> { { ModalWindowsParameters.Message, "hello" } });
        Harness.Frames(5);

        Input.SimulateTap(new Vector2(100f, 200f));
        Harness.Frames(3);

        // The line is the first log line that starts with the metrics prefix followed by this
        // player's uid. If none exists, First throws.
        string bundle = Log.Split('\n').First(l => l.StartsWith("[Metrics stand-in] ut {" + ServerInteractionScript.uid));
        // The bundle must hold a scene entry with i 2, a window entry naming Info, and the tap's
        // coordinates 100 and 200.
        Assert.Contains("\"t\":\"sl\",\"d\":{\"i\":2}", bundle);
        Assert.Contains("\"t\":\"mo\",\"d\":{\"n\":\"Info\"}", bundle);
        Assert.Contains("\"t\":\"td\",\"d\":{\"x\":100,\"y\":200}", bundle);

        // In the level the scene event carries the level's kind.
        GameObject.FindGameObjectWithTag("startlevel").GetComponent<Button>().onClick.Invoke();
        Assert.True(Harness.RunUntil(() => Harness.Scene == "GameLevel", 30));
        Input.SimulateTap(new Vector2(100f, 200f));
        Harness.Frames(3);
        // The doubled braces in the interpolated string are literal. For a level type whose int
        // value is 2, the expected text reads "t":"sl","d":{"i":3,"lt":2}.
        Assert.Contains($"\"t\":\"sl\",\"d\":{{\"i\":3,\"lt\":{(int)ServerInteractionScript.CurrentLevel.Type}}}", Log);
    }

    [Fact]
    public void EnergyRunningOutSchedulesBothRemindersOnThisPlatformsLogPath()
    {
        BootToAlbum("energy");
        string level = ServerInteractionScript.Levels[0].Name;
        // Ten sessions on the first level are started and lost, and the energy check that follows
        // expects this to spend all of it.
        for (int i = 0; i < 10; i++)
        {
            Serve(ServerInteractionScript.StartGameSession(level), ServerResponceType.GameSession);
            Harness.Run(ServerInteractionScript.instance, ServerInteractionScript.LoseGameSession());
        }

        // GetUser refreshes CurrentUser after the losses.
        Harness.Run(ServerInteractionScript.instance, ServerInteractionScript.GetUser());

        Assert.Equal(0, ServerInteractionScript.CurrentUser.Energy);
        DateTime serverNow = DateTime.UtcNow - ServerInteractionScript.TimeOffcet;
        // The delays are counted from the server's current minute. At minute 20, reminder 1 is due
        // in (60 - 20) * 60 = 2400 seconds and reminder 2 in (180 - 20) * 60 = 9600 seconds.
        Assert.Contains($"[UNotifications] (Send) id:1, delay: {(60 - serverNow.Minute) * 60}, title: \"PuzzLand\"", Log);
        Assert.Contains($"[UNotifications] (Send) id:2, delay: {(180 - serverNow.Minute) * 60},", Log);
        // On this platform the notification call ends in the wrong-platform log line.
        Assert.Contains("[UNotifications] Wrong platform for Push Notifications!", Log);
    }

    [Fact]
    public void FacebookShareOfATopResultAnswersAndTheShareBonusFollows()
    {
        // A server of its own: this win with no moves would lead the shared server's level ranking.
        using var server = GameServerHost.Start(0);
        BootToAlbum("share", server.Urls.First().TrimEnd('/'));
        Serve(ServerInteractionScript.StartGameSession(ServerInteractionScript.Levels[0].Name), ServerResponceType.GameSession);
        Serve(ServerInteractionScript.WinGameSession(), ServerResponceType.GameSession);
        Harness.Run(ServerInteractionScript.instance, ServerInteractionScript.GetUser());
        // gems is read after the win, so the only later change to hard coins is the share bonus.
        int gems = ServerInteractionScript.CurrentUser.HardCoin;

        // The share window is created under the main UI canvas.
        GameObject window = ModalWindowsManager.CreateModalWindow(ModalWindowsType.ShareModal, GameObject.FindGameObjectWithTag("MainUICanvas").transform);
        var share = window.GetComponent<ShareModal>();
        Assert.True(Harness.RunUntil(() => share.isInitiated, 10));
        share.FacebookShareClick();

        // Unity's overloaded == makes a destroyed GameObject equal null, so this waits for the
        // window to be destroyed.
        Assert.True(Harness.RunUntil(() => window == null, 10));
        Assert.Contains("[Share stand-in] Feed share: PuzzLand", Log);
        Harness.Run(ServerInteractionScript.instance, ServerInteractionScript.GetUser());
        // The share adds exactly 5 hard coins.
        Assert.Equal(gems + 5, ServerInteractionScript.CurrentUser.HardCoin);
    }

    [Fact]
    public void PatchNotesShowOnTheWorldMapOnceAVersion()
    {
        BootToAlbum("patch");
        Harness.Run(ServerInteractionScript.instance, ServerInteractionScript.FinishTutorial());
        // The tutorial is finished on the server and its flag is also turned off locally before
        // the world map loads.
        GameManagersScript.EnableTutorial = false;

        SceneManagerScript.instance.StartCoroutine(SceneManagerScript.LoadScene(Scenes.WorldMap));
        Assert.True(Harness.RunUntil(() => Harness.Scene == "WorldMap", 30));
        Harness.Frames(10);
        var notes = Object.FindObjectOfType<ErrorModalScript>();
        // The header joins the localized header, ": " and Application.version.
        Assert.Equal(GameManagersScript.Localization.info_PatchNoteHeader + ": " + Application.version, notes.headerText.text);
        Assert.Equal(PatchNoteText.PatchNoteTextString, notes.errorTextBox.text);

        // The relaunch keeps the same device environment. Its second visit to the world map must
        // show no patch notes, so the record of the first showing outlives the engine reset.
        Engine.Reset();
        Harness.Launch();
        Assert.True(Harness.RunUntil(() => Harness.Scene == "Album", 30));
        SceneManagerScript.instance.StartCoroutine(SceneManagerScript.LoadScene(Scenes.WorldMap));
        Assert.True(Harness.RunUntil(() => Harness.Scene == "WorldMap", 30));
        Harness.Frames(10);
        Assert.Null(Object.FindObjectOfType<ErrorModalScript>());
    }

    [Fact]
    public void AnOutdatedGameShowsTheUpdateWindowWhoseButtonOpensTheStoreAndQuits()
    {
        string data = Path.Combine(Path.GetTempPath(), "game-tests", "data-" + Guid.NewGuid().ToString("N") + ".json");
        Directory.CreateDirectory(Path.GetDirectoryName(data));
        // The version is raised by exact text replacement. If data.json spelled the version
        // differently, nothing would be replaced and actualGameVersion would stay 1.0.
        File.WriteAllText(data, File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json")).Replace("\"version\": \"1.0\"", "\"version\": \"1.1\""));
        using var server = GameServerHost.Start(0, data);
        BootToAlbum("outdated", server.Urls.First().TrimEnd('/'));
        bool quit = false;
        // quitting records that the game asked the application to quit.
        Application.quitting += () => quit = true;

        SceneManagerScript.instance.StartCoroutine(SceneManagerScript.LoadScene(Scenes.WorldMap));
        Assert.True(Harness.RunUntil(() => Object.FindObjectOfType<ErrorModalScript>() != null, 30));
        var window = Object.FindObjectOfType<ErrorModalScript>();
        Assert.Equal("1.1", ServerInteractionScript.actualGameVersion);
        Assert.Equal(GameManagersScript.Localization.invalidGameVersion_WindowText, window.errorTextBox.text);
        Assert.Equal(GameManagersScript.Localization.invalidGameVersion_UpdateButton, window.tryButtonText.text);
        // The scene stays Loading for thirty frames while the update window is open.
        Harness.Frames(30);
        Assert.Equal("Loading", Harness.Scene);

        // The update button opens the store page for Application.identifier and quits.
        window.tryAgainButton.onClick.Invoke();
        Assert.Contains("Application.OpenURL market://details?id=" + Application.identifier, Log);
        Assert.True(quit);
    }

    [Fact]
    public void AVersionCheckThatCannotReachTheServerReadsNoOtherReply()
    {
        using var server = GameServerHost.Start(0);
        BootToAlbum("offline", server.Urls.First().TrimEnd('/'));
        // The server is stopped after boot, so the version request finds nobody listening.
        server.StopAsync().Wait();

        Harness.Run(ServerInteractionScript.instance, ServerInteractionScript.GetVersion());

        // The failure is logged without a stack trace from GetVersion, and the game keeps treating
        // its version as current.
        Assert.Contains("Server does not respond", Log);
        Assert.DoesNotContain("at ServerInteractionScript.GetVersion", Log);
        Assert.True(ServerInteractionScript.isActualGameVersion);
    }

    [Fact]
    public void TheAlbumRunsItsPlanetAnimation()
    {
        BootToAlbum("extras");
        Image planet = GameObject.Find("UI/LowerPanel/PlanetButton").GetComponent<Image>();
        string first = planet.sprite.name;

        // The planet's sprite has to change within 2 seconds, and each frame's sprite name is 00
        // followed by two digits.
        Assert.True(Harness.RunUntil(() => planet.sprite.name != first, 2));
        Assert.Matches("^00[0-9]{2}$", planet.sprite.name);
    }

    [Fact]
    public void ThePrototypeSceneRunsTheCubeModeTheCellBakeAndTheWindowsThatNoCodeOpens()
    {
        Harness.NewDevice("prototype");
        Harness.Launch("Prototype");
        Harness.Frames(2);
        Camera camera = Camera.main;
        // The held row is read from CubeMode's private friends list through reflection. The list
        // changes during the drag, so it is sampled frame by frame.
        var friends = (List<GameObject>)typeof(CubeMode).GetField("friends", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Object.FindObjectOfType<CubeMode>());
        GameObject start = GameObject.Find("CellSprite(Clone) 10");
        Vector2 from = camera.WorldToScreenPoint(start.transform.position);

        // A drag to the right takes the whole row of the held tile, and the release lets it go.
        Input.SimulateDrag(from, from + new Vector2(200f, 0f));
        var row = new List<GameObject>();
        for (int i = 0; i < 8; i++)
        {
            Harness.Frames(1);
            // Only a snapshot larger than the one held so far replaces it. The largest row seen
            // during the eight frames survives the release that empties the list.
            row = friends.Count > row.Count ? new List<GameObject>(friends) : row;
        }
        Harness.Frames(2);
        // Range(7, 7) gives the cells 7 to 13, the row that holds the dragged cell 10. Names are
        // sorted on both sides, so the order in which cells joined does not matter.
        Assert.Equal(Enumerable.Range(7, 7).Select(i => "CellSprite(Clone) " + i).OrderBy(n => n), row.Select(c => c.name).OrderBy(n => n));
        Assert.Empty(friends);

        // A click on the test cell unbakes and bakes it: in its place, it is fixed there again.
        GameObject cell = GameObject.Find("TestCell");
        Input.SimulateTap(camera.WorldToScreenPoint(cell.transform.position));
        Harness.Frames(3);
        // After the unbake and bake, blockInput on the cell's CellOptions is back on.
        Assert.True(cell.GetComponent<CellOptions>().blockInput);

        // The facts panel steps through its facts both ways and wraps; it counts as an open window until closed.
        Text fact = GameObject.Find("ModalCanvas/InfoModalWindow/FactText").GetComponent<Text>();
        GameObject.Find("ModalCanvas/InfoModalWindow/LeftButton").GetComponent<Button>().onClick.Invoke();
        // The asserted texts depend on the panel's fact list: one press of Left shows fact2, and
        // two presses of Right after that show fact6.
        Assert.Equal("fact2", fact.text);
        GameObject.Find("ModalCanvas/InfoModalWindow/RightButton").GetComponent<Button>().onClick.Invoke();
        GameObject.Find("ModalCanvas/InfoModalWindow/RightButton").GetComponent<Button>().onClick.Invoke();
        Assert.Equal("fact6", fact.text);
        // The panel counts as an open modal window until Close and one frame have run.
        Assert.True(ModalWindowsManager.isModalWindowActive);
        GameObject.Find("ModalCanvas/InfoModalWindow/CloseButton").GetComponent<Button>().onClick.Invoke();
        Harness.Frames(1);
        Assert.False(ModalWindowsManager.isModalWindowActive);

        // The dialog's call: its header, and of its two actions only the first closes it.
        Assert.Equal("Prototype dialog", GameObject.Find("ModalCanvas/UIModalWindow/HeaderText").GetComponent<Text>().text);
        // ModalButton 1 logs its click and leaves the dialog open. ModalButton 0 logs OK and
        // destroys it, so Find then returns null.
        GameObject.Find("ModalCanvas/UIModalWindow/ModalButton 1").GetComponent<Button>().onClick.Invoke();
        Harness.Frames(1);
        Assert.Contains("[Prototype] More clicked", Log);
        GameObject.Find("ModalCanvas/UIModalWindow/ModalButton 0").GetComponent<Button>().onClick.Invoke();
        Harness.Frames(1);
        Assert.Contains("[Prototype] OK clicked", Log);
        Assert.Null(GameObject.Find("ModalCanvas/UIModalWindow"));
    }

    [Fact]
    public void HelpersThatNothingCallsWorkWhenCalled()
    {
        BootToAlbum("helpers");
        string file = Path.Combine(Application.persistentDataPath, "picture.png");
        // A 6 by 4 texture is written as a PNG into the game's data folder for the loader to read
        // back.
        File.WriteAllBytes(file, new Texture2D(6, 4).EncodeToPNG());
        Texture2D loaded = null;
        string pickError = null;

        Harness.Run(SceneManagerScript.instance, new MultiThreadTextureLoader().LoadTexture(file, texture => loaded = texture));
        // Show is followed by the assertion with no frame in between, so it has to call its error
        // callback before it returns.
        selrorex.Utils.IOSImagePicker.Show(texture => pickError = "picked", message => pickError = message);

        Assert.Equal((6, 4), (loaded.width, loaded.height));
        Assert.Equal("No image picker on this device", pickError);
    }
}
