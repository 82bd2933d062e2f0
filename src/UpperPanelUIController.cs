/*
 * Keeps the top panel showing the current user's energy, soft coins and hard coins. OnUserLoad is
 * subscribed in Awake and also called once from Start. It rewrites the texts and raises
 * onLifeValueChange when energy differs from the last value seen. When energy is below 3, it
 * schedules a delayed user update. At zero energy, Update shows a countdown in place of the
 * number. Button handlers play press animations and sounds, or open the store or settings, and
 * most do nothing during the tutorial.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class UpperPanelUIController : MonoBehaviour
{
    #region Links
    public Text lifeText;
    public Text puzzleCoinText;
    public Text hardCoinText;
    public Text levelNameText;

    public Button menuButton;
    #endregion

    /// <summary>
    /// This holds the last energy value seen, so onLifeValueChange fires only on an actual change.
    /// </summary>
    int oldLifeVal;
    /// <summary>
    /// This is true only while energy is zero.
    /// </summary>
    bool showTimer;
    bool isSideMenuEnabled;

    #region Unity Callback
    private void Awake()
    {
        // Subscribing in Awake catches user loads that happen before Start, and OnDestroy removes
        // the subscription.
        EventManager.onUserLoad.Subscribe(OnUserLoad);
    }

    void Start()
    {
        InitRefs();
    }

    void Update()
    {
        if (showTimer)
        {
            // The countdown runs to the next full hour of server-adjusted time. For example, at
            // 12:40:15 it builds TimeSpan(0, 19, 45).
            System.DateTime time = System.DateTime.UtcNow - ServerInteractionScript.TimeOffcet;
            time.AddSeconds(30);
            lifeText.text = AdaptiveTimerString.GetFormarTimerString(new System.TimeSpan(0, 59 - time.Minute, 60 - time.Second));
        }
    }
    #endregion

    #region Methods
    public void PressButtonPlus(GameObject sender)
    {
        if (!GameManagersScript.EnableTutorial)
        {
            sender.GetComponent<AnimationController>().ChangeStatus(AnimationList.press);
            SoundManagerScript.CreateSound(SoundEffect.Click_2);
        }
    }

    public void PressHardCoin(GameObject sender)
    {
        if (!GameManagersScript.EnableTutorial)
        {
            sender.GetComponent<AnimationController>().ChangeStatus(AnimationList.gem_anim);
            SoundManagerScript.CreateSound(SoundEffect.Click_2);
        }
    }

    public void PressPuzzleCoin(GameObject sender)
    {
        if (!GameManagersScript.EnableTutorial)
        {
            sender.GetComponent<AnimationController>().ChangeStatus(AnimationList.puzzle_coin_flip);
            SoundManagerScript.CreateSound(SoundEffect.Click_2);
        }
    }

    public void PressSmile(GameObject sender)
    {
        if (!GameManagersScript.EnableTutorial)
        {
            sender.GetComponent<SmileAnimController>().OnClick();
        }
    }

    /// <summary>
    /// Забираем его из менеджера
    /// </summary>
    private void InitRefs()
    {
        oldLifeVal = ServerInteractionScript.CurrentUser.Energy;
        // oldLifeVal is copied first, so this first call raises no change event.
        OnUserLoad();
    }

    /// <summary>
    /// Обновление текста в верхней левой панели
    /// </summary>
    /// <param name="energy"></param>
    /// <param name="sCoin"></param>
    /// <param name="hCoin"></param>
    private void UpdateText(int energy, int sCoin, int hCoin)
    {
        DgLog.Log("UpdateText is called");
        if (energy == 0)
        {
            DgLog.Log("energy is 0");
            showTimer = true;
            SetLateUserUpdate();
        }
        else if (energy < 3)
        {
            DgLog.Log("energy is less than 3");
            showTimer = false;
            lifeText.text = energy.ToString();
            SetLateUserUpdate();
        }
        else
        {
            DgLog.Log("energy is >= 3");
            showTimer = false;
            lifeText.text = energy.ToString();
        }

        puzzleCoinText.text = sCoin.ToString();
        hardCoinText.text = hCoin.ToString();
    }

    void SetLateUserUpdate()
    {
        System.DateTime time = System.DateTime.UtcNow - ServerInteractionScript.TimeOffcet;
        time.AddSeconds(30);
        // The coroutine runs on ServerInteractionScript.instance, so it keeps running even if this
        // panel is destroyed.
        ServerInteractionScript.instance.StartCoroutine(ServerInteractionScript.SetLateUserUpdate(new System.TimeSpan(0, 59 - time.Minute, 60 - time.Second)));
    }

    public void StoreClick(int page)
    {
        if (!GameManagersScript.EnableTutorial)
        {
            if (!GameManagersScript.BlockButtonMenu)
                ServerInteractionScript.GetStoreModal((ResourceType)page);   
        }
    }

    /// <summary>
    /// Обновления пользователя
    /// </summary>
    private void OnUserLoad()
    {
        DgLog.Log("OnUserLoad is called");
        if (oldLifeVal != ServerInteractionScript.CurrentUser.Energy)
        {
            oldLifeVal = ServerInteractionScript.CurrentUser.Energy;
            EventManager.onLifeValueChange.Call();
        }
        UpdateText(ServerInteractionScript.CurrentUser.Energy, ServerInteractionScript.CurrentUser.SoftCoin, ServerInteractionScript.CurrentUser.HardCoin);
    }

    /// <summary>
    /// Установка названия уровня
    /// </summary>
    private void SetLevelName(string name)
    {
        levelNameText.text = name;
    }

    public void MenuButtonClick()
    {
        // The settings menu is blocked only during the tutorial on the album scene.
        if (GameManagersScript.EnableTutorial && GameManagersScript.CurrentScene == Scenes.Album)
        {
            return;
        }
        ModalWindowsManager.CreateModalWindow(ModalWindowsType.SettingsModal, GameObject.FindGameObjectWithTag("ModalCanvas").transform);
    }

    #endregion

    void OnDestroy()
    {
        EventManager.onUserLoad.UnSubscribe(OnUserLoad);
    }
}
