/*
 * Full-screen viewer for one texture and its author's name. While it exists, album control is
 * blocked and CloseFrame is registered as a cancel action. Any left-button press closes it, and
 * OnDestroy undoes both settings.
 */
using UnityEngine;
using UnityEngine.UI;

public class GetFullImage : MonoBehaviour
{
    public Text imageAuthorText;
    public Image image;

    private void Start()
    {
        GameManagersScript.BlockAlbumControl = true;
        GameManagersScript.AddCancelAction(CloseFrame);
    }

    public void Init(Texture2D source, string authorName)
    {
        // The sprite covers the whole texture and is pivoted at its center.
        image.sprite = Sprite.Create(source, new Rect(0, 0, source.width, source.height), Vector2.one * 0.5f);
        imageAuthorText.text = authorName;
    }

    private void Update()
    {
        // Any press anywhere closes the viewer, including a press on the image itself.
        if (Input.GetMouseButtonDown(0))
        {
            CloseFrame();
        }
    }

    private void CloseFrame()
    {
        Destroy(gameObject);
    }

    private void OnDestroy()
    {
        // Cleanup is done here, not in CloseFrame, so it also runs when the object is destroyed
        // some other way.
        GameManagersScript.RemoveCancelAction(CloseFrame);
        GameManagersScript.BlockAlbumControl = false;
    }
}
