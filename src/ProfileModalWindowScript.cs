/*
 * Runs the profile modal, which shows the user's name and avatar, lets the user edit and save the
 * name, and closes with an animation. Start registers the window with ModalWindowsManager through
 * onModalWindowOpen, hooks up the cancel action and event handlers, and keeps the content hidden
 * behind the loading shadow until Init has loaded the avatar. Closing always saves first, then
 * plays the close animation and destroys the object. OnDestroy then undoes each registration made
 * in Start. Name changes go to the server through UpdateUser, which passes a retry action along to
 * the response handling.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

public class ProfileModalWindowScript : MonoBehaviour
{
    public Image avatarImage;
    public Text userNameField;
    public Text nameText;
    public Text facebookText;
    public Text closeText;
    /// <summary>
    /// Matches any character that is not a Latin letter, a Cyrillic letter in the А-Я and а-я
    /// ranges, a digit, an underscore or a hyphen. ValidateNickName deletes every match, so "Ivan
    /// Petrov!" becomes "IvanPetrov".
    /// </summary>
    string pattern = "[^A-Za-zА-Яа-я0-9_-]";

    /// <summary>
    /// Set from the server name in Init. IESaveData sends only when the field differs from it, and
    /// RevertName restores it.
    /// </summary>
    private string oldName;
    private string oldFacebookid;

    public bool isInitiated;

    public Animator animator;

    /// <summary>
    /// Makes CloseButtonClick start only one close sequence at a time, even when clicks and cancel
    /// presses repeat.
    /// </summary>
    private bool isClosing;

    // Use this for initialization
    void Start()
    {
        EventManager.onAvatarLoad.Subscribe(UpdateAvatar);
        EventManager.onNameRevert.Subscribe(RevertName);
        // Pairs with the onModalWindowClose call in OnDestroy; ModalWindowsManager counts this
        // window as open between the two calls.
        EventManager.onModalWindowOpen.Call(gameObject);
        GameManagersScript.AddCancelAction(CloseButtonClick);
        // Content stays hidden until Init has loaded the avatar and turns it back on.
        GetComponent<ModalWindowBlocker>().SetChildRenderer(false);
        GameManagersScript.ShowLoadingShadow();

        nameText.text = GameManagersScript.Localization.profileModal_nameText;
        facebookText.text = GameManagersScript.Localization.profileModal_loadFromFacebook;
        closeText.text = GameManagersScript.Localization.profileModal_close;

        StartCoroutine(Init());
    }

    /// <summary>
    /// Инициализация окна 
    /// </summary>
    /// <returns></returns>
    public IEnumerator Init()
    {
        string serverUserName = ServerInteractionScript.CurrentUser.Name;

        userNameField.text = serverUserName;
        oldName = serverUserName;

        // FileManager.ImageSprite is read only after the load coroutine has finished.
        yield return StartCoroutine(FileManager.LoadAvatar(ServerInteractionScript.CurrentUser));
        GameManagersScript.UserAvatar = FileManager.ImageSprite;

        UpdateAvatar();
        GameManagersScript.CloseLoadinghadow();

        GetComponent<ModalWindowBlocker>().SetChildRenderer(true);

        // ждем анимации
        yield return new WaitForSeconds(AnimationUtils.GetAnimationTime(animator, "Modal Popup"));
        // Set only after the open animation's length has passed.
        isInitiated = true;

        // Обучение
        if (GameManagersScript.EnableTutorial && !GameManagersScript.WaitModalNickName
            && ServerInteractionScript.CurrentCity.Abbreviation != "pazle"
            && GameManagersScript.CurrentScene == Scenes.Album) {
            // Starts tutorial story 120 once. WaitModalNickName is set true here, so later
            // openings skip this block.
            var training = FindObjectOfType<TrainingController>();
            GameManagersScript.WaitModalNickName = true;
            GameManagersScript.blockTrainingStory[120] = false;
            training.currentStory = 120;
            training.PlayStory(-1);
        }
    }

    /// <summary>
    /// Обновление аватарки 
    /// </summary>
    public void UpdateAvatar()
    {
        avatarImage.sprite = GameManagersScript.UserAvatar;
        avatarImage.SetNativeSize();
    }

    /// <summary>
    /// Сохранение данных
    /// </summary>
    public void SaveData()
    {
        StartCoroutine(IESaveData());
    }

    private IEnumerator IESaveData()
    {
        // An unchanged name sends nothing and also skips the token check below.
        if (userNameField.text != oldName)
        {
            // For example, "ab" is not blank but shorter than 3, so it gets the length message; ""
            // or "   " is blank and gets the whitespace message instead.
            if (!IsNullOrWhiteSpace(userNameField.text))
            {
                if (userNameField.text.Length >= 3)
                {
                    yield return StartCoroutine(UpdateUser(userNameField.text));
                }
                else
                {
                    Dictionary<ModalWindowsParameters, object> parameters = new Dictionary<ModalWindowsParameters, object>();
                    parameters.Add(ModalWindowsParameters.Message, GameManagersScript.Localization.info_UserNameLessThen3);
                    if (string.IsNullOrEmpty(userNameField.text))
                    {
                        EventManager.onNameRevert.Call();
                    }
                    ModalWindowsManager.CreateModalWindow(ModalWindowsType.InfoModal, GameObject.FindGameObjectWithTag("MainUICanvas").transform, parameters);
                }
            }
            else
            {
                Dictionary<ModalWindowsParameters, object> parameters = new Dictionary<ModalWindowsParameters, object>();
                parameters.Add(ModalWindowsParameters.Message, GameManagersScript.Localization.info_UserNameCannotHaveWhiteSpace);
                // Only an empty field is reverted to oldName through onNameRevert; a field of
                // spaces keeps its text.
                if (string.IsNullOrEmpty(userNameField.text))
                {
                    EventManager.onNameRevert.Call();
                }
                ModalWindowsManager.CreateModalWindow(ModalWindowsType.InfoModal, GameObject.FindGameObjectWithTag("MainUICanvas").transform, parameters);
            }

            // Reached only inside the name-changed branch, whether or not the name was accepted.
            if (GameManagersScript.FaceBookUserToken != oldFacebookid)
            {
                yield return StartCoroutine(UpdateUser(null, GameManagersScript.FaceBookUserToken));
            }
        }
    }

    /// <summary>
    /// Проверка строки на пустоту и на наличие пробельных символов
    /// </summary>
    bool IsNullOrWhiteSpace(string value)
    {
        // Trim strips whitespace at both ends, so "   " has length 0 and counts as blank.
        return string.IsNullOrEmpty(value) || value.Trim().Length == 0;
    }

    public void AvatarEditButtonClick()
    {
    }

    /// <summary>
    /// Нажатие на кнопку редактирования профиля
    /// </summary>
    public void NameEditButtonClick()
    {
    }

    public void CloseButtonClick()
    {
        if (!isClosing) {
        StartCoroutine(CloseWindow());
        }
    }

    public IEnumerator CloseWindow()
    {
        // Saving runs before the close animation, so a rejected name opens its info modal while
        // this window is closing.
        isClosing = true;
        yield return StartCoroutine(IESaveData());
        yield return StartCoroutine(WaitAndClose());
        isClosing = false;
    }

    private IEnumerator WaitAndClose()
    {
        animator.Play("Modal Close");
        yield return new WaitForSeconds(AnimationUtils.GetAnimationTime(animator, "Modal Close"));

        // Обучение
        if (GameManagersScript.EnableTutorial && !GameManagersScript.isTutorInProfileModal 
            && GameManagersScript.CurrentScene == Scenes.Album) {
            // This tutorial hook runs after the close animation and before Destroy.
            var training = FindObjectOfType<TrainingController>();

            training.PlayProfileModalTutorStory();
        }


        // Destroy leads to OnDestroy, which reports the close to ModalWindowsManager.
        Destroy(gameObject);
    }

    /// <summary>
    /// Обновление профиля пользователя
    /// </summary>
    /// <param name="name"></param>
    /// <param name="facebookId"></param>
    /// <param name="avatar"></param>
    /// <returns></returns>
    private IEnumerator UpdateUser(string name = null, string facebookId = null, string avatar = null)
    {
        yield return StartCoroutine(ServerInteractionScript.UpdateUser(name, facebookId, avatar));

        List<UnityEngine.Events.UnityAction> actions = new List<UnityEngine.Events.UnityAction>();

        // Captures the same arguments, so a retry resends the identical update.
        UnityEngine.Events.UnityAction retryAction = delegate {
            StartCoroutine(UpdateUser(name, facebookId, avatar));
        };

        actions.Add(retryAction);

        // A ServerInteractionException is only logged. Any other exception is logged and also
        // raised through onError with code 0, the exit action and the retry list.
        try {
            ServerInteractionScript.DeserializeServerResponse(ServerResponceType.UserEdit, GameManagersScript.ExitGame, actions);
        } catch (ServerInteractionException ex) {
            DgLog.Log("[Profile Modal] Error in UpdateUser: " + ex.Message);
        } catch (Exception ex) {
            DgLog.Log("[Profile Modal] Error in UpdateUser: " + ex.Message);
            EventManager.onError.Call(0, ex.Message, GameManagersScript.ExitGame, actions);
        }
    }

    /// <summary>
    /// Валидация никнейма
    /// </summary>
    public void ValidateNickName()
    {
        InputField field = userNameField.GetComponent<InputField>();
        var clearName = Regex.Replace(field.text, pattern, string.Empty);
        field.text = clearName;
    }

    /// <summary>
    /// Отката на старую версию никнейма
    /// </summary>
    private void RevertName()
    {
        // Invoked through onNameRevert, which IESaveData raises when the field is empty.
        userNameField.GetComponent<InputField>().text = oldName;
    }

    private void OnDestroy()
    {
        EventManager.onAvatarLoad.UnSubscribe(UpdateAvatar);
        EventManager.onNameRevert.UnSubscribe(RevertName);
        EventManager.onModalWindowClose.Call(gameObject);
        GameManagersScript.RemoveCancelAction(CloseButtonClick);
    }
}
