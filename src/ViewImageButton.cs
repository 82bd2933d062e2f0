using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Button of the puzzle screen that shows the whole picture over the board for a moment, the way
/// the level opens. CellGeneration hands it the level texture and, on SLIDE levels, the black cell
/// that marks the missing tile in the shown picture.
/// </summary>
public class ViewImageButton : MonoBehaviour
{
    /// <summary>
    /// Seconds the picture stays open, as long as at the start of a level.
    /// </summary>
    private const float VIEW_TIME = 2f;

    // Black cell placed on the solved spot of the empty SLIDE tile; shown only with the picture.
    public GameObject blackObjectForSlide;

    // The picture over the board: the board's "BackgroundImage" child with its open/close animations.
    private GameObject fullImage;

    private IEnumerator viewCoroutine;

    private void Awake()
    {
        Button button = GetComponent<Button>();
        if (button != null)
        {
            button.onClick.AddListener(ViewImage);
        }
    }

    /// <summary>
    /// Puts the level texture on the picture over the board.
    /// </summary>
    public void ChangeImage(ref Texture2D texture)
    {
        CellGeneration board = FindObjectOfType<CellGeneration>();
        fullImage = board.transform.Find("BackgroundImage").gameObject;
        fullImage.GetComponent<Renderer>().material.mainTexture = texture;
        DgLog.Log("[View image] picture set: " + texture.width + "x" + texture.height);
    }

    /// <summary>
    /// Opens the picture; a press while it is open starts the time again.
    /// </summary>
    private void ViewImage()
    {
        if (fullImage == null)
        {
            return;
        }
        if (viewCoroutine != null)
        {
            StopCoroutine(viewCoroutine);
        }
        viewCoroutine = IEViewImage();
        StartCoroutine(viewCoroutine);
    }

    private IEnumerator IEViewImage()
    {
        fullImage.GetComponent<Animator>().Play("open");
        if (blackObjectForSlide != null)
        {
            blackObjectForSlide.SetActive(true);
        }

        yield return new WaitForSeconds(VIEW_TIME);

        fullImage.GetComponent<Animator>().Play("close");
        if (blackObjectForSlide != null)
        {
            blackObjectForSlide.SetActive(false);
        }
        viewCoroutine = null;
    }
}
