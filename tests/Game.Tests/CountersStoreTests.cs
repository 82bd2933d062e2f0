/*
 * Checks the upper panel's counters, the store, the settings and profile windows and the sound by
 * acting on objects found through hierarchy paths. TextAt reads the Text at a path, and Click
 * invokes a Button's onClick directly. Server coroutines go through Run on the
 * ServerInteractionScript instance. Tests that need the game without the tutorial begin with
 * PastTheTutorial. Most checks poll with Harness.RunUntil, because counters and windows update
 * over later frames.
 */
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>The upper panel's counters, the store, the settings and profile windows and the sound, as the player runs them.</summary>
public class CountersStoreTests
{
    /// <summary>
    /// Each path ends at a counter's Text. PopupUnder reads the pop-ups from that Text's children.
    /// </summary>
    const string Life = "UI/UpperPanel/UIPanelTextBox (Life)/TextPanel/Text";
    const string Coins = "UI/UpperPanel/UIPanelTextBox (PuzzleCoin)/TextPanel/Text";
    const string Gems = "UI/UpperPanel/UIPanelTextBox (Gem)/TextPanel/Text";

    static string TextAt(string path) => GameObject.Find(path).GetComponent<Text>().text;

    static void Click(string path) => GameObject.Find(path).GetComponent<Button>().onClick.Invoke();

    static void Run(System.Collections.IEnumerator routine) => Harness.Run(ServerInteractionScript.instance, routine);

    /// <summary>A new player whose tutorial the server has finished, started again: the Album without the tutorial.</summary>
    static void PastTheTutorial(string device)
    {
        Harness.NewDevice(device);
        Harness.Launch();
        Assert.True(Harness.RunUntil(() => Harness.Scene == "Album", 30));
        // The tutorial is finished on the server while the client is still running it. Only after
        // Engine.Reset and a new Launch does the boot see this, which the last assert checks.
        Run(ServerInteractionScript.FinishTutorial());
        Engine.Reset();
        Harness.Launch();
        // Waiting for the life counter as well as the scene makes sure the upper panel exists for
        // the tests that follow.
        Assert.True(Harness.RunUntil(() => Harness.Scene == "Album" && GameObject.Find(Life) != null, 30));
        Harness.Frames(10);
        Assert.False(GameManagersScript.EnableTutorial);
    }

    /// <summary>The store opened by a + button of the upper panel, once its page is shown.</summary>
    static StoreItemContainer[] OpenStore(string plusButton)
    {
        Click(plusButton);
        // The null-conditional compared with true covers the frames before the window exists, when
        // FindObjectOfType gives null.
        Assert.True(Harness.RunUntil(() => Object.FindObjectOfType<StoreModalWindow>()?.isInitiated == true, 10));
        return Object.FindObjectsOfType<StoreItemContainer>();
    }

    static string SmileState()
    {
        Animator smile = GameObject.FindGameObjectWithTag("smile").GetComponent<Animator>();
        // Tries each name of the SmileAnimations enum against the state now playing on layer 0 and
        // returns the first match, or null when none matches.
        foreach (string state in System.Enum.GetNames(typeof(SmileAnimController.SmileAnimations)))
        {
            if (smile.GetCurrentAnimatorStateInfo(0).IsName(state))
            {
                return state;
            }
        }
        return null;
    }

    /// <summary>The text of the newest "+N"/"-N" pop-up beside a counter.</summary>
    static string PopupUnder(string counter)
    {
        Transform text = GameObject.Find(counter).transform;
        // The newest pop-up is the last child of the counter's Text, and its first child holds the
        // Text that is read. The result is null when no pop-up exists.
        return text.childCount == 0 ? null : text.GetChild(text.childCount - 1).GetChild(0).GetComponent<Text>().text;
    }

    [Fact]
    public void CountersFollowTheUserAndTheEnergyCountdownRefreshesWhenItComes()
    {
        Harness.NewDevice("counters");
        Harness.Launch();
        Assert.True(Harness.RunUntil(() => Harness.Scene == "Album" && GameObject.Find(Life) != null, 30));
        Harness.Frames(10);
        // A new user starts with 10 energy, 300 coins and 30 gems.
        Assert.Equal(("10", "300", "30"), (TextAt(Life), TextAt(Coins), TextAt(Gems)));
        Assert.Equal("idle_smile", SmileState());

        // Ten games started and lost spend the energy on the server; the refresh shows it.
        for (int i = 0; i < 10; i++)
        {
            Run(ServerInteractionScript.StartGameSession("TUT_2"));
            Run(ServerInteractionScript.LoseGameSession());
        }
        System.DateTime now = System.DateTime.UtcNow;
        System.DateTime nearlyNextHour = new System.DateTime(now.Year, now.Month, now.Day, now.Hour, 59, 58, System.DateTimeKind.Utc);
        // The offset is the span from 59:58 of the current hour to now. With it, the asserts below
        // expect the life counter to show a countdown of under ten seconds, so the countdown ends
        // within the later wait.
        ServerInteractionScript.TimeOffcet = now - nearlyNextHour;
        Run(ServerInteractionScript.GetUser());
        // One frame lets the panel show the refreshed user: energy going from 10 to 0 appears as a
        // countdown, a "-10" pop-up and the sad smile.
        Harness.Frames(1);

        Assert.Matches(new Regex(@"^0:0\d$"), TextAt(Life));
        Assert.Equal("-10", PopupUnder(Life));
        Assert.Equal("smile_surprise_sad", SmileState());

        // Energy bought meanwhile (not yet seen) comes with the refresh at the countdown's end.
        Run(ServerInteractionScript.BuyStoreItem("energy_small"));
        // The purchase is made on the server only. The counter turns to 5 (0 plus the item's 5) at
        // the refresh, together with a "-50" coin pop-up for the item's price and a gift showing
        // "+5".
        Assert.True(Harness.RunUntil(() => TextAt(Life) == "5", 10));
        Assert.Equal("+5", PopupUnder(Life));
        Assert.Equal("-50", PopupUnder(Coins));
        Assert.Equal("sad_surprise_smile", SmileState());
        Assert.True(Harness.RunUntil(() => Object.FindObjectOfType<BonusGift>()?.text.text == "+5", 5));
    }

    [Fact]
    public void AGiftQueuedAfterTheWinWindowClearsTheQueueIsShown()
    {
        Harness.NewDevice("gifts");
        Harness.Launch();
        Assert.True(Harness.RunUntil(() => Harness.Scene == "Album", 30));
        // The gift queue is used directly, and the first gift must be showing "+1" before the
        // queue is cleared.
        selrorex.BonusGiftManager.Show(BonusGift.Icon.SoftCoin, "+1");
        Assert.True(Harness.RunUntil(() => Object.FindObjectOfType<BonusGift>()?.text.text == "+1", 5));

        // The win window clears the queue as it closes, while this gift is open.
        selrorex.BonusGiftManager.Clear();
        // Clear runs while "+1" is still shown; the assert below requires "+2", shown right after,
        // to appear anyway.
        selrorex.BonusGiftManager.Show(BonusGift.Icon.SoftCoin, "+2");

        Assert.True(Harness.RunUntil(() => Object.FindObjectOfType<BonusGift>()?.text.text == "+2", 5));
    }

    [Fact]
    public void LateUserUpdateScheduledAgainReplacesTheFirst()
    {
        Harness.NewDevice("late");
        Harness.Launch();
        Assert.True(Harness.RunUntil(() => Harness.Scene == "Album", 30));
        int loads = 0;
        // Counts every onUserLoad raised from this point on.
        EventManager.onUserLoad.Subscribe(() => loads++);
        ServerInteractionScript sis = ServerInteractionScript.instance;

        sis.StartCoroutine(ServerInteractionScript.SetLateUserUpdate(System.TimeSpan.FromSeconds(1)));
        // Two delayed updates of one second each are scheduled at the same moment.
        sis.StartCoroutine(ServerInteractionScript.SetLateUserUpdate(System.TimeSpan.FromSeconds(1)));

        Assert.True(Harness.RunUntil(() => loads > 0, 10));
        // A condition that never holds makes RunUntil use its whole limit. The result is not
        // asserted; the call only lets time pass after the first load, so that a second load would
        // be counted.
        Harness.RunUntil(() => false, 2);
        Assert.Equal(1, loads);
    }

    [Fact]
    public void StoreItemBoughtWithCoinsChangesTheCounters()
    {
        PastTheTutorial("store");

        StoreItemContainer[] cells = OpenStore("UI/UpperPanel/UIPanelTextBox (Life)/ButtonPlus1");

        // The energy page holds "+5" priced 50 and "+15" priced 5. Cell 0 is the one bought next.
        Assert.Equal(new[] { "+5", "+15" }, System.Array.ConvertAll(cells, c => c.countText.text));
        Assert.Equal(new[] { "50", "5" }, System.Array.ConvertAll(cells, c => c.priceText.text));
        cells[0].GetComponentInChildren<Button>().onClick.Invoke();
        // Cell 0 raises life from 10 to 15 and lowers coins from 300 to 250, leaving the 30 gems
        // as they were.
        Assert.True(Harness.RunUntil(() => TextAt(Life) == "15", 10));
        Assert.Equal(("250", "30"), (TextAt(Coins), TextAt(Gems)));
    }

    [Fact]
    public void GemPackFailsUnpaidAndArrivesWhenTheBillingPays()
    {
        PastTheTutorial("billing");
        StoreItemContainer[] cells = OpenStore("UI/UpperPanel/UIPanelTextBox (Gem)/ButtonPlus");
        Assert.Equal(new[] { "+20", "+120" }, System.Array.ConvertAll(cells, c => c.countText.text));

        // Unpaid, the first gem pack fails with the PaymentDeclined reason as its error text, and
        // gems stay at 30.
        cells[0].GetComponentInChildren<Button>().onClick.Invoke();
        Assert.True(Harness.RunUntil(() => Object.FindObjectOfType<ErrorModalScript>() != null, 5));
        Assert.Equal(PurchaseFailureReason.PaymentDeclined.ToString(), Object.FindObjectOfType<ErrorModalScript>().errorTextBox.text);
        Harness.Frames(30);
        Assert.Equal("30", TextAt(Gems));

        // After PayNextPurchaseForTest the same cell succeeds, taking gems from 30 to 50.
        UnityPurchasing.PayNextPurchaseForTest();
        cells[0].GetComponentInChildren<Button>().onClick.Invoke();
        Assert.True(Harness.RunUntil(() => TextAt(Gems) == "50", 10));
    }

    [Fact]
    public void PurchaseWithoutEnoughGemsOffersTheGemPage()
    {
        PastTheTutorial("short");
        StoreItemContainer[] cells = OpenStore("UI/UpperPanel/UIPanelTextBox (PuzzleCoin)/ButtonPlus");
        // The big coin pack costs 12 gems, so two purchases take gems from 30 to 18 to 6. Coins
        // reach 2300 from 300, so each pack adds 1000.
        Assert.Equal("12", cells[1].priceText.text);
        Button buyBig = cells[1].GetComponentInChildren<Button>();
        buyBig.onClick.Invoke();
        Assert.True(Harness.RunUntil(() => TextAt(Gems) == "18", 10));
        buyBig.onClick.Invoke();
        Assert.True(Harness.RunUntil(() => TextAt(Gems) == "6", 10));

        // With 6 gems left, a third 12-gem purchase cannot be paid: an info window shows the
        // not-enough-gems text and neither counter moves.
        buyBig.onClick.Invoke();

        Harness.Frames(10);
        var info = Object.FindObjectOfType<ErrorModalScript>();
        Assert.Equal(GameManagersScript.Localization.info_notEnoughGems, info.errorTextBox.text);
        Assert.Equal(("6", "2300"), (TextAt(Gems), TextAt(Coins)));
        // Its tryAgainButton leads to the gem page, whose first cell is the "+20" pack.
        info.tryAgainButton.onClick.Invoke();
        Assert.True(Harness.RunUntil(() => Object.FindObjectsOfType<StoreItemContainer>().Length == 2
            && Object.FindObjectsOfType<StoreItemContainer>()[0].countText.text == "+20", 5));
    }

    [Fact]
    public void SettingsChangesAreSavedAndReadBackOnTheNextStart()
    {
        PastTheTutorial("settings");
        Click("UI/UpperPanel/MenuButton");
        Assert.True(Harness.RunUntil(() => GameObject.Find("SettingsModalWindow(Clone)/ModalBase/SoundSlider") != null, 10));
        Harness.Frames(20);
        // A new user's settings window shows 0 stars, 0 steps and 1 city.
        Assert.Equal(("0", "0", "1"), (TextAt("SettingsModalWindow(Clone)/ModalBase/StarsText"),
            TextAt("SettingsModalWindow(Clone)/ModalBase/StepsText"), TextAt("SettingsModalWindow(Clone)/ModalBase/CityText")));

        // Three changes are made: sound muted, music volume set to 0.8, and the language moved one
        // step right. The mute reaches the music source at once.
        Click("SettingsModalWindow(Clone)/ModalBase/SoundButton");
        GameObject.Find("SettingsModalWindow(Clone)/ModalBase/SoundSlider").GetComponent<Slider>().value = 0.8f;
        Click("SettingsModalWindow(Clone)/ModalBase/LanguageButton/RightArrowButton");
        Assert.True(SoundManagerScript.soundSource.mute);

        // After a full reset and relaunch, all three settings are read back and applied to the
        // music source again.
        Engine.Reset();
        Harness.Launch();
        Assert.True(Harness.RunUntil(() => Harness.Scene == "Album", 30));
        Harness.Frames(10);

        Assert.True(GameManagersScript.Settings.isMuted);
        Assert.Equal(0.8f, GameManagersScript.Settings.musicVolume);
        Assert.Equal(Language.RU, GameManagersScript.Settings.language);
        Assert.True(SoundManagerScript.soundSource.mute);
        Assert.Equal(0.8f, SoundManagerScript.soundSource.volume);
    }

    [Fact]
    public void TypedNicknameIsSavedOnTheServerAndATakenOneIsRefused()
    {
        Harness.NewDevice("first");
        Harness.Launch();
        Assert.True(Harness.RunUntil(() => Harness.Scene == "Album", 30));
        // The first device's user name is kept so it can later be typed as a name that is already
        // taken.
        string taken = ServerInteractionScript.CurrentUser.Name;
        PastTheTutorial("profile");
        Click("UI/UpperPanel/MenuButton");
        Assert.True(Harness.RunUntil(() => GameObject.Find("SettingsModalWindow(Clone)/ModalBase/AvatarButton") != null, 10));
        Harness.Frames(20);

        // Each name is typed, committed with onEndEdit, and the window is closed. The first name
        // is stored as "BobTraveller", without the space and "!". The second is refused with the
        // name-taken error and leaves the stored name unchanged.
        foreach (string name in new[] { "Bob Traveller!", taken })
        {
            Click("SettingsModalWindow(Clone)/ModalBase/AvatarButton");
            Assert.True(Harness.RunUntil(() => Object.FindObjectOfType<ProfileModalWindowScript>()?.isInitiated == true, 10));
            Assert.NotNull(Object.FindObjectOfType<ProfileModalWindowScript>().avatarImage.sprite);
            InputField field = GameObject.Find("ProfileModalWindow(Clone)/ModalWindow/NameEdit/NameField").GetComponent<InputField>();
            field.Select();
            field.text = name;
            field.onEndEdit.Invoke(field.text);
            Click("ProfileModalWindow(Clone)/ModalWindow/CloseButton");
            Assert.True(Harness.RunUntil(() => Object.FindObjectOfType<ProfileModalWindowScript>() == null, 10));
            Harness.Frames(20);
        }

        Assert.Equal("BobTraveller", ServerInteractionScript.CurrentUser.Name);
        Assert.Equal(GameManagersScript.Localization.error_userNameIsAlreadyTaken, Object.FindObjectOfType<ErrorModalScript>().errorTextBox.text);
    }

    [Fact]
    public void AnImageFileBecomesTheUploadedAvatar()
    {
        PastTheTutorial("avatar");
        ModalWindowsManager.CreateModalWindow(ModalWindowsType.ProfileModal, GameObject.FindGameObjectWithTag("ModalCanvas").transform);
        Assert.True(Harness.RunUntil(() => Object.FindObjectOfType<ProfileModalWindowScript>()?.isInitiated == true, 10));
        string oldHash = ServerInteractionScript.CurrentUser.ImageHash;
        var picture = new Texture2D(300, 200);
        picture.SetPixels(Enumerable.Repeat(Color.white, 300 * 200).ToArray());
        // A unique name in the temp folder keeps one run's file from meeting another's.
        string path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "avatar-" + System.Guid.NewGuid().ToString("N") + ".png");
        System.IO.File.WriteAllBytes(path, picture.EncodeToPNG());

        // The 300 by 200 white image is handed to the SocialController. The user's ImageHash must
        // then change, and the avatar must become 256 by 256, white at its centre, and the same
        // sprite object that the profile window shows.
        Object.FindObjectOfType<SocialController>().SetImageSource(path);

        Assert.True(Harness.RunUntil(() => ServerInteractionScript.CurrentUser.ImageHash != oldHash, 10));
        Assert.True(Harness.RunUntil(() => GameManagersScript.UserAvatar.texture.width == 256, 10));
        Assert.Equal(256, GameManagersScript.UserAvatar.texture.height);
        Assert.Equal(Color.white, GameManagersScript.UserAvatar.texture.GetPixel(128, 128));
        Assert.Same(GameManagersScript.UserAvatar, Object.FindObjectOfType<ProfileModalWindowScript>().avatarImage.sprite);
    }

    [Fact]
    public void MusicPlaysThePlaylistAndEffectsFollowTheSettings()
    {
        Harness.NewDevice("sound");
        Harness.Launch();
        Assert.True(Harness.RunUntil(() => Harness.Scene == "Album", 30));
        AudioSource music = SoundManagerScript.soundSource;
        var played = new System.Collections.Generic.HashSet<string>();
        // HashSet.Add gives false for a clip already seen, so the condition holds only when a
        // third distinct name is added; all three tracks must play within the limit.
        Harness.RunUntil(() => played.Add(music.clip.name) && played.Count == 3, 5);
        Assert.Equal(new[] { "background_music1", "background_music2", "background_music3" }, played.OrderBy(n => n));
        Assert.Equal((0.5f, false), (music.volume, music.mute));

        // Mute runs before the effect is created, so the new effect's source is expected to start
        // muted, at the same volume 0.5 as the music.
        SoundManagerScript.Mute();
        SoundManagerScript.CreateSound(SoundEffect.Click_2);
        AudioSource effect = Object.FindObjectOfType<SoundEffectScript>().audioSource;

        Assert.True(music.mute);
        Assert.Equal("DM-CGS-21", effect.clip.name);
        Assert.Equal((0.5f, true), (effect.volume, effect.mute));
    }
}
