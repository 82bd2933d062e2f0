/*
 * Plays a real level to its end. Each test boots a new device, finishes the tutorial on the
 * server, relaunches into the album and starts the first level. It then calls Win or Lose on the
 * level's MouseInputController. The tests press the end windows' own buttons and check the
 * session, the currencies and the scene that the game and server settle on. Every wait goes
 * through Harness.RunUntil, so a window that never appears fails an assertion after its timeout
 * instead of hanging the run.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// The level's end on a real level started from the album of a player past the tutorial: the game's own
/// MouseInputController raises the win or the loss, GameEndingManager and the end windows take over.
/// </summary>
public class LevelEndTests
{
    /// <summary>A player past the tutorial who has started the album's first level; returns the input controller.</summary>
    static MouseInputController Playing(string device)
    {
        // NewDevice gives a new device id and data folder, so the server sees a player it has
        // never met.
        Harness.NewDevice(device);
        Harness.Launch();
        Assert.True(Harness.RunUntil(() => Harness.Scene == "Album", 30));
        // FinishTutorial runs as a coroutine on the already loaded
        // ServerInteractionScript.instance. The engine reset and second launch that follow keep
        // the same GAME_DEVICE_ID, so the relaunched game reads the same player with the tutorial
        // done, which the EnableTutorial check confirms.
        Harness.Run(ServerInteractionScript.instance, ServerInteractionScript.FinishTutorial());
        Engine.Reset();
        Harness.Launch();
        Assert.True(Harness.RunUntil(() => Harness.Scene == "Album", 30));
        Assert.False(GameManagersScript.EnableTutorial);
        // The button is pressed through its own onClick listeners. The path must match the scene's
        // hierarchy: otherwise Find returns null and GetComponent throws a NullReferenceException.
        GameObject.Find("UI/LowerPanel/StartLevelButton").GetComponent<Button>().onClick.Invoke();
        // Waiting for InGame as well as the scene name means the user is marked as playing, not
        // only that GameLevel has loaded.
        Assert.True(Harness.RunUntil(() => Harness.Scene == "GameLevel" && ServerInteractionScript.CurrentUser.InGame, 30));
        Harness.Frames(30);
        return Object.FindObjectOfType<MouseInputController>();
    }

    /// <summary>
    /// Polls until an object of type T exists and passes ready, for example isInitiated on a window
    /// that fills itself in over several frames. It fails with the type's name after 30 seconds.
    /// The object is looked up again for the return value.
    /// </summary>
    static T Shown<T>(Func<T, bool> ready) where T : MonoBehaviour
    {
        Assert.True(Harness.RunUntil(() => Object.FindObjectOfType<T>() is T w && ready(w), 30), typeof(T).Name + " not shown");
        return Object.FindObjectOfType<T>();
    }

    static string TextAt(string path) => GameObject.Find(path).GetComponent<Text>().text;

    /// <summary>Wins and closes the rate window that the first win opens; returns the win window.</summary>
    static UIWinModalWindowController Won(MouseInputController mic)
    {
        // The first win also opens the GoogleVote rate window. It is closed with CloseWindow(1),
        // and the wait until no GoogleVote remains lets callers use the win window with the rate
        // window already destroyed.
        mic.Win();
        UIWinModalWindowController win = Shown<UIWinModalWindowController>(w => w.isInitiated);
        GoogleVote vote = Shown<GoogleVote>(v => true);
        vote.CloseWindow(1);
        Assert.True(Harness.RunUntil(() => Object.FindObjectOfType<GoogleVote>() == null));
        return win;
    }

    [Fact]
    public void WinSavesTheSessionAndShowsTheResultStarsAndRating()
    {
        MouseInputController mic = Playing("win");

        UIWinModalWindowController win = Won(mic);

        // After the win the user is no longer in a level, and the stored session result is what
        // the win window has to display.
        Assert.False(ServerInteractionScript.CurrentUser.InGame);
        GameSessionResult result = ServerInteractionScript.CurrentGameSession.Result;
        Assert.Equal(3, result.stars);
        // The loot text and the doubling offer both show the session's soft coins with a plus
        // sign, for example "+40" for a result of 40.
        Assert.Equal("+" + result.softCoin, win.LootText.text);
        Assert.Equal("+" + result.softCoin, win.getX2Text.text);
        // The balance must end at 300 plus the session's soft coins, so a result of 40 leaves 340.
        // Any other change to soft coins between the launch and the win would break this equality.
        Assert.Equal(300 + result.softCoin, ServerInteractionScript.CurrentUser.SoftCoin);
        // A star counts as shown when its child named Star is active. This may take several
        // frames, so the check is polled.
        Assert.True(Harness.RunUntil(() => win.stars.All(s => s.transform.Find("Star").gameObject.activeSelf)));
        // The player's row among the table's (other players of the shared server may rank around it).
        Func<RatingModalElementScript, string> shown = r => string.Concat(r.airportTextController.GetComponentsInChildren<AirportText>()
            .Select(l => l.transform.Find("Content/Text").GetComponent<Text>().text)).Trim();
        // Each rating row's name is built from the texts of its AirportText children, concatenated
        // and trimmed. The check passes once any row spells the current user's name, whatever its
        // rank.
        Assert.True(Harness.RunUntil(() => Object.FindObjectsOfType<RatingModalElementScript>().Any(r => shown(r) == ServerInteractionScript.CurrentUser.Name)));
        Assert.NotNull(Object.FindObjectOfType<MedalScript>());

        // Reload after a first win goes through the first-win bonus window. Closing that window
        // without claiming reloads the level through the Loading scene, and the last wait checks
        // that the user is playing in GameLevel again.
        win.ReloadButtonClick();
        FirstWinBonusModalWindow bonus = Shown<FirstWinBonusModalWindow>(b => b.isInitiated);
        bonus.CloseWindow();
        Assert.True(Harness.RunUntil(() => Harness.Scene == "Loading"));
        Assert.True(Harness.RunUntil(() => Harness.Scene == "GameLevel" && ServerInteractionScript.CurrentUser.InGame, 30));
    }

    [Fact]
    public void FirstWinRouletteStopsOnThePrizeAndClaimingPaysOnlyOnce()
    {
        MouseInputController mic = Playing("bonus");
        UIWinModalWindowController win = Won(mic);
        // before holds the user as it stands after the win and before the claim, for comparing
        // currencies once the prize is paid.
        User before = ServerInteractionScript.CurrentUser;

        // Closing the win window, rather than reloading it, also brings up the first-win bonus
        // window.
        win.CloseButtonClick();
        FirstWinBonusModalWindow bonus = Shown<FirstWinBonusModalWindow>(b => b.isInitiated);
        // The first CatchButtonClick starts the roulette. The wait ends when claimText turns into
        // the localized claim text, after which the highlighted item is checked.
        bonus.CatchButtonClick();
        Assert.True(Harness.RunUntil(() => bonus.claimText.text == GameManagersScript.Localization.dailyModal_claimText));
        // FirstBonusItems marks the prize with Prize. After the spin exactly one container has its
        // second background active, and it is the one at the prize's index. If no item had Prize,
        // FindIndex would return -1 and the indexing would throw.
        int prize = Array.FindIndex(ServerInteractionScript.FirstBonusItems, i => i.Prize);
        Assert.Equal(1, bonus.itemContainers.Count(s => s.backgrounds[1].activeSelf));
        Assert.True(bonus.itemContainers[prize].backgrounds[1].activeSelf);
        // A second press while the claim is on its way sends nothing more (the server would refuse it).
        bool refused = false;
        bonus.CatchButtonClick();
        bonus.CatchButtonClick();
        Assert.True(Harness.RunUntil(() =>
        {
            // The |= keeps a sighting from any polled frame, so an error window that opens and
            // closes before the album loads still fails the test.
            refused |= Object.FindObjectOfType<ErrorModalScript>() != null;
            return Harness.Scene == "Album";
        }, 30));
        Assert.False(refused);

        User after = ServerInteractionScript.CurrentUser;
        // The three differences are summed, so the prize may be paid in soft coins, hard coins or
        // energy. For a prize of 50 soft coins the sum is 50 + 0 + 0, provided nothing else moved
        // the balances in between.
        Assert.Equal(ServerInteractionScript.FirstBonusItems[prize].Value,
            after.SoftCoin - before.SoftCoin + after.HardCoin - before.HardCoin + after.Energy - before.Energy);

        // A second win the same day, on the album's second level: its stars open Riverbend, which the
        // window announces; Next goes straight on, with no roulette.
        Input.SimulateTap(Camera.main.WorldToScreenPoint(GameObject.Find("IndicatorPoints/IndicatorPoint1").transform.position));
        Harness.Frames(30);
        GameObject.Find("UI/LowerPanel/StartLevelButton").GetComponent<Button>().onClick.Invoke();
        Assert.True(Harness.RunUntil(() => Harness.Scene == "GameLevel" && ServerInteractionScript.CurrentUser.InGame, 30));
        Harness.Frames(30);
        Object.FindObjectOfType<MouseInputController>().Win();
        win = Shown<UIWinModalWindowController>(w => w.isInitiated);
        Assert.True(win.newCityPanel.activeSelf);
        // The rate window came with the player's first win only, so this win must not bring it.
        Assert.Null(Object.FindObjectOfType<GoogleVote>());
        win.CloseButtonClick();
        Assert.True(Harness.RunUntil(() => Harness.Scene == "Album", 30));
        // IsFirst is false for this session, which matches the win window leading straight back to
        // the album without the roulette.
        Assert.False(ServerInteractionScript.CurrentGameSession.IsFirst);
    }

    [Fact]
    public void RateWindowOnceAfterAWinAndFewStarsSendAReview()
    {
        MouseInputController mic = Playing("rate");
        mic.Win();
        GoogleVote vote = Shown<GoogleVote>(v => true);
        // The rate window is up right after the win, and the settings flag that records it as
        // shown is already set.
        Assert.True(GameManagersScript.Settings.isRateModalShown);

        vote.OpenSecondFrame();
        Assert.True(Harness.RunUntil(() => GameObject.Find("SecondFrame") != null));
        // Selection(1) leads to the ThirdFrame and its review field. The field's text is set
        // directly before SendFeedback sends it.
        vote.Selection(1);
        Assert.True(Harness.RunUntil(() => GameObject.Find("ThirdFrame") != null));
        GameObject.Find("ThirdFrame/ReviewField").GetComponent<InputField>().text = "Too many steps";
        vote.SendFeedback();
        Assert.True(Harness.RunUntil(() => Object.FindObjectOfType<GoogleVote>() == null));
        // Sending the review closes the window and must leave no server error behind.
        Assert.False(ServerInteractionScript.IsError);
    }

    [Fact]
    public void TheThirdStarOpensTheStorePageAndClosesTheRateWindow()
    {
        Playing("rate3").Win();
        GoogleVote vote = Shown<GoogleVote>(v => true);

        vote.OpenSecondFrame();
        Assert.True(Harness.RunUntil(() => GameObject.Find("SecondFrame") != null));
        // Selection(2) is the third star: the window must close within 5 seconds without reaching
        // the review frame.
        vote.Selection(2);
        Assert.True(Harness.RunUntil(() => Object.FindObjectOfType<GoogleVote>() == null, 5));
    }

    [Fact]
    public void LoseSavesThenContinueWithGemsGivesTheLevelsStepsAndPlayGoesOn()
    {
        MouseInputController mic = Playing("lose");
        // gems and limit are read before losing, so they can be compared with the values after the
        // paid continue.
        int gems = ServerInteractionScript.CurrentUser.HardCoin, limit = mic.stepstart;

        mic.Lose();
        LoseModalScript lose = Shown<LoseModalScript>(l => l.isInitiated);
        // The lose window shows the level's ContinueCost with a minus sign and its ContinueSteps
        // with a plus sign.
        Assert.Equal("-" + ServerInteractionScript.CurrentLevel.ContinueCost, lose.gemTextBox.text);
        Assert.Equal("+" + ServerInteractionScript.CurrentLevel.ContinueSteps, lose.stepsCostTextBox.text);
        lose.ContinueClick();

        Assert.True(Harness.RunUntil(() => Object.FindObjectOfType<LoseModalScript>() == null));
        // The balance is checked only once the window is gone. For example, 20 gems and a cost of
        // 10 must leave 10.
        Assert.Equal(gems - ServerInteractionScript.CurrentLevel.ContinueCost, ServerInteractionScript.CurrentUser.HardCoin);
        Assert.True(ServerInteractionScript.CurrentGameSession.IsContinued);
        Assert.False(mic.isDefeat);
        // The step limit grows by ContinueSteps: a limit of 30 with 5 continue steps becomes 35.
        Assert.Equal(limit + ServerInteractionScript.CurrentLevel.ContinueSteps, mic.stepstart);
    }

    [Fact]
    public void ContinueWithoutGemsOffersTheStoreAndNoGivesUp()
    {
        MouseInputController mic = Playing("nogems");
        mic.Lose();
        LoseModalScript lose = Shown<LoseModalScript>(l => l.isInitiated);
        // HardCoin is zeroed only after the window is initiated. The window therefore shows the
        // real cost, while ContinueClick finds no gems.
        ServerInteractionScript.CurrentUser.HardCoin = 0;

        lose.ContinueClick();
        ErrorModalScript info = Shown<ErrorModalScript>(e => true);
        Assert.Equal(GameManagersScript.Localization.info_notEnoughGems, info.errorTextBox.text);
        Assert.Equal(GameManagersScript.Localization.commonModal_buyFood, info.tryButtonText.text);
        // Ten frames give any continue request time to go out before the session is checked as not
        // continued.
        Harness.Frames(10);
        Assert.False(ServerInteractionScript.CurrentGameSession.IsContinued);

        lose.NoClick();
        Assert.True(Harness.RunUntil(() => Harness.Scene == "Album", 30));
        Assert.False(ServerInteractionScript.CurrentUser.InGame);
    }

    [Fact]
    public void YesRestartsTheLevelOrShowsTheTiredWindowWithoutEnergy()
    {
        MouseInputController mic = Playing("yes");
        mic.Lose();
        LoseModalScript lose = Shown<LoseModalScript>(l => l.isInitiated);
        // Energy is written through reflection. At 0, Yes opens TiredModalWindow and leaves the
        // player in the level.
        typeof(User).GetProperty(nameof(User.Energy)).SetValue(ServerInteractionScript.CurrentUser, 0);
        lose.YesClick();
        Assert.True(Harness.RunUntil(() => GameObject.Find("TiredModalWindow(Clone)") != null));
        Assert.True(ServerInteractionScript.CurrentUser.InGame);

        typeof(User).GetProperty(nameof(User.Energy)).SetValue(ServerInteractionScript.CurrentUser, 1);
        // With 1 energy, Yes closes the lose window and restarts the level. The wait then needs
        // InGame and an Energy of 8, and it reports the user's GetInfo() if it times out.
        lose.YesClick();
        Assert.True(Harness.RunUntil(() => Object.FindObjectOfType<LoseModalScript>() == null, 30));
        Assert.True(Harness.RunUntil(() => ServerInteractionScript.CurrentUser.InGame && ServerInteractionScript.CurrentUser.Energy == 8, 30), ServerInteractionScript.CurrentUser.GetInfo());
        Assert.Equal("GameLevel", Harness.Scene);
    }

    [Fact]
    public void LeavingFromTheSettingsWindowAsksThenLosesTheSession()
    {
        Playing("leave");
        GameObject.Find("UICanvas/UpperPanel/MenuButton").GetComponent<Button>().onClick.Invoke();
        UISettingsModalWindow settings = Shown<UISettingsModalWindow>(s => true);

        // ExitClick asks first, through an ErrorModalScript with the leave text. Its
        // tryAgainButton is the confirmation that ends the session and returns to the album.
        settings.ExitClick();
        ErrorModalScript ask = Shown<ErrorModalScript>(e => true);
        Assert.Equal(GameManagersScript.Localization.exitModal_leaveGameLevel, ask.errorTextBox.text);
        ask.tryAgainButton.onClick.Invoke();

        Assert.True(Harness.RunUntil(() => Harness.Scene == "Album", 30));
        Assert.False(ServerInteractionScript.CurrentUser.InGame);
    }
}
