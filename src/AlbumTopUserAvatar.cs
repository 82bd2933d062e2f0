/*
 * Shows the album's top user. Start localizes the header, and SetTopUser replaces the avatar and
 * name only when each is given, so a null sprite or an empty name keeps the prefab's defaults.
 */
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;
using System;

public class AlbumTopUserAvatar : MonoBehaviour
{
    public Image avatarImage;
    public Text header;
    public Text userNameText;

    void Start()
    {
        header.text = GameManagersScript.Localization.album_topUserHeader;
    }

    public void SetTopUser(Sprite avatar, string userName)
    {
        if (avatar != null)
        {
            avatarImage.sprite = avatar;
        }
        if (!String.IsNullOrEmpty(userName))
        {
            userNameText.text = userName;
        }
    }

    // Update is called once per frame
    void Update()
    {

    }
}
