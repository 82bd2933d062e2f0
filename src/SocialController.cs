/*
 * Manages the player's nickname and avatar on a profile screen. Start loads the stored name into
 * the input field. A chosen image file goes through SetImageSource and UpdateUserSettings, which
 * crop, scale and publish the avatar, raise onAvatarLoad and upload it. ChangeNickName checks the
 * typed name. Both paths copy the local name and Facebook token back into GameManagersScript.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using UnityEngine.EventSystems;
using Newtonsoft.Json;
using Facebook.Unity;

public class SocialController : MonoBehaviour
{
    public string userName = "Player Nickname";
    public string currentFile = "null";

    public string FB_Token = "null";

    [Space]
    public GameObject AvatarFrame;
    public GameObject InputFieldTextBox;
    public GameObject ButtonChangeNickname;
    public GameObject FileBrowser;
    public GameObject FaceBookGameObject;

    private void Start()
    {
        // Falls back to the server's current user name when no name is stored yet.
        if (string.IsNullOrEmpty(GameManagersScript.UserName))
        {
            GameManagersScript.UserName = ServerInteractionScript.CurrentUser.Name;
        }

        var NameString = GameManagersScript.UserName;
        InputFieldTextBox.GetComponent<InputField>().text = NameString;
        userName = NameString;
        FB_Token = GameManagersScript.FaceBookUserToken;
    }

    public void SetImageSource(string path)
    {
        // The 2x2 size is a placeholder; LoadImage resizes the texture to the file's image, read
        // whole before it is used.
        var newTexture = new Texture2D(2, 2, TextureFormat.ETC2_RGBA1, false);
        newTexture.LoadImage(System.IO.File.ReadAllBytes(path));

        GameManagersScript.uncompessedUserAvatar = TextureUtils.CutTextureToSquare(newTexture);
        Destroy(newTexture);

        UpdateUserSettings();
    }

    public void UpdateUserSettingsStrings()
    {
        GameManagersScript.UserName = userName;
        GameManagersScript.FaceBookUserToken = FB_Token;
    }

    public void UpdateUserSettings()
    {
        UpdateUserSettingsStrings();

        var resizedTexture = TextureUtils.ScaleTexture(GameManagersScript.uncompessedUserAvatar, 256, 256);
        // The sprite's pivot is its centre.
        GameManagersScript.UserAvatar = Sprite.Create(resizedTexture, new Rect(0.0f, 0.0f, 250, 250), Vector2.one / 2);

        EventManager.onAvatarLoad.Call();
        StartCoroutine(ServerInteractionScript.UploadImage());
        // The cropped full-size texture is dropped once the scaled sprite exists. The forced
        // collection and asset unload below then release it.
        GameManagersScript.uncompessedUserAvatar = null;

        GC.Collect();
        GC.WaitForPendingFinalizers();
        Resources.UnloadUnusedAssets();
    }

    public void OpenSource()
    {
        FileBrowser.SetActive(true);
    }

    public void OpenInputField()
    {
        InputFieldTextBox.GetComponent<InputField>().Select();
    }

    public void ChangeNickName()
    {

        string nickname = InputFieldTextBox.GetComponent<InputField>().text;

        // Accepts 3 to 22 characters inclusive. "Al" (2 characters) is rejected, and the previous
        // userName is shown and kept instead.
        if (nickname.Length < 3 || nickname.Length > 22)
        {
            nickname = userName;
        }
        else
        {
            userName = nickname;
        }

        InputFieldTextBox.GetComponent<Text>().text = nickname;
        UpdateUserSettingsStrings();

        // Changing the name closes tutorial story 111 when it is the active one.
        if (GameManagersScript.EnableTutorial && GameObject.Find("TrainingCanvas").GetComponent<TrainingController>().currentStory == 111 && GameObject.Find("TrainingCanvas").GetComponent<TrainingController>().isActive == true)
            GameObject.Find("TrainingCanvas").GetComponent<TrainingController>().OFF(false);
    }
}
